/*
 * Tests covenant definitions, their links to segments, covenants placed in a set, and scales and
 * units, through CovenantServices and the Covenant, Scale and Unit classes. InSegment prepares
 * segment fixtures by writing template and accounting columns with SQL and adding a
 * COVENANT_SEGMENT relationship. The tests check lookups by code, validity filters, ordering,
 * updates, ending and removal.
 */
using System;
using System.Linq;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using cz.belletix.isor.Covenants;
using cz.belletix.isor.Utils;
using Xunit;
using static Covenants.Tests.TestDb;

namespace Covenants.Tests
{
    public class CovenantInSetTests
    {
        private readonly DBLib DB = Open();

        /// <summary>
        /// Sets IDTEMPLATE and DOUBLEENTRYACC in two separate updates and links the covenant to the
        /// segment. It returns the same id, so calls can be nested to put one covenant into several
        /// segments.
        /// </summary>
        private long InSegment(long idCovenant, long idSegment, long idTemplate, string doubleEntryAcc)
        {
            Sql(DB, "UPDATE COVENANT SET IDTEMPLATE = @TEMPLATE WHERE IDCOVENANT = @ID", "TEMPLATE", idTemplate, idCovenant);
            Sql(DB, "UPDATE COVENANT SET DOUBLEENTRYACC = @ACC WHERE IDCOVENANT = @ID", "ACC", doubleEntryAcc, idCovenant);
            Ok(CovenantServices.AddRelationShipRole(DB, idCovenant, idSegment, "COVENANT_SEGMENT", "COVENANT", false, 1));
            return idCovenant;
        }

        [Fact]
        public void Covenant_SavesLoadsFindsAndEnds()
        {
            string code = Code("COV");
            long id = NewCovenant(DB, code, "#DEBT# / #EBITDA#");
            Covenant loaded = new Covenant(DB, "CZ", id);
            Assert.Equal((code, "Ukazatel " + code, "#DEBT# / #EBITDA#", "Y", Util.MaxDate), (loaded.Code, loaded.Name, loaded.Expression, loaded.IsStandard, loaded.ValidTo));
            Assert.Equal(id, Covenant.GetIdCovenantByCode(DB, code));
            // An unknown code gives -1 instead of an error.
            Assert.Equal(-1, Covenant.GetIdCovenantByCode(DB, "NO_SUCH_CODE"));

            Covenant future = new Covenant(DB, "CZ");
            future.Code = Code("FUT");
            // This covenant is valid from tomorrow, so the current list leaves it out and only the
            // list called with true includes it.
            future.ValidFrom = DateTime.Now.AddDays(1);
            future.ValidTo = Util.MaxDate;
            long idFuture = future.MinusCheck(future.Save(1));
            Assert.Contains(id, Ids(Covenant.GetCovenants(DB, "CZ", false), "IDCOVENANT"));
            Assert.DoesNotContain(idFuture, Ids(Covenant.GetCovenants(DB, "CZ", false), "IDCOVENANT"));
            Assert.Contains(idFuture, Ids(Covenant.GetCovenants(DB, "CZ", true), "IDCOVENANT"));

            // Ending returns a positive number and takes the covenant out of the current list.
            Assert.True(loaded.EndCovenant(1) > 0);
            Assert.DoesNotContain(id, Ids(Covenant.GetCovenants(DB, "CZ", false), "IDCOVENANT"));
        }

        [Fact]
        public void CovenantsForSegment_OtherLast_NarrowedByTemplateAndAccounting()
        {
            long segment = Unique(), otherSegment = Unique();
            // The covenant coded OTHER is expected last in every list. a is renamed AAA before the
            // lists are read and is expected first.
            long other = InSegment(NewCovenant(DB, "OTHER", "#A#"), segment, 1, "Y");
            long b = InSegment(NewCovenant(DB, Code("B"), "#B#"), segment, 1, "N");
            long a = InSegment(NewCovenant(DB, Code("A"), "#A#"), segment, 2, "Y");
            // This covenant is linked only to another segment, so it appears in none of the lists.
            InSegment(NewCovenant(DB, Code("C"), "#C#"), otherSegment, 1, "Y");
            // A second link of the same covenant to the same segment is refused when the boolean
            // argument is false.
            Assert.True(CovenantServices.AddRelationShipRole(DB, a, segment, "COVENANT_SEGMENT", "COVENANT", false, 1).Failed);

            Covenant named = new Covenant(DB, "CZ", a);
            named.Name = "AAA";
            named.Save(1);
            Assert.Equal(new[] { a, b, other }, Ids(CovenantServices.GetCovenantsForSegment(DB, segment), "IDCOVENANT"));
            // Template 1 keeps b and other, because a has template 2.
            Assert.Equal(new[] { b, other }, Ids(CovenantServices.GetCovenantsForSegmentAndTemplate(DB, segment, 1), "IDCOVENANT"));
            // true keeps the covenants with DOUBLEENTRYACC Y, and false keeps those with N.
            Assert.Equal(new[] { a, other }, Ids(Covenant.GetCovenantsForSegmentAndAcc(DB, segment, true), "IDCOVENANT"));
            Assert.Equal(new[] { b }, Ids(Covenant.GetCovenantsForSegmentAndAcc(DB, segment, false), "IDCOVENANT"));
        }

        [Fact]
        public void CovenantsInSet_AddListSaveEndAndRemove()
        {
            long idSet = NewSet(DB, Unique(), "INPROCESS", null, null);
            long cov1 = NewCovenant(DB, Code("X"), "#DEBT# / #EBITDA#"), cov2 = NewCovenant(DB, Code("Y"), "#A# - #B#");
            long in1 = Ok(CovenantServices.AddCovenantToSet(DB, idSet, cov1, false, 1, 2));
            long in2 = Ok(CovenantServices.AddCovenantToSet(DB, idSet, cov2, true, 1, 2));

            // Filter 0 lists both rows. Filter 1 lists the row added with false, and filter 2 the
            // row added with true, as the fourth AddCovenantToSet argument. The mask EBITDA
            // matches only cov1, whose expression contains it.
            Assert.Equal(new[] { in1, in2 }, Ids(CovenantServices.GetCovenantInSets(DB, "CZ", idSet, 0), "IDCOVENANTINSET"));
            Assert.Equal(new[] { in1 }, Ids(CovenantServices.GetCovenantInSets(DB, "CZ", idSet, 1), "IDCOVENANTINSET"));
            Assert.Equal(new[] { in2 }, Ids(CovenantServices.GetCovenantInSets(DB, "CZ", idSet, 2), "IDCOVENANTINSET"));
            Assert.Equal(new[] { in1 }, Ids(CovenantServices.GetCovenantInSetsWithMask(DB, "CZ", idSet, 0, "EBITDA"), "IDCOVENANTINSET"));

            GetCovenantInSetResult got = CovenantServices.GetCovenantInSet(DB, "CZ", in1);
            Assert.False(got.Failed, got.ErrorText);
            // The in-set row copies name and description from its covenant. It starts included,
            // not internal, and valid until Util.MaxDate.
            Assert.Equal((idSet, cov1, got.Covenant.Name, got.Covenant.Description, true, false), (got.CovenantInSet.IdConvenantSet, got.CovenantInSet.IdConvenant, got.CovenantInSet.Name, got.CovenantInSet.Description, got.CovenantInSet.IncludeBool, got.CovenantInSet.IsInternalBool));
            Assert.Equal(("#DEBT# / #EBITDA#", Util.MaxDate), (got.Covenant.Expression, got.CovenantInSet.ValidTo));

            CovenantInSetInfo info = got.CovenantInSet;
            info.BoundaryValue = 2.5m;
            info.IdOperator = ListId(DB, "LESS", "OPERATOR");
            info.IdCurrency = 978;
            info.IdUnit = 5;
            info.IdScale = CovenantServices.GetIdScaleByCode(DB, "THOUSAND");
            info.IdCheckFrequency = ListId(DB, "CHECKFREQ_EXACT", "CHECKFREQUENCY");
            info.CheckDate = new DateTime(2025, 6, 30);
            // All other fields round-trip, but IsInternalBool is expected to read back false after
            // being set to true, so this save does not change it.
            info.IsInternalBool = true;
            Ok(CovenantServices.SaveCovenantInSet(DB, info, 1, 2));
            CovenantInSetInfo saved = CovenantServices.GetCovenantInSet(DB, "CZ", in1).CovenantInSet;
            Assert.Equal((info.BoundaryValue, info.IdOperator, info.IdCurrency, info.IdUnit, info.IdScale, info.IdCheckFrequency, info.CheckDate, false),
                (saved.BoundaryValue, saved.IdOperator, saved.IdCurrency, saved.IdUnit, saved.IdScale, saved.IdCheckFrequency, saved.CheckDate, saved.IsInternalBool));
            var row = Rows(CovenantServices.GetCovenantInSets(DB, "CZ", idSet, 1)).Single();
            // The row gives the operator and frequency names in the CZ language, next to the
            // frequency code.
            Assert.Equal(("Menší než", "CHECKFREQ_EXACT", "K datu"), (row["OPERATOR"], row["CHECKFREQUENCYCODE"], row["CHECKFREQUENCYNAME"]));

            Ok(CovenantServices.EndCovenantInSet(DB, in1, 1, 2));
            // cov2 was added with true, so removing it with false fails and removing it with true
            // succeeds. With in1 ended as well, the set then lists nothing.
            Assert.True(CovenantServices.RemoveCovenantFromSet(DB, idSet, cov2, false, 1, 2).Failed);
            Ok(CovenantServices.RemoveCovenantFromSet(DB, idSet, cov2, true, 1, 2));
            Assert.Empty(Rows(CovenantServices.GetCovenantInSets(DB, "CZ", idSet, 0)));
            // An unknown set id makes this call throw rather than return an empty table.
            Assert.ThrowsAny<Exception>(() => CovenantServices.GetCovenantInSets(DB, "CZ", -7, 0));
        }

        [Fact]
        public void SaveCovenantSet_NewSegment_EndsCovenantsOutsideIt()
        {
            long segment1 = Unique(), segment2 = Unique();
            // both is linked to the two segments, and onlyFirst to segment1 only.
            long both = InSegment(InSegment(NewCovenant(DB, Code("S"), "#A#"), segment1, 1, "Y"), segment2, 1, "Y");
            long onlyFirst = InSegment(NewCovenant(DB, Code("S"), "#A#"), segment1, 1, "Y");
            CovenantSetInfo info = SetInfo(Unique(), "INPROCESS", null, null);
            info.IdSegment = segment1;
            info.IdCovenantSet = Ok(CovenantServices.SaveCovenantSet(DB, "CZ", info, 1, 2));
            long inBoth = Ok(CovenantServices.AddCovenantToSet(DB, info.IdCovenantSet, both, true, 1, 2));
            Ok(CovenantServices.AddCovenantToSet(DB, info.IdCovenantSet, onlyFirst, false, 1, 2));

            info = CovenantServices.GetCovenantSet(DB, "CZ", info.IdCovenantSet).CovenantSet;
            // Moving the set to segment2 ends the in-set row of onlyFirst, which has no link to
            // segment2, and keeps inBoth.
            info.IdSegment = segment2;
            Ok(CovenantServices.SaveCovenantSet(DB, "CZ", info, 1, 2));
            Assert.Equal(new[] { inBoth }, Ids(CovenantServices.GetCovenantInSets(DB, "CZ", info.IdCovenantSet, 0), "IDCOVENANTINSET"));
        }

        [Fact]
        public void ScalesAndUnits_NamedInLanguage_FoundAndEnded()
        {
            // The scale name is saved in CZ, read back and found by code. After EndScale it is
            // gone from the current list, while the list called with true still shows it. Units
            // follow the same steps.
            Scale scale = new Scale(DB, "CZ");
            scale.Code = Code("SC");
            scale.Name = "Měřítko";
            scale.ValidFrom = DateTime.Now.AddDays(-1);
            scale.ValidTo = Util.MaxDate;
            long idScale = scale.MinusCheck(scale.Save(1));
            Assert.Equal("Měřítko", new Scale(DB, "CZ", idScale).Name);
            Assert.Equal(idScale, CovenantServices.GetIdScaleByCode(DB, scale.Code));
            // Unknown codes give -1 for scales and units alike.
            Assert.Equal(-1, CovenantServices.GetIdScaleByCode(DB, "NONE"));
            Assert.Equal("Měřítko", Rows(CovenantServices.GetScales(DB, "CZ", false)).Single(r => Convert.ToInt64(r["IDSCALE"]) == idScale)["NAME"]);
            Assert.True(new Scale(DB, "CZ", idScale).EndScale(1) > 0);
            Assert.DoesNotContain(idScale, Ids(CovenantServices.GetScales(DB, "CZ", false), "IDSCALE"));
            Assert.Contains(idScale, Ids(CovenantServices.GetScales(DB, "CZ", true), "IDSCALE"));

            Unit unit = new Unit(DB, "CZ");
            unit.Code = Code("UN");
            unit.Name = "Procento";
            unit.ValidFrom = DateTime.Now.AddDays(-1);
            unit.ValidTo = Util.MaxDate;
            long idUnit = unit.MinusCheck(unit.Save(1));
            Assert.Equal(idUnit, CovenantServices.GetIdUnitByCode(DB, unit.Code));
            Assert.Equal(-1, CovenantServices.GetIdUnitByCode(DB, "NONE"));
            Assert.Equal("Procento", Rows(CovenantServices.GetUnits(DB, "CZ", false)).Single(r => Convert.ToInt64(r["IDUNIT"]) == idUnit)["NAME"]);
            Assert.True(new Unit(DB, "CZ", idUnit).EndUnit(1) > 0);
            Assert.DoesNotContain(idUnit, Ids(CovenantServices.GetUnits(DB, "CZ", false), "IDUNIT"));
        }
    }
}
