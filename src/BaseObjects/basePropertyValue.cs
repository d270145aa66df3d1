/*
 * Maps a PROPERTYVALUE row holding one object's (Id0) value of one property, with a slot for each
 * kind of data (string, text, number, list ID, date, blob) and a validity window. Lookups go by
 * object ID and property code. GetIdValid joins PROPERTY to resolve the code and keeps only the
 * rows whose window contains the current time. Both Load(idObject, codeProperty) and
 * ExistPropertyValueForObject build on GetIdValid, so they see the same rows.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// The value of an object's property. Only the value valid now is seen, so an ended value reads
    /// as missing.
    /// </summary>
    [Table("PROPERTYVALUE", "IDPROPERTYVALUE")]
    public class basePropertyValue : baseObject
    {
        private long mId0;
        private long mIdProperty;
        private string mStringValue;
        private string mTextValue;
        private decimal? mNumberValue;
        private long? mIdList;
        private DateTime? mDateValue;
        private byte[] mBlobValue;
        private DateTime mValidFrom;
        private DateTime mValidTo;

        public basePropertyValue(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public long Id0
        {
            get { return mId0; }
            set { mIsChanged = mIsChanged || value != mId0; mId0 = value; }
        }

        [Column]
        public long IdProperty
        {
            get { return mIdProperty; }
            set { mIsChanged = mIsChanged || value != mIdProperty; mIdProperty = value; }
        }

        [Column]
        public string StringValue
        {
            get { return mStringValue; }
            set { mIsChanged = mIsChanged || value != mStringValue; mStringValue = value; }
        }

        [Column]
        public string TextValue
        {
            get { return mTextValue; }
            set { mIsChanged = mIsChanged || value != mTextValue; mTextValue = value; }
        }

        [Column]
        public decimal? NumberValue
        {
            get { return mNumberValue; }
            // This is a lifted comparison on decimal?: going from null to 3 counts as a change,
            // while null to null does not.
            set { mIsChanged = mIsChanged || value != mNumberValue; mNumberValue = value; }
        }

        [Column]
        public long? IdList
        {
            get { return mIdList; }
            set { mIsChanged = mIsChanged || value != mIdList; mIdList = value; }
        }

        [Column]
        public DateTime? DateValue
        {
            get { return mDateValue; }
            set { mIsChanged = mIsChanged || value != mDateValue; mDateValue = value; }
        }

        [Column]
        public byte[] BlobValue
        {
            get { return mBlobValue; }
            // For a byte array, != compares references, so assigning a new array with the same
            // bytes still marks the object changed.
            set { mIsChanged = mIsChanged || value != mBlobValue; mBlobValue = value; }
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
            mEntity = "PROPERTYVALUE";
        }

        /// <summary>
        /// Loads the object's value of the property valid now; false when there is none.
        /// </summary>
        public bool Load(long idObject, string codeProperty)
        {
            long id = GetIdValid(DB, idObject, codeProperty);
            // Load(id) here is the inherited overload that takes a row ID, not this one. It runs
            // only when an ID above zero was found.
            return id > 0 && Load(id);
        }

        public static bool ExistPropertyValueForObject(DBLib DB, long idObject, string codeProperty)
        {
            // Uses the same validity filter as Load, so a value whose ValidTo has passed counts as
            // absent.
            return GetIdValid(DB, idObject, codeProperty) > 0;
        }

        private static long GetIdValid(DBLib DB, long idObject, string codeProperty)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            pars.AddString("CODE", codeProperty);
            // The time comes from DateTime.Now on this machine, not from the database server's
            // clock.
            pars.AddDateTime("NOW", DateTime.Now);
            // Because of the inner join, a code with no PROPERTY row matches nothing. BETWEEN is
            // inclusive, so a value whose ValidTo equals the bound time still matches.
            return GetId(DB, @"SELECT t.IDPROPERTYVALUE FROM PROPERTYVALUE t
                JOIN PROPERTY p ON p.IDPROPERTY = t.IDPROPERTY
                WHERE t.ID0 = @ID AND p.CODE = @CODE AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO", pars);
        }
    }
}
