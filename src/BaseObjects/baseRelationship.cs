using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// A relationship of a type (baseRoleType) from the object ID0 to the object ID1. The calls by
    /// position look at the relationships of the object given to the constructor, at position 0
    /// (ID0) or 1 (ID1).
    /// </summary>
    [Table("ID_RELATIONSHIPROLE", "IDRELATIONSHIPROLE")]
    public class baseRelationship : baseObject
    {
        private long mIdObject;
        private long mId0;
        private long mId1;
        private long mIdRoleType;
        private decimal? mNumberValue1;
        private DateTime mValidFrom;
        private DateTime mValidTo;

        public baseRelationship(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        public baseRelationship(DBLib DBLib, string codeLanguage, long idObject) : base(DBLib, codeLanguage)
        {
            mIdObject = idObject;
        }

        [Column]
        public long Id0
        {
            get { return mId0; }
            set { mIsChanged = mIsChanged || value != mId0; mId0 = value; }
        }

        [Column]
        public long Id1
        {
            get { return mId1; }
            set { mIsChanged = mIsChanged || value != mId1; mId1 = value; }
        }

        [Column]
        public long IdRoleType
        {
            get { return mIdRoleType; }
            set { mIsChanged = mIsChanged || value != mIdRoleType; mIdRoleType = value; }
        }

        [Column]
        public decimal? NumberValue1
        {
            get { return mNumberValue1; }
            set { mIsChanged = mIsChanged || value != mNumberValue1; mNumberValue1 = value; }
        }

        [Column]
        public DateTime ValidFrom
        {
            get { return mValidFrom; }
            set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; }
        }

        [Column]
        public DateTime ValidTo
        {
            get { return mValidTo; }
            set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "ID_RELATIONSHIPROLE";
        }

        public long Save()
        {
            return Save(true, 0);
        }

        /// <summary>
        /// Loads the first valid relationship of the type with idObject at myPosition.
        /// </summary>
        public bool Load(int myPosition, long idObject, string codeRoleType, string codeRoleTypeGroup)
        {
            DataTable data = GetRelationships(myPosition, idObject, codeRoleType, codeRoleTypeGroup, false);
            return data.Rows.Count > 0 && Load(Convert.ToInt64(data.Rows[0]["IDRELATIONSHIPROLE"]));
        }

        /// <summary>
        /// Loads the newest relationship of the type from id0 to id1, valid now unless includeInvalid.
        /// </summary>
        public bool Load(long id0, long id1, long idRoleType, bool includeInvalid)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID0", id0);
            pars.AddLong("ID1", id1);
            pars.AddLong("IDROLETYPE", idRoleType);
            pars.AddString("ALL", includeInvalid ? "Y" : "N");
            pars.AddDateTime("NOW", DateTime.Now);
            long id = GetId(DB, @"SELECT MAX(t.IDRELATIONSHIPROLE) FROM ID_RELATIONSHIPROLE t
                WHERE t.ID0 = @ID0 AND t.ID1 = @ID1 AND t.IDROLETYPE = @IDROLETYPE
                AND (@ALL = 'Y' OR @NOW BETWEEN t.VALIDFROM AND t.VALIDTO) HAVING MAX(t.IDRELATIONSHIPROLE) IS NOT NULL", pars);
            return id > 0 && Load(id);
        }

        /// <summary>
        /// Ends the valid relationships of the type from id0 to id1; returns this one's ID.
        /// </summary>
        public long EndRelationship(long id0, long id1, long idRoleType)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID0", id0);
            pars.AddLong("ID1", id1);
            pars.AddLong("IDROLETYPE", idRoleType);
            pars.AddDateTime("NOW", DateTime.Now);
            pars.AddDateTime("END", DateTime.Now.AddSeconds(-1));
            DB.ExecuteNonQuery(@"UPDATE ID_RELATIONSHIPROLE SET VALIDTO = @END
                WHERE ID0 = @ID0 AND ID1 = @ID1 AND IDROLETYPE = @IDROLETYPE AND @NOW BETWEEN VALIDFROM AND VALIDTO", pars);
            return ID;
        }

        /// <summary>
        /// Ends the valid relationships of the type with the constructor's object at myPosition;
        /// returns 1, or -1001 with the error in LastErrorMessage.
        /// </summary>
        public long EndRelationship(int myPosition, string codeRoleType, string codeRoleTypeGroup)
        {
            try
            {
                foreach (DataRow row in GetRelationships(myPosition, codeRoleType, codeRoleTypeGroup, false).Rows)
                {
                    BoolCheck(Load(Convert.ToInt64(row["IDRELATIONSHIPROLE"])));
                    ValidTo = DateTime.Now.AddSeconds(-1);
                    Save();
                }
                return 1;
            }
            catch (Exception ex)
            {
                mLastError = ex;
                return -1001;
            }
        }

        /// <summary>
        /// The relationships of the type with the constructor's object at myPosition, valid now unless includeInvalid.
        /// </summary>
        public DataTable GetRelationships(int myPosition, string codeRoleType, string codeRoleTypeGroup, bool includeInvalid)
        {
            return GetRelationships(myPosition, mIdObject, codeRoleType, codeRoleTypeGroup, includeInvalid);
        }

        private DataTable GetRelationships(int myPosition, long idObject, string codeRoleType, string codeRoleTypeGroup, bool includeInvalid)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            pars.AddString("ROLETYPE", codeRoleType);
            pars.AddString("ROLETYPEGROUP", codeRoleTypeGroup);
            pars.AddString("ALL", includeInvalid ? "Y" : "N");
            pars.AddDateTime("NOW", DateTime.Now);
            return DB.GetDataTable(@"SELECT t.* FROM ID_RELATIONSHIPROLE t
                JOIN ID_ROLETYPE rt ON rt.IDROLETYPE = t.IDROLETYPE
                JOIN ID_ROLETYPEGROUP g ON g.IDROLETYPEGROUP = rt.IDROLETYPEGROUP
                WHERE t.ID" + (myPosition == 0 ? "0" : "1") + @" = @ID AND rt.CODE = @ROLETYPE AND g.CODE = @ROLETYPEGROUP
                AND (@ALL = 'Y' OR @NOW BETWEEN t.VALIDFROM AND t.VALIDTO) ORDER BY t.IDRELATIONSHIPROLE", pars);
        }
    }
}
