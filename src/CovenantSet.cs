/*
 * Maps a COVENANTSET row to an object whose property setters raise mIsChanged, and runs queries
 * over covenant sets, their items (COVENANTINSET) and their checks. Save wraps the base save in a
 * transaction and generates a code on first save. It then stores the state code, and Load reads
 * the state code and name back. Finish closes the finished predecessors whose validity covers this
 * set's start and marks the set FINISHED. Clone copies the set and its currently valid items into
 * a new INPROCESS set linked to this one. The write operations commit or roll back only when they
 * opened the transaction themselves, and on an exception they keep it in mLastError and return
 * -1001.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using cz.belletix.isor.BaseObjects;
using cz.belletix.db.Mapping;
using cz.belletix.db;
using log4net;

namespace cz.belletix.isor.Covenants
{
    /// <summary>
    /// Each property marked [Column] maps to a COVENANTSET column. StateCode and StateName carry no
    /// attribute: Load fills them and Save passes StateCode to SetState.
    /// </summary>
    [Table("COVENANTSET", "IDCOVENANTSET")]
	public class CovenantSet : baseObject
	{
		#region Variables
		private string mCode;
		private string mName;
		private DateTime? mValidFrom;
		private DateTime? mValidTo;
		private string mStateCode;
		private string mStateName;
		private long mIdPartner;
		private string mEWS;
		private string mReview;
		private DateTime mBusinessYearStart;
		private long mIdFrequency;
		private long mAccountingInterval;
		private string mUltim;
		private long? mUltimAccountingInterval;
		private long? mIdSegment;
		private long mIdDataTemplate;
		private long mIdAM;
		#endregion Variables

		#region Constructors
		public CovenantSet(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
		{
		}

		public CovenantSet(DBLib DBLib, string codeLanguage, long id0) : base(DBLib, codeLanguage, id0)
		{
		}
		#endregion Constructors

		#region Properties	

		[Column]
		public string Code
        {
			get { return this.mCode; }
			set 
            {
                // The setter marks the object dirty only when the value differs, so Save(false,
                // ...) skips the write when nothing changed. Every property below follows the same
                // pattern.
                if (value != this.mCode) this.mIsChanged = true;
				this.mCode = value;
			}
		}

		[Column]
		public string Name
		{
            get { return this.mName; }
            set
            {
                if (value != this.mName) this.mIsChanged = true;
                this.mName = value;
            }
        }

        [Column]
		public DateTime? ValidFrom
		{
            get { return this.mValidFrom; }
            set
            {
                if (value != this.mValidFrom) this.mIsChanged = true;
                this.mValidFrom = value;
            }
        }

        [Column]
        public DateTime? ValidTo
        {
            get { return this.mValidTo; }
            set
            {
                if (value != this.mValidTo) this.mIsChanged = true;
                this.mValidTo = value;
            }
        }

        /// <summary>
        /// Not a mapped column: Save stores it through SetState after the row has an id, and Finish
        /// and Clone assign FINISHED and INPROCESS to it.
        /// </summary>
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

        [Column]
        public long IdPartner
        {
            get { return this.mIdPartner; }
            set
            {
                if (value != this.mIdPartner) this.mIsChanged = true;
                this.mIdPartner = value;
            }
        }

        [Column]
        public string EWS
		{
            get { return this.mEWS; }
            set
            {
                if (value != this.mEWS) this.mIsChanged = true;
                this.mEWS = value;
            }
        }        

        [Column]
        public string Review
        {
            get { return this.mReview; }
            set
            {
                if (value != this.mReview) this.mIsChanged = true;
                this.mReview = value;
            }
        }

        [Column]
        public DateTime BusinessYearStart
        {
            get { return this.mBusinessYearStart; }
            set
            {
                if (value != this.mBusinessYearStart) this.mIsChanged = true;
                this.mBusinessYearStart = value;
            }
        }

        [Column]
        public long IdFrequency
        {
            get { return this.mIdFrequency; }
            set
            {
                if (value != this.mIdFrequency) this.mIsChanged = true;
                this.mIdFrequency = value;
            }
        }

        [Column]
        public long AccountingInterval
        {
            get { return this.mAccountingInterval; }
            set
            {
                if (value != this.mAccountingInterval) this.mIsChanged = true;
                this.mAccountingInterval = value;
            }
        }

        [Column]
        public string Ultim
        {
            get { return this.mUltim; }
            set
            {
                if (value != this.mUltim) this.mIsChanged = true;
                this.mUltim = value;
            }
        }

        [Column]
        public long? UltimAccountingInterval
        {
            get { return this.mUltimAccountingInterval; }
            set
            {
                if (value != this.mUltimAccountingInterval) this.mIsChanged = true;
                this.mUltimAccountingInterval = value;
            }
        }

        [Column]
        public long? IdSegment
        {
            get { return this.mIdSegment; }
            set
            {
                if (value != this.mIdSegment) this.mIsChanged = true;
                this.mIdSegment = value;
            }
        }

        [Column]
        public long IdDataTemplate
        {
            get { return this.mIdDataTemplate; }
            set
            {
                if (value != this.mIdDataTemplate) this.mIsChanged = true;
                this.mIdDataTemplate = value;
            }
        }

        [Column]
        public long IdAM
        {
            get { return this.mIdAM; }
            set
            {
                if (value != this.mIdAM) this.mIsChanged = true;
                this.mIdAM = value;
            }
        }
        #endregion Properties

        #region Set Saving Methods
        /// <summary>
        /// Returns the sets of the listed partners with their state name in codeLanguage and their
        /// state code, latest VALIDFROM first and then by CODE descending. With includeNonvalid
        /// false, it keeps only sets missing a bound or whose range contains today. With
        /// includeCanceled false, it drops sets whose state code is CANCELED.
        /// </summary>
        public static DataTable GetCovenantSets(DBLib DBLib, string idPartners, string codeLanguage, bool includeNonvalid, bool includeCanceled)
		{
			List<string> ids = new List<string>();
			// A null idPartners is treated as empty, and parts that do not parse as integers are
			// dropped, so only digits reach the IN list. If no part parses, the list holds NULL
			// alone and no row comes back.
			foreach (string part in (idPartners ?? string.Empty).Split(','))
			{
				long idPartner;
				if (long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out idPartner))
					ids.Add(idPartner.ToString(CultureInfo.InvariantCulture));
			}

			// Only the re-serialised integer ids are concatenated into the SQL, while the language
			// and the date go in as parameters. PARTNER, HASPARTNERSUCCESOR and ISPARTNEROBSOLETE
			// are always returned as NULL columns.
			string query = @"SELECT t.*,
							GetObjectStateName(t.IDCOVENANTSET, @CodeLanguage) AS STATE,
							GetObjectStateCode(t.IDCOVENANTSET) AS STATECODE,
							NULL as PARTNER,
							NULL as HASPARTNERSUCCESOR,
							NULL as ISPARTNEROBSOLETE
							FROM COVENANTSET t
							WHERE t.IdPartner IN (" + (ids.Count > 0 ? string.Join(",", ids) : "NULL") + ")";

			ParameterCollection prms = new ParameterCollection(DBLib);
			prms.AddString("CodeLanguage", codeLanguage);

			if (!includeNonvalid)
			{
				// TRUNC drops the time of day from now, so a set whose VALIDTO is midnight of
				// today still passes, and both bounds are inclusive.
				query += @" AND (t.VALIDFROM IS NULL OR t.VALIDTO IS NULL OR
							(TRUNC(@NOW) BETWEEN t.VALIDFROM AND t.VALIDTO))";

				prms.AddDateTime("NOW", DateTime.Now);
			}

			if (!includeCanceled)
			{
                // Uses the same database state function as the select list, evaluated per row.
                query += @" AND GetObjectStateCode(t.IDCOVENANTSET) <> 'CANCELED'";
            }

			query += " ORDER BY t.VALIDFROM DESC, t.CODE DESC";

			return DBLib.GetDataTable(query, prms);
		}

		/// <summary>
		/// Returns only FINISHED sets of the partner whose validity covers the given day; a set with
		/// no end date covers every day from its start. Finish uses it to find the predecessor to close.
		/// </summary>
		public static DataTable GetCovenantSetsForDate(DBLib DBLib, long idPartner, string codeLanguage, DateTime date)
		{
			// Both bounds are inclusive and compared with the truncated date. A set with a null
			// VALIDFROM never matches, because BETWEEN with a NULL bound is not true.
			string query = @"SELECT t.*, GetObjectStateName(t.IDCOVENANTSET, @CodeLanguage) AS STATE,
								  GetObjectStateCode(t.IDCOVENANTSET) AS STATECODE
							FROM COVENANTSET t
							WHERE t.IdPartner = @IdPartner
                              AND GetObjectStateCode(t.IDCOVENANTSET) = 'FINISHED'
							  AND TRUNC(@VALIDDATE) BETWEEN t.VALIDFROM AND NVL(t.VALIDTO, TRUNC(@VALIDDATE))";

			ParameterCollection prms = new ParameterCollection(DBLib);
			prms.AddString("CodeLanguage", codeLanguage);
			prms.AddLong("IdPartner", idPartner);
			prms.AddDateTime("VALIDDATE", date);

            return DBLib.GetDataTable(query, prms);
		}

		/// <summary>
		/// Finds other FINISHED sets of the same partner whose VALIDFROM falls inside this set's
		/// ValidFrom to ValidTo range, with both bounds truncated and inclusive. This set's own ID
		/// is excluded.
		/// </summary>
		public DataTable GetCovenantSetsInDates()
		{
			string query = @"SELECT t.*
							FROM COVENANTSET t
							WHERE t.IdPartner = @IdPartner
							  AND t.VALIDFROM BETWEEN TRUNC(@DATEFROM) AND TRUNC(@DATETO)
							  AND t.IdCovenantSet <> @ID
							  AND GetObjectStateCode(t.IdCovenantSet) = 'FINISHED'
							";

			ParameterCollection prms = new ParameterCollection(DB);
			prms.AddLong("IdPartner", IdPartner);
			prms.AddLong("ID", ID);
			prms.AddDateTime("DATEFROM", ValidFrom);
			prms.AddDateTime("DATETO", ValidTo);

			return DB.GetDataTable(query, prms);
		}

		/// <summary>
		/// Returns the id of the set with exactly this code, or -1 when no row or more than one row
		/// matches.
		/// </summary>
		public static long GetIdCovenantSetByCode(DBLib DBLib, string codeCovenantSet)
		{
			string query = @"SELECT IDCOVENANTSET
						   FROM COVENANTSET t WHERE t.CODE = @CODE";

			ParameterCollection prms = new ParameterCollection(DBLib);
			prms.AddString("CODE", codeCovenantSet);

			DataTable tbl = DBLib.GetDataTable(query, prms);

			if (tbl.Rows.Count == 1) return Convert.ToInt64(tbl.Rows[0]["IDCOVENANTSET"]);
			else return -1;
		}

		/// <summary>
		/// Sets ValidTo to one second before now, which marks the object changed, and returns
		/// whatever the save returns.
		/// </summary>
		public long EndCovenantSet(long idUser)
		{
			ValidTo = DateTime.Now.AddSeconds(-1);
			return this.Save(idUser);
		}

		protected override void setMyEntity()
		{
			this.mEntity = "COVENANTSET";
		}

		/// <summary>
		/// The state code and name come from the object-state functions, not from the mapped row,
		/// so they are read only after the base load succeeds. On failure they keep their previous
		/// values.
		/// </summary>
		public override bool Load(long iD)
		{
			bool loaded = base.Load(iD);
			if (loaded)
			{
				this.mStateCode = this.GetObjectStateCode();
				this.mStateName = this.GetObjectStateName();
			}

			return loaded;
		}

		/// <summary>
		/// Returns 0 without touching the database when nothing changed and saveAlways is false,
		/// the saved ID on success, and -1001 on any exception.
		/// </summary>
		public override long Save(bool saveAlways, long iDUser)
		{
			if (!this.mIsChanged && !saveAlways) return 0;

			bool beginTransaction = this.DB.BeginTransaction();
			try
			{
				// A blank code gets a generated one before the row is written. The prefix carries
				// the current year and the month padded to two digits, so month 3 gives 03 and
				// month 11 stays 11, and GenNewObjectCode is asked for a 6-digit part.
				if (string.IsNullOrEmpty(this.Code))
				{
					// FC/YYYY/MM/000001
					DateTime now = System.DateTime.Now;
					string month = now.Month >= 10 ? now.Month.ToString() : "0" + now.Month.ToString();
					string monthyear = "FC/" + now.Year.ToString() + "/" + month + "/";
					this.Code = this.GenNewObjectCode(monthyear, 6);
				}

				// The state is written only once the row has a positive id, and inside the same
				// transaction, so an exception from SetState also rolls the row back when this
				// call opened the transaction.
				this.mID = base.Save(saveAlways, iDUser);
				if (this.mID > 0)
				{
					base.SetState(this.StateCode);
				}

				// commit
				if (beginTransaction) this.DB.CommitTransaction();

				// Clearing flags
				this.mIsChanged = false;
				
				this.SetLog("Uložení CovenantSet", iDUser, "", this.ID);

				return this.ID;
			}
			catch (Exception ex)
			{
				// if error occures then rollback all data to state before beginning of transsaction, when this call began it
				try { if (beginTransaction) this.DB.RollbackTransaction(); }
				catch {}
				this.mLastError = ex;
				return -1001;
			}
		}

		/// <summary>
		/// Returns every COVENANTSETCHECK row of this set, with no state or validity filter.
		/// </summary>
		public DataTable GetCovenantSetChecks()
		{
			string query = "SELECT t.* FROM COVENANTSETCHECK t" + @"
							WHERE t.IDCOVENANTSET = @IDSET";

			ParameterCollection prms = new ParameterCollection(DB);
			prms.AddLong("IDSET", ID);

			return DB.GetDataTable(query, prms);
		}

        /// <summary>
        /// Lists this set's items valid at the current moment, time included, in item id order.
        /// Names are resolved in this object's language, and each row carries the covenant's
        /// expression and ISSTANDARD flag. covenantType 1 keeps ISINTERNAL = N and 2 keeps Y. Any
        /// other value passes NULL, so nvl compares the column with itself and only rows with a
        /// NULL ISINTERNAL drop out.
        /// </summary>
        public DataTable GetCovenantInSets(int covenantType)
        {
            string query = @"SELECT i.*,
							GetObjectName(i.IDCHECKFREQUENCY, @CODELANGUAGE) AS CHECKFREQUENCYNAME,
							l.CODE AS CHECKFREQUENCYCODE, c.ISSTANDARD,
							GetObjectName(i.IDOPERATOR, @CODELANGUAGE) AS Operator,
							GetObjectName(i.IDUNIT, @CODELANGUAGE) AS Unit,
                            c.EXPRESSION
							FROM COVENANTINSET i
							JOIN COVENANT c ON c.IDCOVENANT = i.IDCOVENANT
							LEFT JOIN LIST l ON l.idlist = i.idcheckfrequency
							WHERE i.IDCOVENANTSET = @IDSET
							AND @NOW BETWEEN i.VALIDFROM AND i.VALIDTO
							AND ISINTERNAL = nvl(@ISINTERNAL, ISINTERNAL)
							ORDER BY i.IDCOVENANTINSET";

			ParameterCollection prms = new ParameterCollection(this.DB);
            prms.AddString("CODELANGUAGE", this.CodeLanguage);
			prms.AddLong("IDSET", this.ID);
            prms.AddDateTime("NOW", DateTime.Now);

            if (covenantType == 1) prms.AddString("ISINTERNAL", "N");
            else if (covenantType == 2) prms.AddString("ISINTERNAL", "Y");
            else prms.AddString("ISINTERNAL", DBNull.Value);

			return this.DB.GetDataTable(query, prms);
		}

        /// <summary>
        /// Same columns and filters as GetCovenantInSets, narrowed to covenants whose EXPRESSION
        /// contains expressionMask. Any % or _ in the mask acts as a LIKE wildcard.
        /// </summary>
        public DataTable GetCovenantInSetsWithMask(int covenantType, string expressionMask)
        {
            string query = @"SELECT i.*,
							GetObjectName(i.IDCHECKFREQUENCY, @CODELANGUAGE) AS CHECKFREQUENCYNAME,
							l.CODE AS CHECKFREQUENCYCODE, c.ISSTANDARD,
							GetObjectName(i.IDOPERATOR, @CODELANGUAGE) AS Operator,
							GetObjectName(i.IDUNIT, @CODELANGUAGE) AS Unit,
                            c.EXPRESSION
							FROM COVENANTINSET i
							JOIN COVENANT c ON c.IDCOVENANT = i.IDCOVENANT
							LEFT JOIN LIST l ON l.idlist = i.idcheckfrequency
							WHERE i.IDCOVENANTSET = @IDSET
							AND @NOW BETWEEN i.VALIDFROM AND i.VALIDTO
							AND ISINTERNAL = nvl(@ISINTERNAL, ISINTERNAL)
                            AND c.EXPRESSION LIKE('%' || @EXPRESSIONMASK || '%')
							ORDER BY i.IDCOVENANTINSET";

            ParameterCollection prms = new ParameterCollection(this.DB);
            prms.AddString("CODELANGUAGE", this.CodeLanguage);
            prms.AddLong("IDSET", this.ID);
            prms.AddDateTime("NOW", DateTime.Now);
            // A null mask becomes an empty string, so the pattern reduces to '%%' and every
            // non-null EXPRESSION matches.
            prms.AddString("EXPRESSIONMASK", expressionMask ?? string.Empty);

            if (covenantType == 1) prms.AddString("ISINTERNAL", "N");
            else if (covenantType == 2) prms.AddString("ISINTERNAL", "Y");
            else prms.AddString("ISINTERNAL", DBNull.Value);

            return this.DB.GetDataTable(query, prms);
        }

        /// <summary>
        /// In one transaction, ends every other FINISHED set of this partner whose validity covers
        /// this set's ValidFrom on the day before it, then marks this set FINISHED and saves it.
        /// For example, a start on the 10th ends a covering predecessor on the 9th. A null
        /// ValidFrom makes the cast throw, which rolls back and returns -1001.
        /// </summary>
        public long Finish(long iDUser)
		{
			bool beginTransaction = this.DB.BeginTransaction();
			try 
			{		
				// Set to all sets with name validTo == validFrom - 1 day for this partner
				DataTable setTable = GetCovenantSetsForDate(this.DB, this.IdPartner, this.CodeLanguage, (DateTime)this.ValidFrom);
				foreach (DataRow dr in setTable.Rows)
                {
					long id = Convert.ToInt64(dr["IdCovenantSet"]);

					// If not this object and finished
					if (id != this.ID && dr["StateCode"].ToString() == "FINISHED")
					{
						CovenantSet previous = new CovenantSet(this.DB, this.CodeLanguage, id);
						previous.ValidTo = ((DateTime)this.ValidFrom).AddDays(-1);
						// The predecessor is reloaded by id, so only its ValidTo changes, and the
						// result of its save is handed to MinusCheck.
						previous.MinusCheck(previous.Save(iDUser));
					}
				}
				
                // Set object state
				this.StateCode = "FINISHED";
				this.mID = base.Save(iDUser);

				if (beginTransaction) this.DB.CommitTransaction();

				// Clearing flags
				this.mIsChanged = false;

                this.SetLog("Dokončení CovenantSet", iDUser, "", this.ID);
                return this.ID;
			}
			catch (Exception ex)
			{
				// if error occures then rollback all data to state before beginning of transsaction, when this call began it
				try { if (beginTransaction) this.DB.RollbackTransaction(); }
				catch {}
				this.mLastError = ex;
				return -1001;
			}
		}

		/// <summary>
		/// Creates a new INPROCESS set with this set's settings but no code and no validity. It
		/// links the new set to this one as NEW_VERSION in VERSIONING and copies each currently
		/// valid item into it. When idPartnerSuccessor is positive,
		/// PAC_PARTNER_FUSION.FusionByCovenantSet then runs for the new set. Returns the new set's
		/// ID, or -1001 after rollback if any step throws.
		/// </summary>
		public long Clone(long idUser, long idPartnerSuccessor)
		{
			bool beginTransaction = this.DB.BeginTransaction();
			try 
			{				
				// Clone this CovenantSet with properties, name and status
				CovenantSet newSet;
				newSet = new CovenantSet(this.DB, this.CodeLanguage);
				newSet.IdPlace = this.IdPlace;

				// From this object
				newSet.AccountingInterval = this.AccountingInterval;
				newSet.BusinessYearStart = this.BusinessYearStart;
				// An empty code makes the new set's save generate a fresh one.
				newSet.Code = string.Empty;
				newSet.EWS = this.EWS;
				newSet.IdAM = this.IdAM;
				newSet.IdDataTemplate = this.IdDataTemplate;
				newSet.IdFrequency = this.IdFrequency;
				newSet.IdPartner = this.IdPartner;
				newSet.IdSegment = this.IdSegment;
				newSet.Name = this.Name;
				newSet.Review = this.Review;
				newSet.StateCode = "INPROCESS";
				newSet.Ultim = this.Ultim;
				newSet.UltimAccountingInterval = this.UltimAccountingInterval;

				newSet.ValidFrom = null;
				newSet.ValidTo = null;

				// Save it and binding with this set via Relation type 
				long newId = newSet.Save(idUser);
				// A non-positive result, including -1001 from a failed save, is turned into an
				// exception so that the whole clone rolls back.
				if (newId <= 0) throw new Exception("CovenantSet save failed.");

				base.SetIdToRelationship(0, newId, "NEW_VERSION", "VERSIONING");

                // Clone all CovenantInSet with these properties: BoundaryValue, Description, CheckDate, idCovenant,
                // idCurrency, idCheckFrequency, idOperator, idScale, idUnit, Name, Note, ValidTo, IncludeBool, IsInternalBool
                // ValidFrom is set to the current time
                DataTable dt = GetCovenantInSets(0);
				// Type 0 applies no ISINTERNAL value filter, but items not valid at this moment
				// are not returned and so are not copied.
				foreach (DataRow dr in dt.Rows)
				{
					long inID = Convert.ToInt64(dr["IdCovenantInSet"]);
					// Each item is loaded again by id to get its full properties, not read from
					// the query row.
					CovenantInSet loaded = new CovenantInSet(this.DB, this.CodeLanguage, inID);
					CovenantInSet inset = new CovenantInSet(this.DB, this.CodeLanguage);

					inset.BoundaryValue = loaded.BoundaryValue;
					inset.Description = loaded.Description;
					inset.CheckDate = loaded.CheckDate;
					inset.IdCovenant = loaded.IdCovenant;
					inset.IdCovenantSet = newSet.ID;
					inset.IdCurrency = loaded.IdCurrency;
					inset.IdCheckFrequency = loaded.IdCheckFrequency;
					inset.IdOperator = loaded.IdOperator;
					inset.IdPlace = this.IdPlace;
					inset.IdScale = loaded.IdScale;
					inset.IdUnit = loaded.IdUnit;
					inset.Name = loaded.Name;
					inset.Note = loaded.Note;
					inset.ValidFrom = DateTime.Now;
					inset.ValidTo = loaded.ValidTo;
					inset.IncludeBool = loaded.IncludeBool;
					inset.IsInternalBool = loaded.IsInternalBool;

					newId = inset.Save(idUser);
					// As with the set, a failed item save aborts and rolls back everything saved
					// so far in this call's transaction.
					if (newId <= 0) throw new Exception("CovenantInSet save failed.");
				}

				// Preprocedure after MA
				if (idPartnerSuccessor > 0)
				{
					ParameterCollection execPrms = new ParameterCollection(this.DB);
					execPrms.AddLong("aIdCovenantSet", newSet.ID);
					execPrms.AddLong("aIdPartner", newSet.IdPartner);
					execPrms.AddLong("aIdSuccessor", idPartnerSuccessor);

					this.DB.ExecuteProcedure("PAC_PARTNER_FUSION.FusionByCovenantSet", execPrms);

					// Commits only when this call opened the transaction.
					if (beginTransaction) this.DB.CommitTransaction();
				}

				if (beginTransaction) this.DB.CommitTransaction();

				return newSet.ID;
			}
			catch (Exception ex)
			{
				// if error occures then rollback all data to state before beginning of transsaction, when this call began it
				try { if (beginTransaction) this.DB.RollbackTransaction(); }
				catch {}
				this.mLastError = ex;
				return -1001;
			}
        }
        #endregion Set Saving Methods
	}
}
