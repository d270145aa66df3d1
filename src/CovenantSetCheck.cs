/*
 * Holds one evaluation of a covenant set, stored in COVENANTSETCHECK, together with its object
 * state. CalculateSetCheck loads the COVENANTCHECK rows of this record whose item and covenant are
 * valid now, then recalculates and saves each one. It puts into Fulfils and FulfilsInFrequency the
 * worst result among the counted checks, ranked by FulfilsValue. Save writes the row and then its
 * state in one transaction, committing or rolling back only when it opened it, and Load reads the
 * state back.
 */
using System;
using System.Data;
using System.Collections;
using cz.belletix.db.Mapping;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;

namespace cz.belletix.isor.Covenants
{
    [Table("COVENANTSETCHECK", "IDCOVENANTSETCHECK")]
	public class CovenantSetCheck : baseObject
	{
		#region Variables
		private long mIdCovenantSet;
		private long mIdData;
		private string mFulfils;
		private string mFulfilsInFrequency;
		private long? mIdApprover;
		private DateTime? mApproveDate;
		/// <summary>
		/// StateCode and StateName are not mapped columns: Load fills them from the state functions
		/// and Save passes StateCode to SetState.
		/// </summary>
		private string mStateCode;
		private string mStateName;
		#endregion Variables

		#region Constructors
		public CovenantSetCheck(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
		{
		}

		public CovenantSetCheck(DBLib DBLib, string codeLanguage, long id0) : base(DBLib, codeLanguage, id0)
		{
		}
		#endregion Constructors

		#region Properties	

		[Column]
		public long IdCovenantSet
		{
            get { return this.mIdCovenantSet; }
            set
            {
                if (value != this.mIdCovenantSet) this.mIsChanged = true;
                this.mIdCovenantSet = value;
            }
        }

        [Column]
		public long IdData
		{
            get { return this.mIdData; }
            set
            {
                if (value != this.mIdData) this.mIsChanged = true;
                this.mIdData = value;
            }
        }

        [Column]
		public string Fulfils
        {
            get { return this.mFulfils; }
            set
            {
                if (value != this.mFulfils) this.mIsChanged = true;
                this.mFulfils = value;
            }
        }

        [Column]
        public string FulfilsInFrequency
        {
            get { return this.mFulfilsInFrequency; }
            set
            {
                if (value != this.mFulfilsInFrequency) this.mIsChanged = true;
                this.mFulfilsInFrequency = value;
            }
        }

        [Column]
        public long? IdApprover
        {
            get { return this.mIdApprover; }
            set
            {
                if (value != this.mIdApprover) this.mIsChanged = true;
                this.mIdApprover = value;
            }
        }

        [Column]
        public DateTime? ApproveDate
        {
            get { return this.mApproveDate; }
            set
            {
                if (value != this.mApproveDate) this.mIsChanged = true;
                this.mApproveDate = value;
            }
        }

        public string StateCode
        {
            get { return this.mStateCode; }
            set
            {
                if (value != this.mStateCode) this.mIsChanged = true;
                this.mStateCode = value;
            }
        }

        public string StateName
        {
            get { return this.mStateName; }
            set
            {
                if (value != this.mStateName) this.mIsChanged = true;
                this.mStateName = value;
            }
        }
        #endregion Properties

        #region Set Check Saving Methods
        protected override void setMyEntity()
		{
			this.mEntity = "COVENANTSETCHECK";
		}

        public override bool Load(long iD)
		{
			bool loaded = base.Load (iD);
			if (loaded)
			{
				this.mStateCode = this.GetObjectStateCode();
				this.mStateName = this.GetObjectStateName();
			}

			return loaded;
		}

		/// <summary>
		/// Returns 0 when nothing changed and saveAlways is false, and this record's ID on success.
		/// When anything throws, it keeps the exception in mLastError and returns -1001.
		/// </summary>
		public override long Save(bool saveAlways, long iDUser)
		{
			if (!this.mIsChanged && !saveAlways) return 0;

			bool beginTransaction = this.DB.BeginTransaction();
            try
            {
                // The state is written only after the row has a positive id, within the same
                // transaction as the row.
                this.mID = base.Save(saveAlways, iDUser);
                if (this.mID > 0)
                {
                    base.SetState(this.StateCode);
                }

                // commit
                if (beginTransaction) this.DB.CommitTransaction();

                // Clearing flags
                this.mIsChanged = false;

                this.SetLog("Uložení CovenantSetCheck", iDUser, "", this.ID);
                return this.ID;
            }
            catch (Exception ex)
            {
                // if error occures then rollback all data to state before beginning of transsaction, when this call began it
                try { if (beginTransaction) this.DB.RollbackTransaction(); }
                catch { }
                this.mLastError = ex;
                return -1001;
            }
        }

        /// <summary>
        /// The aggregated results are only assigned to this object, which marks it changed when
        /// they differ, so the caller still has to save it. dataItemValues, busYearStart and
        /// dataEndDate are passed unchanged to each check's calculation.
        /// </summary>
        public void CalculateSetCheck(Hashtable dataItemValues, DateTime busYearStart, DateTime dataEndDate, long idUser)
        {
            // How is check fulfilled for covenantSet? Remeber the worst result (worst result means the biggest definde number in Fulfills)
            DataTable checkTable = GetCovenantChecks(0);
            // Both starting values have the lowest ranks, YES 0 and NOT_IN_FREQUENCY -1, so when
            // no check counts the set reports exactly these.
            string worstFulfils = CovenantCheck.FULFILS_YES;
            string worstFulfilsInFrequency = CovenantCheck.FULFILS_NOT_IN_FREQUENCY;

            foreach (DataRow dr in checkTable.Rows)
            {
                CovenantCheck chk = new CovenantCheck(this.DB, this.CodeLanguage, Convert.ToInt64(dr["IdCovenantCheck"]));
                // IncludeInSet is the item's INCLUDE column, aliased in GetCovenantChecks.
                bool includeCheck = dr["IncludeInSet"].ToString() == "Y";

                // Calculate and attribute
                chk.CalculateCheck(dataItemValues, busYearStart, dataEndDate);

                // Save - without saving method will not change Fulfils values
                long idNew = chk.Save(idUser);
                // Every check is recalculated and saved, even those that do not count towards the
                // set result.
                chk.MinusCheck(idNew);

                // If it is about calculated check
                if (chk.IncludeInCalculation == "Y")
                {
                    // ... and is flagged to be included in output
                    if (includeCheck)
                    {
                        // For each check
                        if (FulfilsValue(chk.Fulfils) > FulfilsValue(worstFulfils))
                        {
                            // The strict greater-than keeps the first of equally ranked results.
                            // For example, checks ranked NO (2) and NOT_AVAILABLE (1) leave NO.
                            worstFulfils = chk.Fulfils;
                        }
                        if (FulfilsValue(chk.FulfilsInFrequency) > FulfilsValue(worstFulfilsInFrequency))
                        {
                            worstFulfilsInFrequency = chk.FulfilsInFrequency;
                        }
                    }
                }
            }
            
            this.Fulfils = worstFulfils;
            this.FulfilsInFrequency = worstFulfilsInFrequency;
        }

        /// <summary>
        /// How is fulfills result ranked? Higher values mean worst result (red)
        /// </summary>
        /// <param name="result">Fulfils or fulfilsInFrequency property of CovenantCheck</param>
        /// <returns>Integer presented result</returns>
        private int FulfilsValue(string result)
        {
            // Any string not listed, including null, ranks 100 and so outranks every named result.
            if (result == CovenantCheck.FULFILS_NOT_IN_FREQUENCY) return -1;
            else if (result == CovenantCheck.FULFILS_YES) return 0;
            else if (result == CovenantCheck.FULFILS_NOT_AVAILABLE) return 1;
            else if (result == CovenantCheck.FULFILS_NO) return 2;
            else if (result == CovenantCheck.FULFILS_CURRENCIES) return 3;
            else if (result == CovenantCheck.FULFILS_UNITS) return 4;
            else if (result == CovenantCheck.FULFILS_MATH_ERROR) return 5;
            else if (result == CovenantCheck.FULFILS_ITEMVALUE) return 6;
            else if (result == CovenantCheck.FULFILS_TEMPL_ERROR) return 50;

            else return 100; // NULL - BAD ERROR
        }

        /// <summary>
        /// Returns the checks whose IDCOVENANTSETCHECK equals this record's ID, with item name,
        /// include flag, frequency code, operator name and scale code. Both the item and its
        /// covenant must be valid at the current moment. A covenantType other than 1 or 2 passes
        /// NULL, which drops only rows whose ISINTERNAL is NULL.
        /// </summary>
        public DataTable GetCovenantChecks(int covenantType)
        {
            string query = @"SELECT t.*, c.ISSTANDARD, i.NAME, i.INCLUDE as IncludeInSet,
							l.CODE AS CheckFrequencyCode,
							GetObjectName(t.IDOPERATOR, @CODELANGUAGE) AS Operator,
							sc.Code as ScaleCode
							FROM COVENANTCHECK t
							JOIN COVENANTINSET i ON i.IDCOVENANTINSET = t.IDCOVENANTINSET
							JOIN COVENANT c ON c.IDCOVENANT = i.IDCOVENANT
							LEFT JOIN LIST l ON l.IDLIST = i.IDCHECKFREQUENCY
							LEFT JOIN SCALE sc ON sc.idscale = i.idscale
							WHERE t.IDCOVENANTSETCHECK = @IDSET
							AND @NOW BETWEEN i.VALIDFROM AND i.VALIDTO
							AND @NOW BETWEEN c.VALIDFROM AND c.VALIDTO
							AND ISINTERNAL = nvl(@ISINTERNAL, ISINTERNAL)
							ORDER BY i.IDCOVENANTINSET";

            ParameterCollection prms = new ParameterCollection(this.DB);
            prms.AddString("CODELANGUAGE", this.CodeLanguage);
            prms.AddLong("IDSET", this.ID);
            prms.AddDateTime("NOW", DateTime.Now);

            // 0 - all, 1 - external, 2 - internal
            if (covenantType == 1) prms.AddString("ISINTERNAL", "N");
            else if (covenantType == 2) prms.AddString("ISINTERNAL", "Y");
            else prms.AddString("ISINTERNAL", DBNull.Value);

            return this.DB.GetDataTable(query, prms);
        }
        #endregion Set Check Saving Methods
    }
}
