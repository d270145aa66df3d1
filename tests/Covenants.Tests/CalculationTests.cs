/*
 * Runs covenant checks end to end against the database from TestDb. The constructor creates a
 * finished covenant set and one set check on it. Check adds a covenant to that set with its in-set
 * settings and saves a check with a boundary value and operator. Calculate passes data items to
 * CalculateCovenantSetCheck, and Result reads one check back. The tests then compare evaluated
 * values and fulfilment codes on single checks and on the set check.
 */
using System;
using System.Linq;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using cz.belletix.isor.Covenants;
using Xunit;
using static Covenants.Tests.TestDb;

namespace Covenants.Tests
{
    public class CalculationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own connection and a
        /// fresh set and set check from the constructor.
        /// </summary>
        private readonly DBLib DB = Open();
        private readonly long mIdSet;
        private readonly long mIdSetCheck;

        public CalculationTests()
        {
            mIdSet = NewSet(DB, Unique(), "FINISHED", null, null);
            CovenantSetCheckInfo info = new CovenantSetCheckInfo();
            info.IdCovenantSet = mIdSet;
            info.IdData = 77;
            // Every check that Check saves belongs to this set check, so the set-level results
            // asserted later sum up all checks a test has added.
            mIdSetCheck = Ok(CovenantServices.SaveCovenantSetCheck(DB, "CZ", info, 1, 2));
        }

        /// <summary>
        /// Adds a new covenant with the given expression to the shared set and sets scale,
        /// currency, quarterly frequency and the include flag on its in-set row. It then saves a
        /// check for it; a null scale or op stores none. Returns the new check id.
        /// </summary>
        private long Check(string expression, string op, decimal? limit, string scale = null, long? idCurrency = null, bool include = true)
        {
            long inSet = Ok(CovenantServices.AddCovenantToSet(DB, mIdSet, NewCovenant(DB, Code("K"), expression), false, 1, 2));
            CovenantInSetInfo info = CovenantServices.GetCovenantInSet(DB, "CZ", inSet).CovenantInSet;
            info.IdScale = scale == null ? null : CovenantServices.GetIdScaleByCode(DB, scale);
            info.IdCurrency = idCurrency;
            info.IdCheckFrequency = ListId(DB, "CHECKFREQ_QUARTERLY", "CHECKFREQUENCY");
            info.IncludeBool = include;
            Ok(CovenantServices.SaveCovenantInSet(DB, info, 1, 2));

            CovenantCheckInfo check = new CovenantCheckInfo();
            check.IdCovenantSetCheck = mIdSetCheck;
            check.IdCovenantInSet = inSet;
            check.BoundaryValue = limit;
            check.IdOperator = op == null ? null : ListId(DB, op, "OPERATOR");
            check.IncludeInCalculation = "Y";
            return Ok(CovenantServices.SaveCovenantCheck(DB, "CZ", check, 1, 2));
        }

        /// <summary>
        /// Without optional arguments a value is in units with currency 978, which the currency
        /// test sets against 840 on the covenant.
        /// </summary>
        private static DataItemValueInfo Item(string code, decimal value, DataItemScale scale = DataItemScale.SCALE_UNIT, long idCurrency = 978)
        {
            DataItemValueInfo item = new DataItemValueInfo();
            item.Code = code;
            item.ItemValue = value;
            item.Scale = scale;
            item.IdCurrency = idCurrency;
            return item;
        }

        private void Calculate(DateTime dataEndDate, params DataItemValueInfo[] items)
        {
            // Every calculation gets the fixed start date 1 April 2025; only the data end date
            // varies between calls.
            Ok(CovenantServices.CalculateCovenantSetCheck(DB, mIdSetCheck, items, new DateTime(2025, 4, 1), dataEndDate, 1, 2));
        }

        private CovenantCheckInfo Result(long idCheck)
        {
            GetCovenantCheckResult res = CovenantServices.GetCovenantCheck(DB, "CZ", idCheck);
            Assert.False(res.Failed, res.ErrorText);
            return res.CovenantCheck;
        }

        [Fact]
        public void SetCheckAndCovenantChecks_SaveGetAndList()
        {
            CovenantSetCheckInfo info = CovenantServices.GetCovenantSetCheck(DB, "CZ", mIdSetCheck).CovenantSetCheck;
            info.Fulfils = "Y";
            info.FulfilsInFrequency = "F";
            info.IdApprover = 9;
            info.ApproveDate = new DateTime(2025, 10, 2);
            info.StateCode = "FINISHED";
            Ok(CovenantServices.SaveCovenantSetCheck(DB, "CZ", info, 1, 2));
            GetCovenantSetCheckResult got = CovenantServices.GetCovenantSetCheck(DB, "CZ", mIdSetCheck);
            Assert.False(got.Failed, got.ErrorText);
            Assert.Equal((mIdSet, 77L, "Y", "F", (long?)9, (DateTime?)new DateTime(2025, 10, 2), "FINISHED", "Dokončeno"),
                (got.CovenantSetCheck.IdCovenantSet, got.CovenantSetCheck.IdData, got.CovenantSetCheck.Fulfils, got.CovenantSetCheck.FulfilsInFrequency,
                 got.CovenantSetCheck.IdApprover, got.CovenantSetCheck.ApproveDate, got.CovenantSetCheck.StateCode, got.CovenantSetCheck.StateName));
            Assert.Equal(new[] { mIdSetCheck }, Ids(CovenantServices.GetCovenantSetChecks(DB, "CZ", mIdSet), "IDCOVENANTSETCHECK"));

            // The check starts with no evaluated values. The test fills them by hand and saves the
            // same info again to prove an update keeps the ids, operator and boundary.
            long idCheck = Check("#A#", "GREATER", 1.5m, "THOUSAND");
            CovenantCheckInfo check = Result(idCheck);
            check.EvaluatedValue = 2;
            check.EvaluatedValueDiff = 0.5m;
            check.Fulfils = "N";
            check.FulfilsInFrequency = "F";
            Ok(CovenantServices.SaveCovenantCheck(DB, "CZ", check, 1, 2));
            CovenantCheckInfo saved = Result(idCheck);
            Assert.Equal((idCheck, (long?)mIdSetCheck, check.IdCovenantInSet, (decimal?)2, (decimal?)0.5m, check.IdOperator, (decimal?)1.5m, "N", "F", "Y"),
                (saved.IdCovenantCheck, saved.IdCovenantSetCheck, saved.IdCovenantInSet, saved.EvaluatedValue, saved.EvaluatedValueDiff, saved.IdOperator, saved.BoundaryValue, saved.Fulfils, saved.FulfilsInFrequency, saved.IncludeInCalculation));

            // Filters 1 and 0 both return the single check and filter 2 returns none; its covenant
            // was added with false as the fourth AddCovenantToSet argument.
            var row = Rows(CovenantServices.GetCovenantChecks(DB, "CZ", mIdSetCheck, 1)).Single();
            Assert.Equal(("Y", "Y", "CHECKFREQ_QUARTERLY", "Větší než", "THOUSAND"), (row["ISSTANDARD"], row["IncludeInSet"], row["CheckFrequencyCode"], row["Operator"], row["ScaleCode"]));
            Assert.StartsWith("Ukazatel K", row["NAME"].ToString());
            Assert.Single(Rows(CovenantServices.GetCovenantChecks(DB, "CZ", mIdSetCheck, 0)));
            Assert.Empty(Rows(CovenantServices.GetCovenantChecks(DB, "CZ", mIdSetCheck, 2)));
        }

        [Fact]
        public void Calculate_ComparesScaledLimits_InAndOutOfFrequency_WithoutExcludedChecks()
        {
            // Worked values: DEBT is 5 in thousands, so 5000, and EBITDA is 2000, giving 3000. The
            // limit 3.5 at THOUSAND scale is 3500, so LESS holds with a difference of 500.
            long fulfilled = Check("#DEBT# - #EBITDA#", "LESS", 3.5m, "THOUSAND");
            // With no scale, 5000 / 2000 = 2.5, which is not GREATER than 3, so the result is N
            // with a difference of 0.5.
            long failed = Check("(#DEBT# / #EBITDA#)", "GREATER", 3m);
            long excluded = Check("#MISSING#", "GREATER", 3m, include: false);
            DataItemValueInfo[] items = { Item("DEBT", 5, DataItemScale.SCALE_THOUSAND), Item("EBITDA", 2000) };

            Calculate(new DateTime(2025, 9, 30), items);
            CovenantCheckInfo yes = Result(fulfilled), no = Result(failed);
            Assert.Equal(((decimal?)3000, (decimal?)500, "Y", "Y"), (yes.EvaluatedValue, yes.EvaluatedValueDiff, yes.Fulfils, yes.FulfilsInFrequency));
            Assert.Equal(((decimal?)2.5m, (decimal?)0.5m, "N", "N"), (no.EvaluatedValue, no.EvaluatedValueDiff, no.Fulfils, no.FulfilsInFrequency));
            Assert.Equal("M", Result(excluded).Fulfils);
            Assert.Contains("Fulfils=Y", new CovenantCheck(DB, "CZ", fulfilled).CheckLog);
            CovenantSetCheckInfo set = CovenantServices.GetCovenantSetCheck(DB, "CZ", mIdSetCheck).CovenantSetCheck;
            // One failing check makes the whole set N, and calculating moves the set check from
            // FINISHED to INPROCESS.
            Assert.Equal(("N", "N", "INPROCESS"), (set.Fulfils, set.FulfilsInFrequency, set.StateCode));

            // The checks are quarterly from the 1 April start. The expected in-frequency codes are
            // Y and N for a 30 September end, and F for the check and the set for a 31 October
            // end.
            Calculate(new DateTime(2025, 10, 31), items);
            Assert.Equal(("Y", "F"), (Result(fulfilled).Fulfils, Result(fulfilled).FulfilsInFrequency));
            set = CovenantServices.GetCovenantSetCheck(DB, "CZ", mIdSetCheck).CovenantSetCheck;
            Assert.Equal(("N", "F"), (set.Fulfils, set.FulfilsInFrequency));
        }

        [Fact]
        public void Calculate_ReportsMissingItemsCurrencyAndMissingLimit()
        {
            // Expected codes in order: an unsupplied item gives M and a VALUE_ symbol gives I. A
            // broken expression and a division by zero (B - B = 0) give M. Currency 840 against
            // items in 978 gives C, and a missing boundary gives A with no difference.
            long missing = Check("#A# / #NONE#", "LESS", 1);
            long valueSymbol = Check("#A# + #VALUE_X#", "LESS", 1);
            long syntax = Check("#A# +", "LESS", 1);
            long divideByZero = Check("#A# / (#B# - #B#)", "LESS", 1);
            long currency = Check("#A#", "LESS", 1, idCurrency: 840);
            long noLimit = Check("#A#", "LESS", null);

            Calculate(new DateTime(2025, 6, 30), Item("A", 1), Item("B", 2));
            Assert.Equal(new[] { "M", "I", "M", "M", "C", "A" }, new[] { missing, valueSymbol, syntax, divideByZero, currency, noLimit }.Select(id => Result(id).Fulfils));
            Assert.Null(Result(noLimit).EvaluatedValueDiff);
            // With these results the set check itself is expected to report I.
            Assert.Equal("I", CovenantServices.GetCovenantSetCheck(DB, "CZ", mIdSetCheck).CovenantSetCheck.Fulfils);

            // A failed calculation for a set check that does not exist, inside the caller's
            // transaction, must not undo the set created earlier in that transaction.
            DB.BeginTransaction();
            long kept = NewSet(DB, Unique(), "INPROCESS", null, null);
            Assert.True(CovenantServices.CalculateCovenantSetCheck(DB, -5, new DataItemValueInfo[0], new DateTime(2025, 4, 1), new DateTime(2025, 6, 30), 1, 2).Failed);
            DB.CommitTransaction();
            Assert.False(CovenantServices.GetCovenantSet(DB, "CZ", kept).Failed);
        }
    }
}
