/*
 * Maps an ID_ROLETYPEGROUP row, a named group of relationship types, and reads types and groups
 * from the database. GetRoleTypes lists the types whose IDROLETYPEGROUP equals this instance's ID,
 * so ID must refer to a stored group for it to return any rows. The static members list every
 * group, or find a group's ID by its code.
 */
using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// A group of relationship types (baseRoleType).
    /// </summary>
    [Table("ID_ROLETYPEGROUP", "IDROLETYPEGROUP")]
    public class baseRoleTypeGroup : baseObject
    {
        private string mCode;
        private string mName;

        public baseRoleTypeGroup(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        public baseRoleTypeGroup(DBLib DBLib, string codeLanguage, long id0) : base(DBLib, codeLanguage, id0)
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

        protected override void setMyEntity()
        {
            mEntity = "ID_ROLETYPEGROUP";
        }

        public DataTable GetRoleTypes()
        {
            ParameterCollection pars = new ParameterCollection(DB);
            // ID is read when the call runs, so the result follows whichever group is loaded at
            // that moment.
            pars.AddLong("ID", ID);
            return DB.GetDataTable("SELECT t.* FROM ID_ROLETYPE t WHERE t.IDROLETYPEGROUP = @ID ORDER BY t.CODE", pars);
        }

        public static DataTable GetRoleTypeGroups(DBLib DB, string codeLanguage)
        {
            // The codeLanguage argument does not affect this query; every group is returned,
            // ordered by code.
            return DB.GetDataTable("SELECT t.* FROM ID_ROLETYPEGROUP t ORDER BY t.CODE", new ParameterCollection(DB));
        }

        public static long GetIdRoleTypeGroupByCode(DBLib DB, string code)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            // Matches on the code alone, across all groups, whereas role type codes are looked up
            // together with a group ID.
            return GetId(DB, "SELECT t.IDROLETYPEGROUP FROM ID_ROLETYPEGROUP t WHERE t.CODE = @CODE", pars);
        }
    }
}
