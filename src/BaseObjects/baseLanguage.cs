/*
 * Maps one row of the LANGUAGE table onto properties that baseObject loads and saves by
 * reflection. It also adds queries over languages and over the names objects hold in them. Each
 * setter raises the changed flag when the value differs, and GetIdLanguageByCode turns a language
 * code into the ID that SetName stores beside each name.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Gives baseObject the table and its ID column for the SQL that Load and Save build; only
    /// properties marked [Column] are read and written.
    /// </summary>
    [Table("LANGUAGE", "IDLANGUAGE")]
    public class baseLanguage : baseObject
    {
        private string mCode;
        private string mName;
        private string mSelfName;
        private string mIsSystem;
        private DateTime mValidFrom;
        private DateTime mValidTo;

        public baseLanguage(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        [Column]
        public string Code
        {
            get { return mCode; }
            // The flag only ever rises here; Load clears it again.
            set { mIsChanged = mIsChanged || value != mCode; mCode = value; }
        }

        [Column]
        public string Name
        {
            get { return mName; }
            set { mIsChanged = mIsChanged || value != mName; mName = value; }
        }

        /// <summary>
        /// Name of the language in itself
        /// </summary>
        [Column]
        public string SelfName
        {
            get { return mSelfName; }
            set { mIsChanged = mIsChanged || value != mSelfName; mSelfName = value; }
        }

        [Column]
        public string IsSystem
        {
            get { return mIsSystem; }
            set { mIsChanged = mIsChanged || value != mIsSystem; mIsSystem = value; }
        }

        /// <summary>
        /// Reads true only for exactly Y, so null or any other stored text reads false.
        /// </summary>
        public bool IsSystemBool
        {
            get { return IsSystem == "Y"; }
            set { IsSystem = value ? "Y" : "N"; }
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
            mEntity = "LANGUAGE";
        }

        public DataTable GetAllLanguages(string codeLanguage)
        {
            return DB.GetDataTable("SELECT t.* FROM LANGUAGE t ORDER BY t.CODE", new ParameterCollection(DB));
        }

        /// <summary>
        /// BETWEEN includes both ends, so a language is still listed at the very moment of its
        /// ValidTo.
        /// </summary>
        public DataTable GetValidLanguages(string codeLanguage, DateTime date)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddDateTime("NOW", date);
            return DB.GetDataTable("SELECT t.* FROM LANGUAGE t WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO ORDER BY t.CODE", pars);
        }

        /// <summary>
        /// The object's names with the code of their language, without the excluded languages.
        /// </summary>
        public DataTable GetObjectNamesInLanguages(long idObject, string[] excludeLang)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            string sql = @"SELECT l.IDLANGUAGE, l.CODE, l.NAME AS LANGUAGENAME, n.NAME FROM OBJECTNAME t
                JOIN LANGUAGE l ON l.IDLANGUAGE = t.IDLANGUAGE
                JOIN NAME n ON n.IDNAME = t.IDNAME
                WHERE t.ID0 = @ID";
            // Each excluded code gets its own parameter: for { "CZ", "EN" } the query gains AND
            // l.CODE <> @EXCLUDE0 AND l.CODE <> @EXCLUDE1. A null or empty array leaves every
            // language in.
            for (int i = 0; excludeLang != null && i < excludeLang.Length; i++)
            {
                sql += " AND l.CODE <> @EXCLUDE" + i;
                pars.AddString("EXCLUDE" + i, excludeLang[i]);
            }
            return DB.GetDataTable(sql + " ORDER BY l.CODE", pars);
        }

        public long EndLanguage(long idUser)
        {
            // Set one second before now, so BETWEEN checks made with the present time no longer
            // match.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        public static long GetIdLanguageByCode(DBLib DB, string code)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            // GetId gives -1 when no row, or more than one row, matches the code.
            return GetId(DB, "SELECT t.IDLANGUAGE FROM LANGUAGE t WHERE t.CODE = @CODE", pars);
        }
    }
}
