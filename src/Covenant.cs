/*
 * Maps the COVENANT table to an entity with change-tracked properties and offers static queries
 * that return covenant rows as DataTables. Each column setter raises mIsChanged when the value
 * differs. Save writes only when that flag is set or saveAlways is passed, does so inside a
 * transaction, then clears the flag and logs. The static queries filter by a current-time validity
 * window, and the segment variants also require a currently valid COVENANT_SEGMENT relationship to
 * the segment. EndCovenant closes the window and saves, so the covenant drops out of those
 * time-filtered results.
 */
using cz.belletix.db;
using cz.belletix.db.Mapping;
using cz.belletix.isor.BaseObjects;
using System;
using System.Data;

namespace cz.belletix.isor.Covenants
{
    [Table("COVENANT", "IDCOVENANT")]
    public class Covenant : baseObject
    {

        public Covenant(DBLib DBLib, string codeLanguage)
            : base(DBLib, codeLanguage)
        {
        }

        public Covenant(DBLib DBLib, string codeLanguage, long id0)
            : base(DBLib, codeLanguage, id0)
        {
        }

        #region Members, set/get

        private string mCode;
        [Column]
        public String Code
        {
            get { return mCode; }
            // The OR keeps mIsChanged true once any property has changed, and only Save clears it.
            // Assigning an equal value leaves the flag as it was.
            set { mIsChanged = (mIsChanged || (value != mCode)); mCode = value; }
        }

        private string mName;
        [Column]
        public String Name
        {
            get { return mName; }
            set { mIsChanged = (mIsChanged || (value != mName)); mName = value; }
        }

        private DateTime mValidFrom;
        [Column]
        public DateTime ValidFrom
        {
            get { return mValidFrom; }
            set { mIsChanged = (mIsChanged || (value != mValidFrom)); mValidFrom = value; }
        }

        private DateTime mValidTo;
        [Column]
        public DateTime ValidTo
        {
            get { return mValidTo; }
            set { mIsChanged = (mIsChanged || (value != mValidTo)); mValidTo = value; }
        }

        private long? mIdUnit;
        [Column]
        public long? IdUnit
        {
            get { return mIdUnit; }
            set { mIsChanged = (mIsChanged || (value != mIdUnit)); mIdUnit = value; }
        }

        private string mIsStandard;
        [Column]
        public string IsStandard
        {
            get { return mIsStandard; }
            set { mIsChanged = (mIsChanged || (value != mIsStandard)); mIsStandard = value; }
        }

        /// <summary>
        /// Only the exact string "Y" reads as true, so null, "N" or lowercase "y" all read false.
        /// The setter goes through IsStandard, so change tracking still applies.
        /// </summary>
        public bool IsStandardBool
        {
            get { return IsStandard == "Y"; }
            set { IsStandard = value ? "Y" : "N" ; }
        }

        private string mDescription;
        [Column]
        public string Description
        {
            get { return mDescription; }
            set { mIsChanged = (mIsChanged || (value != mDescription)); mDescription = value; }
        }

        private string mExpression;
        [Column]
        public string Expression
        {
            get { return mExpression; }
            set { mIsChanged = (mIsChanged || (value != mExpression)); mExpression = value; }
        }

        #endregion

        #region static

        /// <summary>
        /// With includeNonvalid true every row is returned. Otherwise only rows whose
        /// VALIDFROM..VALIDTO range contains the local current time are returned, and BETWEEN
        /// includes both ends.
        /// </summary>
        public static DataTable GetCovenants(DBLib DBLib, string codeLanguage, bool includeNonvalid)
        {
            string sql = "SELECT t.* FROM COVENANT t";
            ParameterCollection pars = new ParameterCollection(DBLib);
            pars.AddString("LANGUAGE", codeLanguage);

            if (!includeNonvalid)
            {
                sql += " WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";
                pars.AddDateTime("NOW", DateTime.Now);
            }

            return DBLib.GetDataTable(sql, pars);
        }


        /// <summary>
        /// A covenant is linked to idSegment through an id_relationshiprole row with role type code
        /// COVENANT_SEGMENT, where r.id0 holds the covenant id and r.id1 the segment id. Both that
        /// row and the covenant must be valid now. DECODE gives code 'OTHER' the key 1 and every
        /// other code 0, so 'OTHER' rows come last and names order each group.
        /// </summary>
        public static DataTable GetCovenantsForSegment(DBLib DBLib, long idSegment)
        {
            string sql = @"SELECT t.* FROM COVENANT t
							JOIN id_relationshiprole r ON r.id0 = t.idcovenant
							JOIN id_roletype rt ON rt.idroletype = r.idroletype
							WHERE @NOW BETWEEN r.validfrom AND r.validto
							AND @NOW BETWEEN t.validfrom AND t.validto
							AND rt.code='COVENANT_SEGMENT'
							AND r.id1 = @IdSegment
							ORDER BY DECODE(t.code, 'OTHER', 1, 0), t.name";


            ParameterCollection pars = new ParameterCollection(DBLib);
            pars.AddLong("IDSEGMENT", idSegment);
            pars.AddDateTime("NOW", DateTime.Now);
            return DBLib.GetDataTable(sql, pars);
        }


		/// <summary>
		/// Same selection as GetCovenantsForSegment, narrowed to rows whose DoubleEntryAcc column
		/// is 'Y' when the flag is true and 'N' when it is false.
		/// </summary>
		public static DataTable GetCovenantsForSegmentAndAcc(DBLib DBLib, long idSegment, bool DoubleEntryAcc)
		{
			string sql = @"SELECT t.* FROM COVENANT t
							JOIN id_relationshiprole r ON r.id0 = t.idcovenant
							JOIN id_roletype rt ON rt.idroletype = r.idroletype
							WHERE @NOW BETWEEN r.validfrom AND r.validto
							AND @NOW BETWEEN t.validfrom AND t.validto
							AND rt.code='COVENANT_SEGMENT'
							AND r.id1 = @IdSegment
                            AND t.DoubleEntryAcc = @DOUBLEENTRYACCOUNTING
							ORDER BY DECODE(t.code, 'OTHER', 1, 0), t.name";


			ParameterCollection pars = new ParameterCollection(DBLib);
			pars.AddLong("IDSEGMENT", idSegment);
			pars.AddDateTime("NOW", DateTime.Now);
			pars.AddString("DOUBLEENTRYACCOUNTING", DoubleEntryAcc ? 'Y' : 'N');
			return DBLib.GetDataTable(sql, pars);
		}

		/// <summary>
		/// Same selection as GetCovenantsForSegment, narrowed to one template. Here both 'OTHER'
		/// and '2016_OTHER' sort after the rest.
		/// </summary>
		public static DataTable GetCovenantsForSegmentAndTemplate(DBLib DBLib, long idSegment, long idTemplate)
        {
            string sql = @"SELECT t.* FROM COVENANT t
							JOIN id_relationshiprole r ON r.id0 = t.idcovenant
							JOIN id_roletype rt ON rt.idroletype = r.idroletype
							WHERE @NOW BETWEEN r.validfrom AND r.validto
							AND @NOW BETWEEN t.validfrom AND t.validto
							AND rt.code='COVENANT_SEGMENT'
							AND r.id1 = @IdSegment
                            AND t.IdTemplate = @IdTemplate
							ORDER BY DECODE(t.code, 'OTHER', 1, '2016_OTHER', 1, 0), t.name";


            ParameterCollection pars = new ParameterCollection(DBLib);
            pars.AddLong("IDTEMPLATE", idTemplate);
            pars.AddLong("IDSEGMENT", idSegment);
            pars.AddDateTime("NOW", DateTime.Now);
            return DBLib.GetDataTable(sql, pars);
        }


        /// <summary>
        /// Matches the code exactly and applies no validity filter. Returns -1 when no row or more
        /// than one row matches, so callers must test for -1.
        /// </summary>
        public static long GetIdCovenantByCode(DBLib DBLib, string codeCovenant)
        {
            string sql = (
                        @"SELECT IDCOVENANT
                           FROM COVENANT t WHERE t.CODE = @CODE"
                        );


            ParameterCollection pars = new ParameterCollection(DBLib);
            pars.AddString("CODE", codeCovenant);

            DataTable data = DBLib.GetDataTable(sql, pars);

            if (data.Rows.Count == 1)
            {
                return Convert.ToInt64(data.Rows[0]["IDCOVENANT"]);
            }

            return -1;
        }
        #endregion



        /// <summary>
        /// Setting ValidTo one second before now makes the current-time filters stop returning this
        /// covenant. The save goes through the Save overload that takes only a user id, and its
        /// result is returned.
        /// </summary>
        public long EndCovenant(long idUser)
        {

            this.ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        protected override void setMyEntity()
        {
            mEntity = "COVENANT";
        }

        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        /// <summary>
        /// Returns 0 without touching the database when nothing changed and saveAlways is false.
        /// The transaction is committed or rolled back only when BeginTransaction returned true. On
        /// success the flag is cleared, a log entry is written with the ID, and ID is returned. On
        /// any exception the error is kept in mLastError and -1001 is returned.
        /// </summary>
        public override long Save(bool saveAlways, long iDUser)
        {

            if (!mIsChanged && !saveAlways) return 0;

            bool commit = DB.BeginTransaction();

            try
            {

                mID = base.Save(saveAlways, iDUser);

                if (commit) DB.CommitTransaction();
                mIsChanged = false;
                SetLog("Uložení Covenant", iDUser, string.Empty, ID);
                return ID;
            }
            catch (Exception ex)
            {
                // A failing rollback is swallowed so that mLastError holds the original exception.
                try { if (commit) DB.RollbackTransaction(); }
                catch { }
                mLastError = ex;
                return -1001;
            }


        }




    }
}
