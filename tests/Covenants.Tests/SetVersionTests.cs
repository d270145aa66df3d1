/*
 * Tests how finishing, overlap checks and cloning change the states, validity windows and partner
 * links of covenant sets. Sets are built with TestDb.NewSet under fresh partner IDs from Unique,
 * so each test sees only its own partners' sets even though the database is shared.
 * FinishCovenantSet must close the earlier finished set of the same partner on the day before the
 * new one starts. GetColidingSets reports finished sets of that partner whose start falls in a
 * given window. CloneCovenantSet copies a set and its current covenant links into a new in-process
 * version linked to the source.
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
    public class SetVersionTests
    {
        private readonly DBLib DB = Open();

        [Fact]
        public void FinishCovenantSet_ClosesThePartnersCoveringSet_Only()
        {
            long p1 = Unique(), p2 = Unique();
            long old = NewSet(DB, p1, "INPROCESS", null, null);
            long otherPartners = NewSet(DB, p2, "FINISHED", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            // Finishing returns the set's own ID and sets the state to FINISHED with the given
            // ValidFrom.
            Assert.Equal(old, Ok(CovenantServices.FinishCovenantSet(DB, "CZ", old, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), 1, 2)));
            CovenantSetInfo finished = CovenantServices.GetCovenantSet(DB, "CZ", old).CovenantSet;
            Assert.Equal(("FINISHED", new DateTime(2025, 1, 1)), (finished.StateCode, finished.ValidFrom.Value));

            long next = NewSet(DB, p1, "INPROCESS", null, null);
            // A second set for p1 starting 2025-07-01 trims the earlier finished set to end on
            // 2025-06-30, the day before, even though it was given an end of 2025-12-31.
            Ok(CovenantServices.FinishCovenantSet(DB, "CZ", next, new DateTime(2025, 7, 1), new DateTime(2026, 6, 30), 1, 2));
            Assert.Equal(new DateTime(2025, 6, 30), CovenantServices.GetCovenantSet(DB, "CZ", old).CovenantSet.ValidTo);
            Assert.Equal(new DateTime(2026, 6, 30), CovenantServices.GetCovenantSet(DB, "CZ", next).CovenantSet.ValidTo);
            // The set of partner p2 covers the same period but keeps its end date, so only sets of
            // the finishing set's partner are closed.
            Assert.Equal(new DateTime(2025, 12, 31), CovenantServices.GetCovenantSet(DB, "CZ", otherPartners).CovenantSet.ValidTo);
            // Finishing also writes a log entry for the set under this operation name.
            Assert.Equal("Dokončení CovenantSet", CovenantServices.GetLog(DB, next, "Dokončení CovenantSet").Log.Operation);

            long p3 = Unique();
            // A finished set with no end date is closed the same way: a new start of 2025-07-01
            // gives an end of 2025-06-30.
            long openEnded = NewSet(DB, p3, "FINISHED", new DateTime(2025, 1, 1), null);
            Ok(CovenantServices.FinishCovenantSet(DB, "CZ", NewSet(DB, p3, "INPROCESS", null, null), new DateTime(2025, 7, 1), new DateTime(2026, 6, 30), 1, 2));
            Assert.Equal(new DateTime(2025, 6, 30), CovenantServices.GetCovenantSet(DB, "CZ", openEnded).CovenantSet.ValidTo);
        }

        [Fact]
        public void GetColidingSets_ListsFinishedSetsStartingInTheWindow()
        {
            long p = Unique();
            long first = NewSet(DB, p, "FINISHED", new DateTime(2025, 1, 1), new DateTime(2025, 6, 30));
            // This in-process set starts inside the widest window tried below but is never listed,
            // so only finished sets count.
            NewSet(DB, p, "INPROCESS", new DateTime(2025, 3, 1), new DateTime(2025, 6, 30));
            long second = NewSet(DB, p, "FINISHED", new DateTime(2025, 7, 1), new DateTime(2025, 12, 31));

            // No set starts in 2026, so the result is an empty string.
            Assert.Equal("", CovenantServices.GetColidingSets(DB, "CZ", second, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)));
            // The window is second's own period: second is the set being checked and first starts
            // before the window, so nothing is reported.
            Assert.Equal("", CovenantServices.GetColidingSets(DB, "CZ", second, new DateTime(2025, 7, 1), new DateTime(2025, 12, 31)));
            // The widest window holds the starts of first and second; second is the set being
            // checked, so only first appears, as a CR LF followed by the set name from SetInfo and
            // its dates in short date format.
            Assert.Equal("\r\nSada " + p + " (" + new DateTime(2025, 1, 1).ToShortDateString() + " - " + new DateTime(2025, 6, 30).ToShortDateString() + ")",
                CovenantServices.GetColidingSets(DB, "CZ", second, new DateTime(2024, 12, 1), new DateTime(2025, 12, 31)));
        }

        [Fact]
        public void CloneCovenantSet_CopiesSetAndCovenants_LinksVersions_AndMovesToSuccessor()
        {
            long p = Unique(), successor = Unique();
            CovenantSetInfo info = SetInfo(p, "FINISHED", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            // EWS and IdSegment are set so the clone can be checked for carrying them over.
            info.EWS = "E";
            info.IdSegment = 5;
            long idSet = Ok(CovenantServices.SaveCovenantSet(DB, "CZ", info, 1, 2));
            long idCovenant = NewCovenant(DB, Code("CL"), "#A#");
            // The covenant is added with true, which the copy later shows as IsInternalBool; every
            // optional field is then filled so that each one can be compared after cloning.
            CovenantInSetInfo inSet = CovenantServices.GetCovenantInSet(DB, "CZ", Ok(CovenantServices.AddCovenantToSet(DB, idSet, idCovenant, true, 1, 2))).CovenantInSet;
            inSet.BoundaryValue = 4;
            inSet.IdOperator = ListId(DB, "GREATER", "OPERATOR");
            inSet.IdCurrency = 978;
            inSet.IdScale = CovenantServices.GetIdScaleByCode(DB, "MILLION");
            inSet.IdCheckFrequency = ListId(DB, "CHECKFREQ_EXACT", "CHECKFREQUENCY");
            inSet.CheckDate = new DateTime(2025, 12, 31);
            inSet.Note = "Pozn.";
            inSet.IncludeBool = false;
            Ok(CovenantServices.SaveCovenantInSet(DB, inSet, 1, 2));
            // A second link of the same covenant is added and ended at once; the clone ends up
            // with a single row, so the ended link is not copied.
            Ok(CovenantServices.EndCovenantInSet(DB, Ok(CovenantServices.AddCovenantToSet(DB, idSet, idCovenant, false, 1, 2)), 1, 2));

            // A successor of 0 keeps the source's partner on the clone.
            long clone = Ok(CovenantServices.CloneCovenantSet(DB, "CZ", idSet, 0, 1, 2));
            CovenantSetInfo copy = CovenantServices.GetCovenantSet(DB, "CZ", clone).CovenantSet;
            Assert.NotEqual(info.Code, copy.Code);
            // The clone gets a newly generated code of this fixed shape instead of the source's
            // code.
            Assert.Matches("^FC/[0-9]{4}/[0-9]{2}/[0-9]{6}$", copy.Code);
            // The state goes back to INPROCESS and both validity dates are cleared, while partner,
            // EWS, segment and name are copied.
            Assert.Equal(("INPROCESS", (DateTime?)null, (DateTime?)null, p, "E", (long?)5, info.Name), (copy.StateCode, copy.ValidFrom, copy.ValidTo, copy.IdPartner, copy.EWS, copy.IdSegment, copy.Name));
            CovenantInSetInfo copied = CovenantServices.GetCovenantInSet(DB, "CZ", Convert.ToInt64(Rows(CovenantServices.GetCovenantInSets(DB, "CZ", clone, 0)).Single()["IDCOVENANTINSET"])).CovenantInSet;
            Assert.Equal((idCovenant, inSet.BoundaryValue, inSet.IdOperator, inSet.IdCurrency, inSet.IdScale, inSet.IdCheckFrequency, inSet.CheckDate, "Pozn.", false, true),
                (copied.IdConvenant, copied.BoundaryValue, copied.IdOperator, copied.IdCurrency, copied.IdScale, copied.IdCheckFrequency, copied.CheckDate, copied.Note, copied.IncludeBool, copied.IsInternalBool));
            // A NEW_VERSION relationship in the VERSIONING group must link the source set to the
            // clone.
            Assert.False(CovenantServices.GetIdRelationShipRoleByCode(DB, idSet, clone, "NEW_VERSION", "VERSIONING", false).Failed);

            // A nonzero successor moves only the clone to that partner; the source keeps p.
            long moved = Ok(CovenantServices.CloneCovenantSet(DB, "CZ", idSet, successor, 1, 2));
            Assert.Equal(successor, CovenantServices.GetCovenantSet(DB, "CZ", moved).CovenantSet.IdPartner);
            Assert.Equal(p, CovenantServices.GetCovenantSet(DB, "CZ", idSet).CovenantSet.IdPartner);
            // The clone's writes are undone by the caller's rollback, so no set with the returned
            // ID can be read afterwards.
            DB.BeginTransaction();
            long undone = Ok(CovenantServices.CloneCovenantSet(DB, "CZ", idSet, successor, 1, 2));
            DB.RollbackTransaction();
            Assert.True(CovenantServices.GetCovenantSet(DB, "CZ", undone).Failed);
            // A source ID that does not exist makes cloning fail.
            Assert.True(CovenantServices.CloneCovenantSet(DB, "CZ", -3, 0, 1, 2).Failed);
        }
    }
}
