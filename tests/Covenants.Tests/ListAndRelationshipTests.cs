/*
 * Tests the list groups, list items, role types and relationships served by CovenantServices.
 * NewGroup and NewItem save fixtures. The tests check lookups by id and by code, refusals of
 * duplicate codes and of ending system entries, and validity filters. They also check three ways
 * of ending relationships: by id, by pair and all for one owner.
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
    public class ListAndRelationshipTests
    {
        private readonly DBLib DB = Open();

        private long NewGroup(string code, bool isSystem)
        {
            ListGroupInfo group = new ListGroupInfo();
            group.Code = code;
            group.Name = "Číselník " + code;
            // Every test group sits under parent group 10, which GetListGroupsExclude is expected
            // to list.
            group.IdListGroupOver = 10;
            group.IsSystem = isSystem;
            group.ValidFrom = DateTime.Now.AddDays(-1);
            group.ValidTo = cz.belletix.isor.Utils.Util.MaxDate;
            return Ok(CovenantServices.SaveListGroup(DB, "CZ", group, 1, 2));
        }

        private long NewItem(long idGroup, string code, bool isSystem = false)
        {
            ListInfo item = new ListInfo();
            item.IdListGroup = idGroup;
            item.Code = code;
            item.Name = "Položka " + code;
            item.IsSystem = isSystem;
            // OrderNum is passed as long.MinValue, yet the second item reads back 2, so the order
            // number is set by the save.
            item.OrderNum = long.MinValue;
            return Ok(CovenantServices.SaveList(DB, "CZ", item, 1, 2));
        }

        [Fact]
        public void ListGroups_SaveGetListAndEnd()
        {
            string code = Code("G");
            long id = NewGroup(code, false);
            GetListGroupResult got = CovenantServices.GetListGroup(DB, "CZ", id);
            Assert.Equal((code, "Číselník " + code, (long?)10, false, cz.belletix.isor.Utils.Util.MaxDate), (got.ListGroup.Code, got.ListGroup.Name, got.ListGroup.IdListGroupOver, got.ListGroup.IsSystem, got.ListGroup.ValidTo));
            Assert.Equal(id, CovenantServices.GetIdListGroupByCode(DB, code));
            ListGroupInfo duplicate = new ListGroupInfo();
            duplicate.Code = code;
            Assert.Equal("Číselník s tímto kódem již existuje.", CovenantServices.SaveListGroup(DB, "CZ", duplicate, 1, 2).ErrorText);
            Assert.Contains(id, Ids(CovenantServices.GetListGroups(DB, "CZ", false), "IDLISTGROUP"));
            // The group whose code is passed is left out, while others such as 10 stay.
            Assert.DoesNotContain(id, Ids(CovenantServices.GetListGroupsExclude(DB, "CZ", false, code), "IDLISTGROUP"));
            Assert.Contains(10L, Ids(CovenantServices.GetListGroupsExclude(DB, "CZ", false, code), "IDLISTGROUP"));

            // EndListGroup is called on an instance, unlike the static calls around it.
            Ok(new CovenantServices().EndListGroup(DB, id, 1, 2));
            Assert.DoesNotContain(id, Ids(CovenantServices.GetListGroups(DB, "CZ", false), "IDLISTGROUP"));
            Assert.Contains(id, Ids(CovenantServices.GetListGroups(DB, "CZ", true), "IDLISTGROUP"));
            // A group saved as system cannot be ended.
            Assert.True(new CovenantServices().EndListGroup(DB, NewGroup(Code("G"), true), 1, 2).Failed);
        }

        [Fact]
        public void Lists_OrderedDefaultsNamesAndEnd()
        {
            string groupCode = Code("G");
            long idGroup = NewGroup(groupCode, false);
            long first = NewItem(idGroup, "A"), second = NewItem(idGroup, "B"), third = NewItem(idGroup, "C");
            GetListResult got = CovenantServices.GetList(DB, "CZ", second);
            // Without explicit dates an item is valid from the moment of saving, checked to within
            // five seconds, until 1 January 2999.
            Assert.Equal(("B", "Položka B", idGroup, 2L, new DateTime(2999, 1, 1)), (got.List.Code, got.List.Name, got.List.IdListGroup, got.List.OrderNum, got.List.ValidTo));
            Assert.InRange(got.List.ValidFrom, DateTime.Now.AddSeconds(-5), DateTime.Now);
            // GetListByCode looks up within a group id, and GetListByCodeCode within a group code.
            Assert.Equal(second, CovenantServices.GetListByCode(DB, "B", idGroup));
            Assert.Equal(third, CovenantServices.GetListByCodeCode(DB, "C", groupCode));

            Ok(CovenantServices.EndList(DB, second, 1, 2));
            Assert.Equal(new[] { first, third }, Ids(CovenantServices.GetLists(DB, "CZ", idGroup, false), "IDLIST"));
            // The list called with true still names the ended item B, in A, B, C order; the list
            // called with false leaves it out.
            Assert.Equal(new[] { "Položka A", "Položka B", "Položka C" }, Rows(CovenantServices.GetListsByGroupCode(DB, "CZ", groupCode, true)).Select(r => r["NAME"].ToString()));
            Assert.Equal(new[] { first, third }, Ids(CovenantServices.GetListsByGroupCode(DB, "CZ", groupCode, false), "IDLIST"));
            // An item saved as system cannot be ended, and the refusal carries this message.
            Assert.Equal("číselník není možné smazat, je systémový", CovenantServices.EndList(DB, NewItem(idGroup, "S", true), 1, 2).ErrorText);
        }

        [Fact]
        public void RoleTypes_UniqueWithinGroup()
        {
            RoleTypeGroupInfo group = new RoleTypeGroupInfo();
            group.Code = Code("RG");
            group.Name = "Skupina";
            long idGroup = Ok(CovenantServices.SaveRoleTypeGroup(DB, "CZ", group, 1, 2));
            Assert.Equal((group.Code, "Skupina"), (CovenantServices.GetRoleTypeGroup(DB, "CZ", idGroup).RoleTypeGroup.Code, CovenantServices.GetRoleTypeGroup(DB, "CZ", idGroup).RoleTypeGroup.Name));
            Assert.Equal(idGroup, CovenantServices.GetIdRoleTypeGroupByCode(DB, group.Code));
            Assert.Contains(idGroup, Ids(CovenantServices.GetRoleTypeGroups(DB, "CZ"), "IDROLETYPEGROUP"));
            // Saving the same group info a second time fails.
            Assert.True(CovenantServices.SaveRoleTypeGroup(DB, "CZ", group, 1, 2).Failed);

            RoleTypeInfo type = new RoleTypeInfo();
            type.IdRoleTypeGroup = idGroup;
            type.Code = "NEW_VERSION";
            type.Name = "Typ";
            long idType = Ok(CovenantServices.SaveRoleType(DB, "CZ", type, 1, 2));
            // The same info object is reused with a new code, which saves a second type in the
            // same group.
            type.Code = "SECOND";
            long idSecond = Ok(CovenantServices.SaveRoleType(DB, "CZ", type, 1, 2));
            Assert.Equal(("NEW_VERSION", idGroup), (CovenantServices.GetRoleType(DB, "CZ", idType).RoleType.Code, CovenantServices.GetRoleType(DB, "CZ", idType).RoleType.IdRoleTypeGroup));
            // Types are listed in the order they were created.
            Assert.Equal(new[] { idType, idSecond }, Ids(CovenantServices.GetRoleTypes(DB, "CZ", idGroup), "IDROLETYPE"));
            Assert.Equal(idType, CovenantServices.GetIdRoleTypeByCode(DB, "NEW_VERSION", idGroup));
            // type still carries SECOND, which is already saved, so this third save is refused as
            // a duplicate within the group.
            Assert.Equal("Vztah s tímto kódem v této skupině již existuje.", CovenantServices.SaveRoleType(DB, "CZ", type, 1, 2).ErrorText);
        }

        [Fact]
        public void Relationships_AddReadAndEndInThreeWays()
        {
            long owner = Unique(), a = Unique(), b = Unique();
            // With the boolean argument false a second identical pair is refused. With true it is
            // allowed, so owner and a end up linked twice.
            long ab = Ok(CovenantServices.AddRelationShipRole(DB, owner, a, "NEW_VERSION", "VERSIONING", false, 1));
            Assert.True(CovenantServices.AddRelationShipRole(DB, owner, a, "NEW_VERSION", "VERSIONING", false, 1).Failed);
            long again = Ok(CovenantServices.AddRelationShipRole(DB, owner, a, "NEW_VERSION", "VERSIONING", true, 1));
            long toB = Ok(CovenantServices.AddRelationShipRole(DB, owner, b, "NEW_VERSION", "VERSIONING", false, 1));
            // Links the owner to the list item FINISHED of group OBJECTSTATE by codes; the role
            // stores that item's list id as Id1.
            long toList = Ok(CovenantServices.AddRelationShipRoleToListItem(DB, owner, "FINISHED", "OBJECTSTATE", "NEW_VERSION", "VERSIONING", false, 1));
            Assert.Equal(ListId(DB, "FINISHED", "OBJECTSTATE"), CovenantServices.GetRelationShipRole(DB, toList).GetRelationShip.Id1);

            // Position 0 looks up from the owner side and returns Id1. Position 1 looks up from
            // the other side and returns Id0.
            Assert.Equal(a, CovenantServices.GetIdRelationShipRoleByPosition(DB, 0, owner, "NEW_VERSION", "VERSIONING").GetRelationShip.Id1);
            Assert.Equal(owner, CovenantServices.GetIdRelationShipRoleByPosition(DB, 1, b, "NEW_VERSION", "VERSIONING").GetRelationShip.Id0);
            GetRelationShipsResult all = CovenantServices.GetRelationShipRoles(DB, "CZ", owner, "NEW_VERSION", "VERSIONING", false);
            // Roles come back in creation order; the secondary lookup starts from the other side
            // of the pair.
            Assert.Equal(new[] { ab, again, toB, toList }, all.GetRelationShips.Select(r => r.IdRelationShipRole));
            Assert.Equal(new[] { toB }, CovenantServices.GetRelationShipRolesSecondary(DB, "CZ", b, "NEW_VERSION", "VERSIONING", false).GetRelationShips.Select(r => r.IdRelationShipRole));

            // First way: end one role by its id.
            Ok(CovenantServices.EndRelationShipRoleId(DB, toList, 1));
            // Second way: end by pair. This ends both ab and again, because afterwards only the
            // lookup that includes ended roles finds the pair.
            Ok(CovenantServices.EndRelationShipRole(DB, owner, a, "NEW_VERSION", "VERSIONING", 1));
            Assert.True(CovenantServices.GetIdRelationShipRoleByCode(DB, owner, a, "NEW_VERSION", "VERSIONING", false).Failed);
            Assert.False(CovenantServices.GetIdRelationShipRoleByCode(DB, owner, a, "NEW_VERSION", "VERSIONING", true).Failed);
            Assert.Equal(new[] { toB }, CovenantServices.GetRelationShipRoles(DB, "CZ", owner, "NEW_VERSION", "VERSIONING", false).GetRelationShips.Select(r => r.IdRelationShipRole));
            Assert.Equal(new[] { ab, again, toB, toList }, CovenantServices.GetRelationShipRoles(DB, "CZ", owner, "NEW_VERSION", "VERSIONING", true).GetRelationShips.Select(r => r.IdRelationShipRole));
            // Ended roles drop out of lists called with false and come back with true.
            Assert.Empty(CovenantServices.GetRelationShipRolesSecondary(DB, "CZ", a, "NEW_VERSION", "VERSIONING", false).GetRelationShips);
            Assert.Equal(new[] { ab, again }, CovenantServices.GetRelationShipRolesSecondary(DB, "CZ", a, "NEW_VERSION", "VERSIONING", true).GetRelationShips.Select(r => r.IdRelationShipRole));
            // Third way: end every remaining role of the owner.
            Assert.False(CovenantServices.EndRelationShipRoles(DB, owner, "NEW_VERSION", "VERSIONING", 1).Failed);
            Assert.Empty(CovenantServices.GetRelationShipRoles(DB, "CZ", owner, "NEW_VERSION", "VERSIONING", false).GetRelationShips);
            Assert.True(CovenantServices.GetIdRelationShipRole(DB, owner, b, 202, false).Failed);
        }
    }
}
