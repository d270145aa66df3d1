/*
 * Holds one covenant check row and works out its result. Each mapped property setter raises the
 * inherited change flag. Save reads that flag to skip unchanged rows, and it commits only a
 * transaction it opened itself. CalculateCheck loads the covenant-in-set and its covenant,
 * evaluates a standard covenant's expression over the supplied data item values, and compares the
 * result with the scaled boundary using the stored operator. It then writes one-letter result
 * codes to Fulfils and FulfilsInFrequency and appends a trace to CheckLog. CalculateCheck only
 * sets fields, so a later Save is needed to store them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cz.belletix.isor.BaseObjects;
using cz.belletix.db;
using cz.belletix.db.Mapping;
using log4net;
using OracleEvaluator;

namespace cz.belletix.isor.Covenants
{
    [TableAttribute("COVENANTCHECK", "IDCOVENANTCHECK")]
    public class CovenantCheck : baseObject
    {
        #region Variables

        /// <summary>
        /// One-letter result codes written to Fulfils and FulfilsInFrequency by CalculateCheck. The
        /// not-in-frequency code is written only to FulfilsInFrequency.
        /// </summary>
        public static string FULFILS_NOT_IN_FREQUENCY = "F";
        public static string FULFILS_NOT_AVAILABLE = "A";
        public static string FULFILS_YES = "Y";
        public static string FULFILS_NO = "N";
        public static string FULFILS_TEMPL_ERROR = "T";
        public static string FULFILS_MATH_ERROR = "M";
        public static string FULFILS_CURRENCIES = "C";
        public static string FULFILS_UNITS = "U";
        public static string FULFILS_ITEMVALUE = "I";

        private long? mIdCovenantSetCheck = null;
        private long mIdCovenantInSet = 0;
        private decimal? mEvaluatedValue = null;
        private decimal? mEvaluatedValueDiff = null;
        private long? mIdOperator = null;
        private decimal? mBoundaryValue = null;
        private string mIncludeInCalculation = null;
        private string mFulfils = null;
        private string mFulfilsInFrequency = null;

        /// <summary>
        /// Pipe-separated trace of each calculation. CalculateCheck appends to it and never clears
        /// it, so repeated runs on one instance keep adding to the same text.
        /// </summary>
        private string mCheckLog = null;
        #endregion

        #region ConstructorsDestructors

        public CovenantCheck(DBLib DBLib, string codeLanguage): base(DBLib, codeLanguage)
        {
        }

        public CovenantCheck(DBLib DBLib, string codeLanguage, long id): base(DBLib, codeLanguage, id)
        {
        }

        #endregion

        #region Properties

        [Column]
        public Nullable<long> IdCovenantSetCheck
        {
            get { return mIdCovenantSetCheck; }
            set
            {
                // The OR keeps the flag raised once any property has changed, so setting a value
                // back to its old value does not clear it; only a successful Save resets it. For
                // the nullable comparison, null against null counts as equal and null against a
                // value as changed.
                mIsChanged = mIsChanged || value != mIdCovenantSetCheck;
                mIdCovenantSetCheck = value;
            }
        }

        [Column]
        public long IdCovenantInSet
        {
            get { return mIdCovenantInSet; }
            set
            {
                mIsChanged = mIsChanged || value != mIdCovenantInSet;
                mIdCovenantInSet = value;
            }
        }

        [Column]
        public Nullable<decimal> EvaluatedValue
        {
            get { return mEvaluatedValue; }
            set
            {
                mIsChanged = mIsChanged || value != mEvaluatedValue;
                mEvaluatedValue = value;
            }
        }

        [Column]
        public Nullable<decimal> EvaluatedValueDiff
        {
            get { return mEvaluatedValueDiff; }
            set
            {
                mIsChanged = mIsChanged || value != mEvaluatedValueDiff;
                mEvaluatedValueDiff = value;
            }
        }

        [Column]
        public Nullable<long> IdOperator
        {
            get { return mIdOperator; }
            set
            {
                mIsChanged = mIsChanged || value != mIdOperator;
                mIdOperator = value;
            }
        }

        [Column]
        public Nullable<decimal> BoundaryValue
        {
            get { return mBoundaryValue; }
            set
            {
                mIsChanged = mIsChanged || value != mBoundaryValue;
                mBoundaryValue = value;
            }
        }

        [Column]
        public string IncludeInCalculation
        {
            get { return mIncludeInCalculation; }
            set
            {
                mIsChanged = mIsChanged || value != mIncludeInCalculation;
                mIncludeInCalculation = value;
            }
        }

        [Column]
        public string Fulfils
        {
            get { return mFulfils; }
            set
            {
                mIsChanged = mIsChanged || value != mFulfils;
                mFulfils = value;
            }
        }

        [Column]
        public string FulfilsInFrequency
        {
            get { return mFulfilsInFrequency; }
            set
            {
                mIsChanged = mIsChanged || value != mFulfilsInFrequency;
                mFulfilsInFrequency = value;
            }
        }

        [Column]
        public string CheckLog
        {
            get { return mCheckLog; }
            set
            {
                mIsChanged = mIsChanged || value != mCheckLog;
                mCheckLog = value;
            }
        }
        #endregion

        #region Methods

        protected override void setMyEntity()
        {
            mEntity = "COVENANTCHECK";
        }

        /// <summary>
        /// Load requested object into current instance
        /// </summary>
        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        /// <summary>
        /// Save current state of this object into the DB
        /// </summary>
        public override long Save(bool saveAlways, long iDUser)
        {
            // Returns 0 when nothing changed and saving is not forced, which callers can tell
            // apart from a saved ID and from the -1001 failure code.
            if (!mIsChanged && !saveAlways)
                return 0;

            // Commits or rolls back only when this call opened the transaction, so an enclosing
            // caller's transaction is left for that caller to finish.
            bool saveLocalTransaction = DB.BeginTransaction();

            try
            {
                mID = base.Save(saveAlways, iDUser);

                if (saveLocalTransaction)
                    DB.CommitTransaction();

                // The flag is cleared only after the save and any local commit succeed, so a
                // failed save leaves the object marked as changed and a retry will still write it.
                mIsChanged = false;

                this.SetLog("Uložení CovenantCheck", iDUser, "", this.ID);

                return ID;
            }
            catch (Exception ex)
            {
                // Rollback errors are swallowed so that mLastError records the exception that
                // caused the failure, not one from the rollback.
                try
                {
                    if (saveLocalTransaction) DB.RollbackTransaction();
                }
                catch
                {
                }

                mLastError = ex;
                // A negative return marks failure; the cause is kept in mLastError.
                return -1001;
            }
        }



        /// <summary>
        /// Expects dataItemValues keyed by item code without the '#' character, each value being a
        /// DataItemValueInfo; busYearStart and dataEndDate serve only the frequency test at the
        /// end. IdCovenantInSet must be set before calling, because it selects the records loaded
        /// below.
        /// </summary>
        public void CalculateCheck(Hashtable dataItemValues, DateTime busYearStart, DateTime dataEndDate)
        {

            this.mCheckLog += "|| CalculateCheck " + DateTime.Now.ToString();
            // The covenant-in-set and its covenant are read from the database on every call.
            CovenantInSet covInSet = new CovenantInSet(DB, CodeLanguage, this.IdCovenantInSet);
            Covenant covenant = new Covenant(DB, CodeLanguage, covInSet.IdCovenant);

            // Each flag blocks the boundary comparison and selects its own result code in the
            // priority chain further down.
            Boolean mathError = false, itemValueError = false;
            Boolean unitsUnequal = false;
            Boolean currenciesInBadFormat = false;

            // A value of -1 means the covenant-in-set has no currency, and the per-item currency
            // test runs only when covCurrency is above zero.
            long covCurrency = -1;
            if (covInSet.IdCurrency != null)
            {
                covCurrency = (long)covInSet.IdCurrency;
                this.mCheckLog += " | covCurrency=" + covCurrency;
            }

            string covUnit = string.Empty;
            if (covInSet.IdUnit != null)
            {
                Unit u = new Unit(DB, CodeLanguage, (long)covInSet.IdUnit);
                covUnit = u.Code;
                this.mCheckLog += " | covUnit=" + covUnit;
            }

            // The scale code is used later: THOUSAND or MILLION multiplies the boundary before
            // comparison.
            string covScale = string.Empty;
            if (covInSet.IdScale != null)
            {
                Scale s = new Scale(DB, CodeLanguage, (long)covInSet.IdScale);
                covScale = s.Code;
                this.mCheckLog += " | covScale=" + covScale;
            }


            this.mCheckLog += " | cov.IsStandard=" + covenant.IsStandard;
            // Only standard covenants compute EvaluatedValue from their expression. For any other
            // covenant, the value already held by this object is compared unchanged.
            if (covenant.IsStandard == "Y")
            {
                // Records how far evaluation got, so a caught exception is logged with its step;
                // for example, "mathError! 7 ..." means the failure happened while reading an
                // item's value and scale.
                string currentLevel = "1";
                try
                {
                    this.mCheckLog += " | cov.Expression=" + covenant.Expression;

                    Evaluator evaluator = new Evaluator(covenant.Expression);
                    ExpressionInfo info = evaluator.Analyze();
                    currentLevel = "2";
                    Hashtable eTable = new Hashtable();
                    IEnumerator i = info.SymbolTable.Keys.GetEnumerator();
                    i.Reset();
                    currentLevel = "3";
                    while (i.MoveNext())
                    {
                        // The evaluator's symbols carry a '#' that the value table lacks; for
                        // example, symbol "#VALUE_X" is looked up as "VALUE_X".
                        string itemCode = i.Current.ToString().Replace("#", string.Empty);
                        this.mCheckLog += " | itemCode=" + itemCode;
                        currentLevel = "4";
                        // A missing item whose code starts with VALUE, in any case, also falls
                        // into the else branch below and sets mathError. The result chain checks
                        // itemValueError first, so such a run ends with the item-value code.
                        if (itemCode.ToUpper().StartsWith("VALUE") && !dataItemValues.Contains(itemCode))
                        {
                            itemValueError = true;
                            this.mCheckLog += " | itemValueError!";
                        }
                        currentLevel = "5";
                        if (dataItemValues.ContainsKey(itemCode))
                        {
                            currentLevel = "6";
                            DataItemValueInfo divi = (DataItemValueInfo)dataItemValues[itemCode];

                            currentLevel = "7";
                            // The value is stored under the original symbol key, '#' included,
                            // because that is the key the evaluator resolves. It is multiplied by
                            // the integer value of the item's Scale before evaluation.
                            eTable[i.Current] = divi.ItemValue * (int)divi.Scale;
                            this.mCheckLog += " | " + divi.ItemValue + "*" + divi.Scale;

                            currentLevel = "8";
                            // When the covenant-in-set names a currency, every item used must
                            // carry that same currency.
                            if (covCurrency > 0 && divi.IdCurrency != covCurrency)
                            {
                                currenciesInBadFormat = true;
                                this.mCheckLog += " | badCurrencies!" + divi.IdCurrency;
                            }
                            currentLevel = "9";

                        }
                        else
                        {
                            mathError = true;
                            this.mCheckLog += " | mathError! item not found";
                        }
                    }
                    currentLevel = "10";
                    // The expression is evaluated only when every symbol was resolved without
                    // error; otherwise EvaluatedValue keeps its previous value.
                    if (!currenciesInBadFormat && !unitsUnequal &&
                        !mathError && !itemValueError)
                    {
                        object oValue = Evaluator.EvaluateExpression(info.Root, eTable);
                        this.mCheckLog += " | EvaluatedValue=" + oValue;
                        EvaluatedValue = Convert.ToDecimal(oValue);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in analysis, evaluation or the decimal conversion is reported
                    // as a math error, together with the step reached.
                    mathError = true;
                    this.mCheckLog += " | mathError! " + currentLevel + " " + ex.Message;
                }
            }
            Boolean fulfilsCheck = false;
            Boolean diffNotAvail = false;

            if (!mathError && !itemValueError &&
                !unitsUnequal && !currenciesInBadFormat)
            {
                // All three values are needed to compare. If any is missing, the result becomes
                // "not available" and the difference is cleared.
                if (EvaluatedValue != null && BoundaryValue != null && IdOperator != null)
                {

                    baseList oOperator = new baseList(DB, CodeLanguage, (long)IdOperator);
                    int scaleup = 1;
                    // Any other scale code, including an empty one, leaves the factor at 1. For
                    // example, a boundary of 5 with THOUSAND is compared as 5 times the integer
                    // value of SCALE_THOUSAND.
                    if (covScale == "THOUSAND")
                        scaleup = (int)DataItemScale.SCALE_THOUSAND;
                    else if (covScale == "MILLION")
                        scaleup = (int)DataItemScale.SCALE_MILLION;

                    decimal scaledBoundaryValue = (decimal)BoundaryValue * scaleup;

                    this.mCheckLog += " | EvaluatedValue=" + EvaluatedValue;
                    this.mCheckLog += " | BoundaryValue=" + scaledBoundaryValue;
                    this.mCheckLog += " | Operator=" + oOperator.Code;
                    // An operator code not listed here yields false, and so the "no" result,
                    // although the difference below is still stored.
                    switch (oOperator.Code)
                    {
                        case "LESS":
                            fulfilsCheck = EvaluatedValue < scaledBoundaryValue; break;
                        case "LESS_EQUAL":
                            fulfilsCheck = EvaluatedValue <= scaledBoundaryValue; break;
                        case "EQUAL":
                            fulfilsCheck = EvaluatedValue == scaledBoundaryValue; break;
                        case "NOT_EQUAL":
                            fulfilsCheck = EvaluatedValue != scaledBoundaryValue; break;
                        case "GREATER_EQUAL":
                            fulfilsCheck = EvaluatedValue >= scaledBoundaryValue; break;
                        case "GREATER":
                            fulfilsCheck = EvaluatedValue > scaledBoundaryValue; break;
                        default:
                            fulfilsCheck = false; break;
                    }
                    // The difference is absolute, so it ignores direction: an evaluated 3 or 7
                    // against a scaled boundary of 5 both give 2.
                    this.EvaluatedValueDiff = Math.Abs((decimal)EvaluatedValue - scaledBoundaryValue);

                }
                else
                {

                    this.mCheckLog += string.Format(" | unavail!EvaluatedValue:{0},BoundaryValue:{1},IdOperator:{2}",
                        EvaluatedValue != null, BoundaryValue != null, IdOperator != null);

                    diffNotAvail = true;
                    // Cleared so that a difference left from an earlier run is not kept alongside
                    // an unavailable result.
                    this.EvaluatedValueDiff = null;
                }
            }

            // The first true condition wins. The not-available case can arise only when no error
            // flag is set, and the error flags outrank each other in the order written.
            if (diffNotAvail)
                Fulfils = FULFILS_NOT_AVAILABLE;
            else if (itemValueError)
                Fulfils = FULFILS_ITEMVALUE;
            else if (mathError)
                Fulfils = FULFILS_MATH_ERROR;
            else if (unitsUnequal)
                Fulfils = FULFILS_UNITS;
            else if (currenciesInBadFormat)
                Fulfils = FULFILS_CURRENCIES;
            else if (fulfilsCheck)
                Fulfils = FULFILS_YES;
            else
                Fulfils = FULFILS_NO;

            this.mCheckLog += " | Fulfils=" + Fulfils;



            string frequencyInfo = string.Empty;
            // FulfilsInFrequency copies Fulfils only when the period falls in the covenant's
            // frequency and IncludeInCalculation is "Y"; otherwise it gets the not-in-frequency
            // code whatever the outcome.
            Boolean isInFreq = covInSet.IsInFrequency(busYearStart, dataEndDate, out frequencyInfo);
            if (isInFreq && IncludeInCalculation == "Y")
                FulfilsInFrequency = Fulfils;
            else
                FulfilsInFrequency = FULFILS_NOT_IN_FREQUENCY;

            this.mCheckLog += " | FulfilsInFrequency=" + FulfilsInFrequency;

        }

        #endregion
    }
}
