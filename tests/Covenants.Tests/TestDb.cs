/*
 * Shared helpers that connect the tests to one database and build the records they work on. Unique
 * hands out increasing numbers from a clock-seeded counter; Code turns them into codes, and the
 * tests also use them as partner and object IDs. Ok turns a failed SaveResult into a test failure
 * that carries its ErrorText, so callers can chain saves and use the returned ID directly. Ids and
 * Rows flatten a single-table result into arrays for assertions.
 */
using System;
using System.Data;
using System.Threading;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using cz.belletix.isor.Covenants;
using Xunit;

// Tests share one database: they run one at a time, so that generated codes follow each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Covenants.Tests
{
    /// <summary>
    /// The database of db/start.sh, and what the tests build in it.
    /// </summary>
    public static class TestDb
    {
        /// <summary>
        /// Seeded from whole seconds of the clock, keeping the last six digits and multiplying by
        /// 1000. Example: a clock at ...123456 seconds starts at 123456000, so the first Unique is
        /// 123456001, and a run started one second later begins 1000 numbers higher.
        /// </summary>
        private static long mLast = DateTime.Now.Ticks / 10000000 % 1000000 * 1000;

        public static DBLib Open()
        {
            // COVENANTS_DB, when set, replaces the default connection string.
            return new DBLib(Environment.GetEnvironmentVariable("COVENANTS_DB") ?? "Server=localhost;Port=3307;User ID=root;Database=covenants");
        }

        /// <summary>
        /// A number that no other test of this run uses: for partner IDs and codes.
        /// </summary>
        public static long Unique()
        {
            // Interlocked keeps each number distinct even if calls overlap across threads.
            return Interlocked.Increment(ref mLast);
        }

        public static string Code(string prefix)
        {
            return prefix + Unique();
        }

        public static void Sql(DBLib db, string sql, string name, object value, long id)
        {
            // Runs a statement with one string parameter under the given name and a long parameter
            // named ID, then discards the returned table.
            ParameterCollection pars = new ParameterCollection(db);
            pars.AddString(name, value);
            pars.AddLong("ID", id);
            db.GetDataTable(sql, pars);
        }

        public static long Ok(SaveResult res)
        {
            Assert.False(res.Failed, res.ErrorText);
            // IdSavedObject is whatever the call reports as its result; for RemovePropertyValue it
            // is a count of removed values rather than an ID.
            return res.IdSavedObject;
        }

        public static long ListId(DBLib db, string code, string groupCode)
        {
            return CovenantServices.GetListByCodeCode(db, code, groupCode);
        }

        /// <summary>
        /// Fixed values fill the fields a set needs; the name, "Sada " plus the partner ID, is what
        /// GetColidingSets prints back.
        /// </summary>
        public static CovenantSetInfo SetInfo(long idPartner, string stateCode, DateTime? from, DateTime? to)
        {
            CovenantSetInfo info = new CovenantSetInfo();
            info.Name = "Sada " + idPartner;
            info.IdPartner = idPartner;
            info.StateCode = stateCode;
            info.BusinessYearStart = new DateTime(2025, 4, 1);
            info.IdFrequency = 7;
            info.AccountingInterval = 12;
            info.IdDataTemplate = 1;
            info.IdAM = 3;
            info.ValidFrom = from;
            info.ValidTo = to;
            return info;
        }

        public static long NewSet(DBLib db, long idPartner, string stateCode, DateTime? from, DateTime? to)
        {
            return Ok(CovenantServices.SaveCovenantSet(db, "CZ", SetInfo(idPartner, stateCode, from, to), 1, 2));
        }

        /// <summary>
        /// Saves a standard covenant valid from yesterday to the maximum date and returns the ID
        /// that MinusCheck gives for the result of Save.
        /// </summary>
        public static long NewCovenant(DBLib db, string code, string expression)
        {
            Covenant covenant = new Covenant(db, "CZ");
            covenant.Code = code;
            covenant.Name = "Ukazatel " + code;
            covenant.Description = "Popis " + code;
            covenant.Expression = expression;
            covenant.IsStandardBool = true;
            covenant.ValidFrom = DateTime.Now.AddDays(-1);
            covenant.ValidTo = cz.belletix.isor.Utils.Util.MaxDate;
            return covenant.MinusCheck(covenant.Save(1));
        }

        /// <summary>
        /// Fails the test unless the result holds exactly one table, then reads the column of every
        /// row as a long.
        /// </summary>
        public static long[] Ids(DataSet ds, string column)
        {
            Assert.Single(ds.Tables);
            return Ids(ds.Tables[0], column);
        }

        public static long[] Ids(DataTable table, string column)
        {
            long[] ids = new long[table.Rows.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = Convert.ToInt64(table.Rows[i][column]);
            return ids;
        }

        /// <summary>
        /// Applies the same single-table check and copies the rows out, so tests can use Length,
        /// Single and Select on them.
        /// </summary>
        public static DataRow[] Rows(DataSet ds)
        {
            Assert.Single(ds.Tables);
            DataRow[] rows = new DataRow[ds.Tables[0].Rows.Count];
            ds.Tables[0].Rows.CopyTo(rows, 0);
            return rows;
        }
    }
}
