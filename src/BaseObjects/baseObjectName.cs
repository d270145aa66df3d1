/*
 * Maps one OBJECTNAME row, which ties an object (Id0) to a name (IdName) in one language
 * (IdLanguage). It can also find that row for an object by the language code the instance was
 * built with. LoadByIdObject first looks up the row's ID by joining LANGUAGE on its code, then
 * passes that ID to the inherited Load.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Joins an object to its name (baseName) in one language.
    /// </summary>
    [Table("OBJECTNAME", "IDOBJECTNAME")]
    public class baseObjectName : baseObject
    {
        private long mId0;
        private long mIdLanguage;
        private long mIdName;

        public baseObjectName(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public long Id0
        {
            get { return mId0; }
            // Once mIsChanged is set it stays true, even if a later set restores the old value:
            // setting 5 to 6 and back to 5 still leaves the object marked changed.
            set { mIsChanged = mIsChanged || value != mId0; mId0 = value; }
        }

        [Column]
        public long IdLanguage
        {
            get { return mIdLanguage; }
            set { mIsChanged = mIsChanged || value != mIdLanguage; mIdLanguage = value; }
        }

        [Column]
        public long IdName
        {
            get { return mIdName; }
            set { mIsChanged = mIsChanged || value != mIdName; mIdName = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "OBJECTNAME";
        }

        /// <summary>
        /// Loads the object's name in this object's language; false when it has none.
        /// </summary>
        public bool LoadByIdObject(long idObject)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            pars.AddString("LANGUAGE", CodeLanguage);
            long id = GetId(DB, @"SELECT t.IDOBJECTNAME FROM OBJECTNAME t
                JOIN LANGUAGE l ON l.IDLANGUAGE = t.IDLANGUAGE WHERE t.ID0 = @ID AND l.CODE = @LANGUAGE", pars);
            // The short-circuit skips Load when no ID above zero was found, so a missing name
            // returns false and leaves the fields as they were.
            return id > 0 && Load(id);
        }
    }
}
