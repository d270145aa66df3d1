/*
 * Maps rows of the SCALE table to an object whose code and validity dates are column-mapped, while
 * its localized name is stored separately through SetName and read back through GetObjectName.
 * Static queries list scales with a name in the requested language, optionally only those valid
 * now, and resolve a code to its id. Property setters raise the shared change flag, which Save
 * checks before writing anything, and EndScale closes the validity window and saves in one step.
 */
using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.db.Mapping;
using cz.belletix.isor.BaseObjects;

namespace cz.belletix.isor.Covenants
{
    /// <summary>
    /// Binds the class to the SCALE table with IDSCALE as its key, the same key column that
    /// GetScales and GetIdScaleByCode read.
    /// </summary>
    [TableAttribute("SCALE", "IDSCALE")]
    public class Scale : baseObject
    {
        public Scale(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage) { }
        public Scale(DBLib DBLib, string codeLanguage, long id) : base(DBLib, codeLanguage, id) { }

        #region Atributy tridy
        private string mCode;
        private string mName;
        private DateTime mValidFrom;
        private DateTime mValidTo;
		#endregion
		#region Properties
		[Column()]
        public string Code
        {
            get { return this.mCode; }
            set
            {
                // The flag is OR-ed, so assigning an equal value later never clears a change
                // already recorded; only a successful Save resets it to false.
                this.mIsChanged |= value != this.mCode;
                this.mCode = value;
            }
        }

        /// <summary>
        /// Name has no Column attribute, so it is not part of the mapped row; Save writes it with
        /// SetName and Load fills it from GetObjectName.
        /// </summary>
        public string Name
        {
            get { return this.mName; }
            set
            {
                this.mIsChanged |= value != this.mName;
                this.mName = value;
            }
        }

        [Column()]
        public DateTime ValidFrom
        {
            get { return this.mValidFrom; }
            set
            {
                this.mIsChanged |= value != this.mValidFrom;
                this.mValidFrom = value;
            }
        }

        [Column()]
        public DateTime ValidTo
        {
            get { return this.mValidTo; }
            set
            {
                this.mIsChanged |= value != this.mValidTo;
                this.mValidTo = value;
            }
        }
        #endregion


        #region Public static methods
        /// <summary>
        /// Vraci scale
        /// </summary>
        /// <param name="DBLib">Databaze</param>
        /// <param name="codeLanguage">Kod jazyka</param>
        /// <param name="includeNonvalid">Ma obsahovat i neplatne</param>
        /// <returns>DataTable se scale</returns>
        public static DataTable GetScales(DBLib DBLib, string codeLanguage, bool includeNonvalid)
        {
            // The NAME column comes from GETOBJECTNAME for the given language, so each row carries
            // the localized name rather than a stored column value.
            string sql = @"SELECT t.*, GETOBJECTNAME(t.IDSCALE, @LANGUAGE) NAME
                        FROM SCALE t";

            ParameterCollection Pars;
            Pars = new ParameterCollection(DBLib);
            Pars.AddString("LANGUAGE", codeLanguage);

            if (includeNonvalid == false)
            {
                // BETWEEN includes both ends, so a scale whose ValidTo equals the current moment
                // is still listed; without this filter every row is returned.
                sql = sql + " WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";
                Pars.AddDateTime("NOW", System.DateTime.Now);
            }

            return DBLib.GetDataTable(sql, Pars);
        }

        /// <summary>
        /// Vraci identifikator scale na zaklade kodu
        /// </summary>
        /// <param name="DBLib">Databaze</param>
        /// <param name="codeScale">Kod scale</param>
        /// <returns>Identifikator scale, -1 pokud neexistuje</returns>
        public static long GetIdScaleByCode(DBLib DBLib, string codeScale)
        {
            string sql = @"SELECT IDSCALE
                           FROM SCALE t WHERE t.CODE = @CODE";

            ParameterCollection Pars;
            Pars = new ParameterCollection(DBLib);
            Pars.AddString("CODE", codeScale);

            DataTable DT = DBLib.GetDataTable(sql, Pars);

            // Both no match and duplicate codes yield -1; for example, two rows with the same code
            // give a count of 2 and the caller gets -1.
            if (DT.Rows.Count == 1)
            {
                return Convert.ToInt64(DT.Rows[0]["IDSCALE"]);
            }
            else
            {
                return -1;
            }
        }

        #endregion


        #region Public methods

        public long EndScale(long idUser)
        {
            // Setting ValidTo one second in the past makes the GetScales validity filter skip this
            // scale at once: ending at 10:00:00 gives ValidTo 09:59:59, so a query at 10:00:00 no
            // longer matches. The setter raises the change flag, so the save is not skipped.
            this.ValidTo = DateTime.Now.AddSeconds(-1);
            return this.Save(idUser);
        }

        protected override void setMyEntity()
        {
            this.mEntity = "SCALE";
        }

        public override bool Load(long iD)
        {
            // The name is fetched only after a successful base load, since it is looked up for the
            // loaded object; assigning the field directly keeps the change flag untouched.
            bool ret = base.Load(iD);
            if (ret)
            {
                this.mName = this.GetObjectName();
            }

            return ret;

        }

        /// <summary>
        /// Ulozi scale
        /// </summary>
        /// <param name="saveAlways">Priznak, zda se ma ulozit i kdyz neni zmena</param>
        /// <param name="iDUser">Uzivatel</param>
        /// <returns>ID ulozeneho scale</returns>
        public override long Save(bool saveAlways, long iDUser)
        {
            // Returns 0, not an id, when nothing changed and saving is not forced, so callers must
            // read 0 as no write.
            if (this.mIsChanged == false && saveAlways == false)
            {
                return 0;
            }

            //Zda zalozit transakci
            bool beginTransaction = DB.BeginTransaction();

            // Commit and rollback run only when BeginTransaction returned true; when it returned
            // false, both are left out here.
            try
            {
                //Ulozeni objektu
                mID = base.Save(saveAlways, iDUser);

                // The localized name is written only when the base save produced a positive id, so
                // a non-positive result leaves the name unsaved.
                if (this.mID > 0)
                {
                    this.SetName(this.Name, iDUser);
                }

                //Pokud byla transakce zalozena, tak se potvrdi
                if (beginTransaction) DB.CommitTransaction();

                this.mIsChanged = false;

                this.SetLog("Uložení Scale", iDUser, "", this.ID);

                return this.ID;
            }
            catch (Exception e)
            {
                // Rollback errors are swallowed so that mLastError keeps the original exception;
                // failure is signalled by returning -1001 rather than by throwing.
                try
                {
                    if (beginTransaction) DB.RollbackTransaction();
                }
                catch { }
                mLastError = e;
                return -1001;
            }

        }
        #endregion
    }
}
