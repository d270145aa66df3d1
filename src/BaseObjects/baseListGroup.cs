/*
 * Maps one LISTGROUP row, a code list that may stand under another group, and lists its items.
 * Unlike a list item, the group's Name is an ordinary column. Group queries can filter by a date
 * and leave out one code. Item queries run on the loaded group's ID and take the item names from
 * the database function GetObjectName in the object's language.
 */
using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// A list group (code list) holding list items (baseList), possibly under another group.
    /// </summary>
    [Table("LISTGROUP", "IDLISTGROUP")]
    public class baseListGroup : baseObject
    {
        private string mCode;
        private string mName;
        /// <summary>
        /// Null for a top-level group.
        /// </summary>
        private long? mIdListGroupOver;
        private string mIsSystem;
        private DateTime mValidFrom;
        private DateTime mValidTo;

        public baseListGroup(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public string Code
        {
            get { return mCode; }
            set { mIsChanged = mIsChanged || value != mCode; mCode = value; }
        }

        /// <summary>
        /// A stored column here, unlike the Name of a list item.
        /// </summary>
        [Column]
        public string Name
        {
            get { return mName; }
            set { mIsChanged = mIsChanged || value != mName; mName = value; }
        }

        [Column]
        public long? IdListGroupOver
        {
            get { return mIdListGroupOver; }
            // The lifted != counts a change from null to a value, or back, as a change.
            set { mIsChanged = mIsChanged || value != mIdListGroupOver; mIdListGroupOver = value; }
        }

        [Column]
        public string IsSystem
        {
            get { return mIsSystem; }
            set { mIsChanged = mIsChanged || value != mIsSystem; mIsSystem = value; }
        }

        public bool IsSystemBool
        {
            get { return IsSystem == "Y"; }
            set { IsSystem = value ? "Y" : "N"; }
        }

        [Column]
        public DateTime ValidFrom
        {
            get { return mValidFrom; }
            set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; }
        }

        [Column]
        public DateTime ValidTo
        {
            get { return mValidTo; }
            set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "LISTGROUP";
        }

        public DataTable GetListGroups(string codeLanguage, DateTime date, bool allListGroups)
        {
            // A null exclude code leaves no group out.
            return GetListGroups(codeLanguage, date, allListGroups, null);
        }

        /// <summary>
        /// The groups valid at the date, or all, without the group of excludeCode.
        /// </summary>
        public DataTable GetListGroups(string codeLanguage, DateTime date, bool allListGroups, string excludeCode)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            // A null code goes in as DBNull, so that @EXCLUDE IS NULL holds and the code filter
            // drops out.
            pars.AddString("EXCLUDE", excludeCode ?? (object)DBNull.Value);
            string sql = "SELECT t.* FROM LISTGROUP t WHERE (@EXCLUDE IS NULL OR t.CODE <> @EXCLUDE)";
            // The date is only bound when validity is checked; with allListGroups it is ignored.
            if (!allListGroups)
            {
                sql += " AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";
                pars.AddDateTime("NOW", date);
            }
            return DB.GetDataTable(sql + " ORDER BY t.CODE", pars);
        }

        public DataTable GetAllLists()
        {
            return GetLists(false);
        }

        public DataTable GetValidLists()
        {
            return GetLists(true);
        }

        /// <summary>
        /// The group's items by OrderNum, with NAME in the language.
        /// </summary>
        private DataTable GetLists(bool validOnly)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            // Uses this object's own ID, so the group has to be loaded or saved first.
            pars.AddLong("ID", ID);
            pars.AddString("LANGUAGE", CodeLanguage);
            string sql = "SELECT t.*, GetObjectName(t.IDLIST, @LANGUAGE) AS NAME FROM LIST t WHERE t.IDLISTGROUP = @ID";
            if (validOnly)
            {
                sql += " AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";
                // Validity is judged at the present moment, not at a passed date.
                pars.AddDateTime("NOW", DateTime.Now);
            }
            return DB.GetDataTable(sql + " ORDER BY t.ORDERNUM", pars);
        }

        public long EndListGroup(long idUser)
        {
            // Set one second before now, so a BETWEEN check at the present time drops the group;
            // Save then writes the row.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        /// <summary>
        /// ID of the group of that code, -1 when there is none.
        /// </summary>
        public static long GetListGroupByCode(DBLib DB, string code)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            // GetId gives -1 for no match or for several matches.
            return GetId(DB, "SELECT t.IDLISTGROUP FROM LISTGROUP t WHERE t.CODE = @CODE", pars);
        }

        /// <summary>
        /// The highest OrderNum of the group's items, 0 when it has none.
        /// </summary>
        public static long GetListGroupMaxOrdernum(DBLib DB, long idListGroup)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idListGroup);
            // The aggregate always yields one row, and NVL turns the NULL of an empty group into
            // 0, so max + 1 gives 1 for its first item. For example, items numbered 1, 2 and 5
            // give 5.
            return Convert.ToInt64(DB.GetDataTable("SELECT NVL(MAX(t.ORDERNUM), 0) FROM LIST t WHERE t.IDLISTGROUP = @ID", pars).Rows[0][0]);
        }
    }
}
