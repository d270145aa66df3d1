/*
 * Maps an ID_ROLETYPE row, a relationship type identified by a code together with its group ID. It
 * also provides the static method that creates relationships of a type. AddRelationShipRole first
 * resolves the code within the group. Unless told to skip the check, it then asks
 * baseRelationship.Load for a relationship of that type between the same two objects that is valid
 * now. Finally it fills a new baseRelationship and saves it as valid from the current time onward.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// A type of relationship between two objects (baseRelationship); its code is unique within its
    /// group.
    /// </summary>
    [Table("ID_ROLETYPE", "IDROLETYPE")]
    public class baseRoleType : baseObject
    {
        private string mCode;
        private string mName;
        private long mIdRoleTypeGroup;

        public baseRoleType(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public string Code
        {
            get { return mCode; }
            set { mIsChanged = mIsChanged || value != mCode; mCode = value; }
        }

        [Column]
        public string Name
        {
            get { return mName; }
            set { mIsChanged = mIsChanged || value != mName; mName = value; }
        }

        [Column]
        public long IdRoleTypeGroup
        {
            get { return mIdRoleTypeGroup; }
            set { mIsChanged = mIsChanged || value != mIdRoleTypeGroup; mIdRoleTypeGroup = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "ID_ROLETYPE";
        }

        public static long GetIdRoleTypeByCodeAndGroup(DBLib DB, string code, long idRoleTypeGroup)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            pars.AddLong("IDGROUP", idRoleTypeGroup);
            // The group is part of the lookup key, so the same code in another group is a
            // different type.
            return GetId(DB, "SELECT t.IDROLETYPE FROM ID_ROLETYPE t WHERE t.CODE = @CODE AND t.IDROLETYPEGROUP = @IDGROUP", pars);
        }

        /// <summary>
        /// Adds a relationship of the type from id0 to id1, valid from now on; returns its ID. Unless
        /// ignoreExistRelation, a valid relationship of the type between the two is refused.
        /// </summary>
        public static long AddRelationShipRole(DBLib DB, long id0, long id1, string codeRoleType, long idRoleTypeGroup, long idUser, bool ignoreExistRelation)
        {
            baseRelationship relationship = new baseRelationship(DB, "CZ");
            long idRoleType = GetIdRoleTypeByCodeAndGroup(DB, codeRoleType, idRoleTypeGroup);
            // A negative ID is taken to mean the code is unknown, and the method stops before
            // anything is written.
            if (idRoleType < 0)
                throw new baseException("Typ vztahu " + codeRoleType + " neexistuje.", -1, relationship);
            // With includeInvalid set to false, only a relationship valid now blocks the insert;
            // an ended one of the same type does not.
            if (!ignoreExistRelation && relationship.Load(id0, id1, idRoleType, false))
                throw new baseException("Vztah již existuje.", -1001, relationship);

            relationship.Id0 = id0;
            relationship.Id1 = id1;
            relationship.IdRoleType = idRoleType;
            relationship.ValidFrom = DateTime.Now;
            // ValidTo is set to Util.MaxDate, so the new relationship stays valid until something
            // ends it.
            relationship.ValidTo = Util.MaxDate;
            return relationship.Save(true, idUser);
        }
    }
}
