/*
 * Maps one OBJECTLOG entry: which object it concerns, when, by which user and at which place, the
 * operation with its result, and a note. baseObject.SetLog fills and saves one entry per logged
 * operation, and Load by object and operation finds the latest entry again.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// One entry of an object's log, written by SetLog.
    /// </summary>
    [Table("OBJECTLOG", "IDLOG")]
    public class baseLog : baseObject
    {
        private long mId0;
        /// <summary>
        /// SetLog sets it to the local DateTime.Now.
        /// </summary>
        private DateTime mDateTime;
        private long mIdUser;
        private long mIdLogPlace;
        private string mOperation;
        private string mResult;
        private string mNote;

        public baseLog(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public long Id0
        {
            get { return mId0; }
            set { mIsChanged = mIsChanged || value != mId0; mId0 = value; }
        }

        [Column]
        public DateTime DateTime
        {
            get { return mDateTime; }
            set { mIsChanged = mIsChanged || value != mDateTime; mDateTime = value; }
        }

        [Column]
        public long IdUser
        {
            get { return mIdUser; }
            set { mIsChanged = mIsChanged || value != mIdUser; mIdUser = value; }
        }

        /// <summary>
        /// Taken from the IdPlace of the object that writes the entry.
        /// </summary>
        [Column]
        public long IdLogPlace
        {
            get { return mIdLogPlace; }
            set { mIsChanged = mIsChanged || value != mIdLogPlace; mIdLogPlace = value; }
        }

        [Column]
        public string Operation
        {
            get { return mOperation; }
            set { mIsChanged = mIsChanged || value != mOperation; mOperation = value; }
        }

        /// <summary>
        /// SetLog always writes OK.
        /// </summary>
        [Column]
        public string Result
        {
            get { return mResult; }
            set { mIsChanged = mIsChanged || value != mResult; mResult = value; }
        }

        [Column]
        public string Note
        {
            get { return mNote; }
            set { mIsChanged = mIsChanged || value != mNote; mNote = value; }
        }

        protected override void setMyEntity()
        {
            mEntity = "OBJECTLOG";
        }

        /// <summary>
        /// Loads the newest entry of the operation for the object; false when there is none.
        /// </summary>
        public bool Load(long idObject, string operation)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            pars.AddString("OPERATION", operation);
            // Without the HAVING, an aggregate over no rows would still return one row holding
            // NULL. With it there is no row, so GetId returns -1 instead of converting a NULL.
            long id = GetId(DB, @"SELECT MAX(t.IDLOG) FROM OBJECTLOG t
                WHERE t.ID0 = @ID AND t.OPERATION = @OPERATION HAVING MAX(t.IDLOG) IS NOT NULL", pars);
            // The highest IDLOG is taken as the newest entry; the check on id skips the load when
            // nothing matched.
            return id > 0 && Load(id);
        }
    }
}
