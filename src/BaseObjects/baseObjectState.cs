/*
 * Keeps an object's current state as one OBJECTSTATE row, whose Id0 is the object's ID and
 * IdStateType a state ID. baseObject.SetState calls LoadByIdObject first, so an object that
 * already has a state row updates it, and otherwise Save inserts a new one.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// The current state of an object: a LIST item of the group OBJECTSTATE.
    /// </summary>
    [Table("OBJECTSTATE", "IDOBJECTSTATE")]
    public class baseObjectState : baseObject
    {
        private long mId0;
        private long mIdStateType;

        public baseObjectState(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public long Id0
        {
            get { return mId0; }
            // mIsChanged only ever turns on here: assigning the current value leaves it as it was,
            // and only Load resets it.
            set { mIsChanged = mIsChanged || value != mId0; mId0 = value; }
        }

        [Column]
        public long IdStateType
        {
            get { return mIdStateType; }
            set { mIsChanged = mIsChanged || value != mIdStateType; mIdStateType = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "OBJECTSTATE";
        }

        public bool LoadByIdObject(long idObject)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            // GetId gives -1 for no match and also for two or more rows, so in either case this
            // returns false without calling Load.
            long id = GetId(DB, "SELECT t.IDOBJECTSTATE FROM OBJECTSTATE t WHERE t.ID0 = @ID", pars);
            return id > 0 && Load(id);
        }

        /// <summary>
        /// ID of the state of that code, -1 when there is none.
        /// </summary>
        public static long GetIdStateByCode(DBLib DB, string codeStateType)
        {
            return baseList.GetIdByCodeCode(DB, codeStateType, "OBJECTSTATE");
        }
    }
}
