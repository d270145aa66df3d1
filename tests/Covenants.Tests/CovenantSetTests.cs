/*
 * Tests saving and listing covenant sets: generated codes, field round trips and refusing a
 * duplicate code. It also covers filters for expired and canceled sets, the save log and object
 * state, and a failed save inside the caller's transaction.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using cz.belletix.isor.Covenants;
using Xunit;
using static Covenants.Tests.TestDb;

namespace Covenants.Tests
{
    public class CovenantSetTests
    {
        private readonly DBLib DB = Open();

        [Fact]
        public void SaveCovenantSet_GeneratesCodes_GivesFieldsBack_AndRefusesAnotherSetsCode()
        {
            long idPartner = Unique();
            CovenantSetInfo info = SetInfo(idPartner, "INPROCESS", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            info.EWS = "E1";
            info.Review = "R1";
            info.Ultim = "U";
            info.UltimAccountingInterval = 6;
            info.IdSegment = 44;
            // This set is saved just before info, so its generated code is expected to be exactly
            // one number lower. No other set may be created between the two saves.
            long id = NewSet(DB, idPartner, "INPROCESS", null, null);
            info.IdCovenantSet = Ok(CovenantServices.SaveCovenantSet(DB, "CZ", info, 1, 2));

            GetCovenantSetResult first = CovenantServices.GetCovenantSet(DB, "CZ", id);
            GetCovenantSetResult res = CovenantServices.GetCovenantSet(DB, "CZ", info.IdCovenantSet);
            Assert.False(res.Failed, res.ErrorText);
            // Codes are FC/, the current year and month, then six digits.
            Assert.Matches("^FC/" + DateTime.Now.ToString("yyyy/MM") + "/[0-9]{6}$", res.CovenantSet.Code);
            // Substring(11) skips the 11 characters of FC/yyyy/MM/ (3 + 4 + 1 + 2 + 1) and leaves
            // the six-digit number.
            Assert.Equal(int.Parse(first.CovenantSet.Code.Substring(11)) + 1, int.Parse(res.CovenantSet.Code.Substring(11)));
            CovenantSetInfo got = res.CovenantSet;
            // Fields this test does not set are expected back with the values listed here, and the
            // state name comes back in the CZ language.
            Assert.Equal(("Sada " + idPartner, idPartner, "E1", "R1", new DateTime(2025, 4, 1), 7L, 12L), (got.Name, got.IdPartner, got.EWS, got.Review, got.BusinessYearStart, got.IdFrequency, got.AccountingInterval));
            Assert.Equal(("U", (long?)6, (long?)44, 1L, 3L), (got.Ultim, got.UltimAccountingInterval, got.IdSegment, got.IdDataTemplate, got.IdAM));
            Assert.Equal((new DateTime(2025, 1, 1), new DateTime(2025, 12, 31)), (got.ValidFrom.Value, got.ValidTo.Value));
            Assert.Equal(("INPROCESS", "Rozpracováno"), (got.StateCode, got.StateName));

            CovenantSetInfo duplicate = SetInfo(Unique(), "INPROCESS", null, null);
            duplicate.Code = got.Code;
            SaveResult refused = CovenantServices.SaveCovenantSet(DB, "CZ", duplicate, 1, 2);
            Assert.True(refused.Failed);
            Assert.Equal("Sada ukazatelů s tímto kódem již existuje.", refused.ErrorText);

            got.Name = "Přejmenovaná";
            // Saving the fetched info again updates the name under the same id.
            Ok(CovenantServices.SaveCovenantSet(DB, "CZ", got, 1, 2));
            Assert.Equal("Přejmenovaná", CovenantServices.GetCovenantSet(DB, "CZ", got.IdCovenantSet).CovenantSet.Name);
            // An unknown id gives a failed result.
            Assert.True(CovenantServices.GetCovenantSet(DB, "CZ", -5).Failed);
        }

        [Fact]
        public void GetCovenantSets_FiltersExpiredAndCanceled_NewestFirst()
        {
            long p1 = Unique(), p2 = Unique();
            // ValidFrom dates: canceled starts today, current a year ago and expired in 2020. The
            // order expected with both flags set runs from the newest of these to the oldest.
            long current = NewSet(DB, p1, "FINISHED", DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1));
            long expired = NewSet(DB, p2, "FINISHED", new DateTime(2020, 1, 1), new DateTime(2020, 12, 31));
            long canceled = NewSet(DB, p1, "CANCELED", DateTime.Today, DateTime.Today.AddYears(2));

            // Partner ids are passed as one comma-separated string. The first flag adds expired
            // sets and the second adds canceled ones.
            Func<bool, bool, long[]> ids = (invalid, canceledToo) => Ids(CovenantServices.GetCovenantSets(DB, "CZ", p1 + "," + p2, invalid, canceledToo), "IDCOVENANTSET");
            Assert.Equal(new[] { current }, ids(false, false));
            Assert.Equal(new[] { current, expired }, ids(true, false));
            Assert.Equal(new[] { canceled, current, expired }, ids(true, true));
            var row = Rows(CovenantServices.GetCovenantSets(DB, "CZ", p1.ToString(), false, true)).First();
            Assert.Equal(("CANCELED", "Zrušeno"), (row["STATECODE"], row["STATE"]));

            // Six months ahead finds only current, although canceled also covers that date. Three
            // years ahead finds nothing.
            Assert.Equal(new[] { current }, Ids(CovenantServices.GetCovenantSetsForDate(DB, "CZ", p1, DateTime.Today.AddMonths(6)), "IDCOVENANTSET"));
            Assert.Empty(Rows(CovenantServices.GetCovenantSetsForDate(DB, "CZ", p1, DateTime.Today.AddYears(3))));
        }

        [Fact]
        public void SaveCovenantSet_WritesLogAndState()
        {
            long id = NewSet(DB, Unique(), "FINISHED", null, null);
            var log = CovenantServices.GetLog(DB, id, "Uložení CovenantSet");
            Assert.False(log.Failed, log.ErrorText);
            Assert.Equal((id, 1L, 2L, "Uložení CovenantSet"), (log.Log.Id0, log.Log.IdUser, log.Log.IdLogPlace, log.Log.Operation));
            Assert.Equal("FINISHED", CovenantServices.GetObjectStateCode(DB, id));
            Assert.Equal(ListId(DB, "FINISHED", "OBJECTSTATE"), CovenantServices.GetIdStateByCode(DB, "FINISHED"));
            // An unknown state code gives -1.
            Assert.Equal(-1, CovenantServices.GetIdStateByCode(DB, "NONE"));

            // A failed save inside the caller's transaction leaves that transaction to the caller.
            DB.BeginTransaction();
            long kept = NewSet(DB, Unique(), "INPROCESS", null, null);
            // The unknown state NONE makes this save fail.
            Assert.True(CovenantServices.SaveCovenantSet(DB, "CZ", SetInfo(Unique(), "NONE", null, null), 1, 2).Failed);
            DB.CommitTransaction();
            Assert.False(CovenantServices.GetCovenantSet(DB, "CZ", kept).Failed);
        }
    }
}
