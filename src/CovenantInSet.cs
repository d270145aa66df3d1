/*
 * Maps the COVENANTINSET table to a change-tracked entity. A row holds covenant and set ids plus
 * operator, boundary, currency, unit, scale and check-schedule columns. Save follows the same
 * transaction, flag-clearing and logging flow as the covenant entity. LoadByIds finds the single
 * row for a covenant, a set and an internal flag, and loads it. IsInFrequency reads the
 * check-frequency code and decides whether a data end date is a check date for that schedule. It
 * relies on EqualDates, which compares month and day but not year.
 */
using cz.belletix.db;
using cz.belletix.db.Mapping;
using cz.belletix.isor.BaseObjects;
using System;
using System.Data;

namespace cz.belletix.isor.Covenants
{
    [Table("COVENANTINSET", "IDCOVENANTINSET")]
    public class CovenantInSet : baseObject
    {
        public CovenantInSet(DBLib DBLib, string codeLanguage)
            : base(DBLib, codeLanguage)
        {
        }

        public CovenantInSet(DBLib DBLib, string codeLanguage, long id0)
            : base(DBLib, codeLanguage, id0)
        {
        }

        #region Members, set/get

        private string mName;
        [Column]
        public String Name
        {
            get { return mName; }
            // Once raised, mIsChanged stays true until Save clears it, and assigning an equal
            // value leaves it unchanged.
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

        private long mIdCovenantSet;
        [Column]
        public long IdCovenantSet
        {
            get { return mIdCovenantSet; }
            set { mIsChanged = (mIsChanged || (value != mIdCovenantSet)); mIdCovenantSet = value; }
        }

        private long mIdCovenant;
        [Column]
        public long IdCovenant
        {
            get { return mIdCovenant; }
            set { mIsChanged = (mIsChanged || (value != mIdCovenant)); mIdCovenant = value; }
        }

        private long? mIdOperator;
        [Column]
        public long? IdOperator
        {
            get { return mIdOperator; }
            set { mIsChanged = (mIsChanged || (value != mIdOperator)); mIdOperator = value; }
        }

        private decimal? mBoundaryValue;
        [Column]
        public decimal? BoundaryValue
        {
            get { return mBoundaryValue; }
            set { mIsChanged = (mIsChanged || (value != mBoundaryValue)); mBoundaryValue = value; }
        }
        private long? mIdCurrency;
        [Column]
        public long? IdCurrency
        {
            get { return mIdCurrency; }
            set { mIsChanged = (mIsChanged || (value != mIdCurrency)); mIdCurrency = value; }
        }

        private long? mIdUnit;
        [Column]
        public long? IdUnit
        {
            get { return mIdUnit; }
            set { mIsChanged = (mIsChanged || (value != mIdUnit)); mIdUnit = value; }
        }

        private long? mIdScale;
        [Column]
        public long? IdScale
        {
            get { return mIdScale; }
            set { mIsChanged = (mIsChanged || (value != mIdScale)); mIdScale = value; }
        }



        /// <summary>
        /// Id of a list item whose Code selects the schedule in IsInFrequency. While this is null,
        /// IsInFrequency returns false.
        /// </summary>
        private long? mIdCheckFrequency;
        [Column]
        public long? IdCheckFrequency
        {
            get { return mIdCheckFrequency; }
            set { mIsChanged = (mIsChanged || (value != mIdCheckFrequency)); mIdCheckFrequency = value; }
        }

        /// <summary>
        /// Read only for the CHECKFREQ_EXACT schedule, and only its month and day are compared.
        /// </summary>
        private DateTime? mCheckDate;
        [Column]
        public DateTime? CheckDate
        {
            get { return mCheckDate; }
            set { mIsChanged = (mIsChanged || (value != mCheckDate)); mCheckDate = value; }
        }

        private string mNote;
        [Column]
        public string Note
        {
            get { return mNote; }
            set { mIsChanged = (mIsChanged || (value != mNote)); mNote = value; }
        }

        private string mDescription;
        [Column]
        public string Description
        {
            get { return mDescription; }
            set { mIsChanged = (mIsChanged || (value != mDescription)); mDescription = value; }
        }

        private string mInclude;
        [Column]
        public string Include
        {
            get { return mInclude; }
            set { mIsChanged = (mIsChanged || (value != mInclude)); mInclude = value; }
        }

        /// <summary>
        /// Only "Y" reads as true. The setter routes through Include, so change tracking applies.
        /// </summary>
        public bool IncludeBool
        {
            get { return Include == "Y" ; }
            set { Include = value ? "Y" : "N" ; }
        }

        private string mIsInternal;
        [Column]
        public string IsInternal
        {
            get { return mIsInternal; }
            set { mIsChanged = (mIsChanged || (value != mIsInternal)); mIsInternal = value; }
        }

        /// <summary>
        /// Same "Y"/"N" mapping as IncludeBool, applied to IsInternal.
        /// </summary>
        public bool IsInternalBool
        {
            get { return IsInternal == "Y"; }
            set { IsInternal = value ? "Y" : "N"; }
        }

        #endregion

        /// <summary>
        /// Closes the row's validity one second before now and saves through the single-argument
        /// Save overload, returning its result.
        /// </summary>
        public long EndCovenantInSet(long idUser)
        {

            this.ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        protected override void setMyEntity()
        {
            mEntity = "COVENANTINSET";
        }

        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        /// <summary>
        /// Returns 0 when nothing changed and saveAlways is false, and ID on success. On failure it
        /// returns -1001 with the exception in mLastError. Commit and rollback happen only when
        /// BeginTransaction returned true.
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
                SetLog("Uložení CovenantInSet", iDUser, string.Empty, ID);
                return ID;
            }
            catch (Exception ex)
            {
                try { if (commit) DB.RollbackTransaction(); }
                catch { }
                mLastError = ex;
                return -1001;
            }


        }

        /// <summary>
        /// The internal flag is sent as "Y" or "N". Load runs only when exactly one row matches,
        /// and its result is returned. Zero or several matches return false without touching the
        /// object.
        /// </summary>
        public bool LoadByIds(long idCovenantSet, long idCovenant, bool isInternal)
        {

            string sql = (
                        @"SELECT t.IDCOVENANTINSET
							FROM COVENANTINSET t
							WHERE t.IDCOVENANT = @IDCOV AND t.IDCOVENANTSET = @IDSET AND ISINTERNAL = @ISINTERNAL"
                        );


            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("IDCOV", idCovenant);
            pars.AddLong("IDSET", idCovenantSet);
            pars.AddString("ISINTERNAL", isInternal ? "Y" : "N");

            DataTable data = DB.GetDataTable(sql, pars);

            if (data.Rows.Count == 1)
            {
                Int64 idCIS = Convert.ToInt64(data.Rows[0]["IDCOVENANTINSET"]);
                return Load(idCIS);
            }

            return false;
        }

        /// <summary>
        /// CheckFreqCode receives the frequency code before any decision is made, and stays empty
        /// when IdCheckFrequency is null. CHECKFREQ_EXACT compares against CheckDate and falls
        /// through to false when CheckDate is null. CHECKFREQ_SEASON always returns true, and
        /// unknown codes return false.
        /// </summary>
        public bool IsInFrequency(DateTime busYearStart, DateTime dataEndDate, out string CheckFreqCode)
        {
            CheckFreqCode = string.Empty;
            if (IdCheckFrequency != null)
            {
                baseList checkFreq = new baseList(this.DB, this.CodeLanguage, (long)IdCheckFrequency);
                CheckFreqCode = checkFreq.Code;


                if (checkFreq.Code == "CHECKFREQ_EXACT")
                {
                    if (CheckDate != null)
                    {
                        return EqualDates((DateTime)CheckDate,dataEndDate);
                    }
                }
                else
                {
                    // cycle is the period in months. Each check date is the day before
                    // busYearStart plus a multiple of cycle months, up to twelve months. For a
                    // year starting 1 January with a quarterly schedule, i runs from 1 to 4 and
                    // yields 31 March, 30 June, 30 September and 31 December. A monthly schedule
                    // yields twelve check dates and an annual schedule only the last one.
                    int cycle = 0;
                    switch (checkFreq.Code)
                    {
                        case "CHECKFREQ_MONTHLY": cycle = 1; break;
                        case "CHECKFREQ_QUARTERLY": cycle = 3; break;
                        case "CHECKFREQ_HALFYEARLY": cycle = 6; break;
                        case "CHECKFREQ_ANNUAL": cycle = 12; break;
                        case "CHECKFREQ_SEASON": return true;
                        default: return false;
                    }
                    for (int i = 1; i * cycle <= 12; i++)
                    {
                        DateTime checkDate = busYearStart.AddMonths(i * cycle).AddDays(-1);


                        // The day before each check date also matches, so a 30 March end date
                        // passes a 31 March check.
                        if ((EqualDates(checkDate, dataEndDate) || EqualDates(checkDate.AddDays(-1), dataEndDate)))  // při převodu NC, ten nese dat od prvního dne
                        {
                            return true;
                        }
                    }
                }
            }
                                    
            return false;
        }

        /// <summary>
        /// True when the next day falls in another month, as with 30 April or 28 February in a
        /// non-leap year.
        /// </summary>
        private bool IsLastDayInMonth(DateTime d)
        {
            return (d.AddDays(1).Month == d.Month) ? false : true;
        }

        /// <summary>
        /// The year is ignored. In February any two last days match, so 28 February of a non-leap
        /// year equals 29 February of a leap year, while 28 and 29 February of a leap year differ.
        /// </summary>
        private bool EqualDates(DateTime d1, DateTime d2)
        {
            return (d1.Month == d2.Month && (d1.Day == d2.Day || (d1.Month == 2 && IsLastDayInMonth(d1) && IsLastDayInMonth(d2))));
        }
    }
}
