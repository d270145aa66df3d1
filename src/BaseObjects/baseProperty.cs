/*
 * Maps a PROPERTY row, which defines a property by a code, a name, a Y/N system flag, a data type
 * code and a validity window. It also offers static lookups over the PROPERTY table. Validity is
 * the closed range ValidFrom..ValidTo: GetValidProperties keeps the rows where the current time
 * falls between the two, and EndProperty closes a property by moving ValidTo one second into the
 * past, which drops it from that query from then on.
 */
using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// A property that objects may have a value of (basePropertyValue), of the DataType S string,
    /// T text, N number, L list item ID, D date or B blob.
    /// </summary>
    [Table("PROPERTY", "IDPROPERTY")]
    public class baseProperty : baseObject
    {
        private string mCode;
        private string mName;
        private string mIsSystem;
        private string mDataType;
        private DateTime mValidFrom;
        private DateTime mValidTo;

        public baseProperty(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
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
        public string IsSystem
        {
            get { return mIsSystem; }
            set { mIsChanged = mIsChanged || value != mIsSystem; mIsSystem = value; }
        }

        public bool IsSystemBool
        {
            // Only the exact string "Y" reads as true; "N", a lowercase "y" and null all read as
            // false.
            get { return IsSystem == "Y"; }
            // Goes through IsSystem, so the change flag is set as it is for any other column.
            set { IsSystem = value ? "Y" : "N"; }
        }

        [Column]
        public string DataType
        {
            get { return mDataType; }
            set { mIsChanged = mIsChanged || value != mDataType; mDataType = value; }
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
            mEntity = "PROPERTY";
        }

        public long EndProperty(long idUser)
        {
            // One second back, because BETWEEN includes its end: a ValidTo equal to a query's @NOW
            // would still count as valid at that instant.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        public static long GetIdPropertyByCode(DBLib DB, string code)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            return GetId(DB, "SELECT t.IDPROPERTY FROM PROPERTY t WHERE t.CODE = @CODE", pars);
        }

        public static DataTable GetAllProperties(DBLib DB, string codeLanguage)
        {
            // Lists every property with no validity filter, so ended properties appear too,
            // ordered by code.
            return DB.GetDataTable("SELECT t.* FROM PROPERTY t ORDER BY t.CODE", new ParameterCollection(DB));
        }

        public static DataTable GetValidProperties(DBLib DB, string codeLanguage)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddDateTime("NOW", DateTime.Now);
            // The time is bound once, so every row is tested against the same instant, inclusive
            // at both ends.
            return DB.GetDataTable("SELECT t.* FROM PROPERTY t WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO ORDER BY t.CODE", pars);
        }
    }
}
