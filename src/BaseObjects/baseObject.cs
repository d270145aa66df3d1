using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using cz.belletix.db;
using cz.belletix.db.Mapping;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Base of every stored object: a row of its [Table] whose [Column] properties are loaded and
    /// saved by name. Every object takes its ID from the one sequence SEQ_ID, so names, states, logs,
    /// property values and relationships are keyed by the ID alone.
    /// </summary>
    public abstract class baseObject
    {
        protected string mEntity;
        protected long mID;
        protected bool mIsChanged;
        protected Exception mLastError;
        private readonly DBLib mDB;
        private readonly string mCodeLanguage;

        protected baseObject(DBLib DBLib, string codeLanguage)
        {
            mDB = DBLib;
            mCodeLanguage = codeLanguage;
            setMyEntity();
        }

        protected baseObject(DBLib DBLib, string codeLanguage, long id0) : this(DBLib, codeLanguage)
        {
            if (!Load(id0))
                throw new baseException("Konstrukce objektu " + mEntity + " s ID " + id0 + " selhala.", -1, this);
        }

        protected abstract void setMyEntity();

        public long ID
        {
            get { return mID; }
        }

        public DBLib DB
        {
            get { return mDB; }
        }

        public string CodeLanguage
        {
            get { return mCodeLanguage; }
        }

        /// <summary>
        /// Place of the user's work, written as the place of the object's log entries.
        /// </summary>
        public long IdPlace { get; set; }

        public string LastErrorMessage
        {
            get { return mLastError == null ? string.Empty : mLastError.Message; }
        }

        private TableAttribute Table
        {
            get { return (TableAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TableAttribute)); }
        }

        private IEnumerable<System.Reflection.PropertyInfo> Columns
        {
            get { return GetType().GetProperties().Where(p => p.IsDefined(typeof(ColumnAttribute), true)); }
        }

        /// <summary>
        /// Reads the row into the [Column] properties; false when there is no row.
        /// </summary>
        public virtual bool Load(long iD)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", iD);
            DataTable data = DB.GetDataTable("SELECT * FROM " + Table.Table + " WHERE " + Table.IdColumn + " = @ID", pars);
            if (data.Rows.Count == 0) return false;

            foreach (System.Reflection.PropertyInfo column in Columns)
            {
                object value = data.Rows[0][column.Name];
                Type type = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
                if (value != DBNull.Value && !type.IsInstanceOfType(value))
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                column.SetValue(this, value == DBNull.Value ? null : value);
            }
            mID = iD;
            mIsChanged = false;
            return true;
        }

        /// <summary>
        /// Inserts the row under a new ID, or updates it; returns the ID.
        /// </summary>
        public virtual long Save(bool saveAlways, long iDUser)
        {
            long id = mID > 0 ? mID : NewId(DB);
            ParameterCollection pars = new ParameterCollection(DB);
            List<string> names = new List<string>();
            foreach (System.Reflection.PropertyInfo column in Columns)
            {
                names.Add(column.Name.ToUpperInvariant());
                pars.Add(column.Name, column.GetValue(this));
            }
            pars.AddLong("ID", id);

            string sql = mID > 0
                ? "UPDATE " + Table.Table + " SET " + string.Join(", ", names.Select(n => n + " = @" + n)) + " WHERE " + Table.IdColumn + " = @ID"
                : "INSERT INTO " + Table.Table + " (" + Table.IdColumn + ", " + string.Join(", ", names) + ") VALUES (@ID, @" + string.Join(", @", names) + ")";
            DB.ExecuteNonQuery(sql, pars);
            mID = id;
            return mID;
        }

        /// <summary>
        /// Saves through the virtual Save, so that the class's own Save runs.
        /// </summary>
        public long Save(long iDUser)
        {
            return Save(false, iDUser);
        }

        /// <summary>
        /// Returns true; throws the last error on false.
        /// </summary>
        public bool BoolCheck(bool ok)
        {
            if (!ok)
                throw new baseException(mLastError != null ? mLastError.Message : "Objekt se nepodařilo načíst", -1, this);
            return true;
        }

        /// <summary>
        /// Returns the ID given by a save (0 when nothing changed); throws the last error on a
        /// negative one.
        /// </summary>
        public long MinusCheck(long id)
        {
            if (id < 0)
                throw new baseException(LastErrorMessage, (int)id, this);
            return id;
        }

        public void SetLog(string operation, long iDUser, string note, long id)
        {
            baseLog log = new baseLog(DB, CodeLanguage);
            log.Id0 = id;
            log.DateTime = DateTime.Now;
            log.IdUser = iDUser;
            log.IdLogPlace = IdPlace;
            log.Operation = operation;
            log.Result = "OK";
            log.Note = note;
            log.Save(true, iDUser);
        }

        /// <summary>
        /// Makes the state of that code (a LIST item of the group OBJECTSTATE) the object's current
        /// one; an empty code changes nothing.
        /// </summary>
        public void SetState(string stateCode)
        {
            if (string.IsNullOrEmpty(stateCode)) return;
            long idState = baseObjectState.GetIdStateByCode(DB, stateCode);
            if (idState < 0)
                throw new baseException("Stav " + stateCode + " neexistuje.", -1, this);

            baseObjectState state = new baseObjectState(DB, CodeLanguage);
            state.LoadByIdObject(ID);
            state.Id0 = ID;
            state.IdStateType = idState;
            state.Save(true, 0);
        }

        public string GetObjectStateCode()
        {
            return ObjectFunction("GetObjectStateCode(@ID)");
        }

        public string GetObjectStateName()
        {
            return ObjectFunction("GetObjectStateName(@ID, @LANGUAGE)");
        }

        /// <summary>
        /// The object's name in its language, empty when it has none.
        /// </summary>
        public string GetObjectName()
        {
            return ObjectFunction("GetObjectName(@ID, @LANGUAGE)");
        }

        private string ObjectFunction(string call)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", ID);
            pars.AddString("LANGUAGE", CodeLanguage);
            return Convert.ToString(DB.GetDataTable("SELECT " + call + " AS VALUE FROM DUAL", pars).Rows[0][0]);
        }

        public long SetName(string name, long iDUser)
        {
            return SetName(DB, CodeLanguage, ID, name, iDUser, IdPlace);
        }

        /// <summary>
        /// Sets the object's name in the language, replacing the one it has; returns the name's ID.
        /// </summary>
        public static long SetName(DBLib DB, string codeLanguage, long idObject, string name, long idUser, long idPlace)
        {
            baseObjectName objectName = new baseObjectName(DB, codeLanguage);
            baseName baseName = new baseName(DB, codeLanguage);
            if (objectName.LoadByIdObject(idObject))
                baseName.BoolCheck(baseName.Load(objectName.IdName));
            baseName.IdPlace = idPlace;
            baseName.Name = name;
            baseName.Save(true, idUser);

            objectName.IdPlace = idPlace;
            objectName.Id0 = idObject;
            objectName.IdLanguage = baseLanguage.GetIdLanguageByCode(DB, codeLanguage);
            objectName.IdName = baseName.ID;
            objectName.Save(true, idUser);
            return baseName.ID;
        }

        /// <summary>
        /// The prefix and the next free number for it in the object's table, zero-padded to digits.
        /// </summary>
        public string GenNewObjectCode(string prefix, int digits)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("PREFIX", prefix + "%");
            string last = Convert.ToString(DB.GetDataTable("SELECT MAX(t.CODE) AS CODE FROM " + Table.Table + " t WHERE t.CODE LIKE @PREFIX", pars).Rows[0][0]);
            long number;
            long.TryParse(last.Length > prefix.Length ? last.Substring(prefix.Length) : "0", out number);
            return prefix + (number + 1).ToString(CultureInfo.InvariantCulture).PadLeft(digits, '0');
        }

        /// <summary>
        /// Adds a valid relationship with this object at myPosition (0 = ID0) and idOther at the
        /// other position.
        /// </summary>
        public void SetIdToRelationship(int myPosition, long idOther, string codeRoleType, string codeRoleTypeGroup)
        {
            long idGroup = baseRoleTypeGroup.GetIdRoleTypeGroupByCode(DB, codeRoleTypeGroup);
            baseRoleType.AddRelationShipRole(DB, myPosition == 0 ? ID : idOther, myPosition == 0 ? idOther : ID, codeRoleType, idGroup, 0, true);
        }

        public DataTable GetPropertyValues()
        {
            return GetObjectsPropertyValues(DB, new long[] { ID });
        }

        /// <summary>
        /// The values valid now of the objects' properties, with the property's code, name and type.
        /// </summary>
        public static DataTable GetObjectsPropertyValues(DBLib DB, long[] idObjects)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddDateTime("NOW", DateTime.Now);
            for (int i = 0; i < idObjects.Length; i++)
                pars.AddLong("ID" + i, idObjects[i]);
            return DB.GetDataTable(@"SELECT v.*, p.CODE, p.NAME, p.DATATYPE FROM PROPERTYVALUE v
                JOIN PROPERTY p ON p.IDPROPERTY = v.IDPROPERTY
                WHERE v.ID0 IN (" + string.Join(", ", idObjects.Select((id, i) => "@ID" + i)) + @")
                AND @NOW BETWEEN v.VALIDFROM AND v.VALIDTO ORDER BY v.ID0, p.CODE", pars);
        }

        /// <summary>
        /// The properties allowed now for the object.
        /// </summary>
        public static DataTable GetAllowedProperties(DBLib DB, string codeLanguage, long idObject)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            pars.AddDateTime("NOW", DateTime.Now);
            return DB.GetDataTable(@"SELECT p.*, a.IDALLOWEDPROPERTY FROM ALLOWEDPROPERTY a
                JOIN PROPERTY p ON p.IDPROPERTY = a.IDPROPERTY
                WHERE a.ID0 = @ID AND @NOW BETWEEN a.VALIDFROM AND a.VALIDTO ORDER BY p.CODE", pars);
        }

        /// <summary>
        /// Allows the property of that code for the object; returns the new ID, -1 for an unknown code.
        /// </summary>
        public static long AddAllowedProperty(DBLib DB, string codeProperty, long idObject, long idUser, long idPlace)
        {
            long id = NewId(DB);
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("IDNEW", id);
            pars.AddLong("ID", idObject);
            pars.AddString("CODE", codeProperty);
            pars.AddDateTime("NOW", DateTime.Now);
            pars.AddDateTime("MAXDATE", Util.MaxDate);
            return DB.ExecuteNonQuery(@"INSERT INTO ALLOWEDPROPERTY (IDALLOWEDPROPERTY, ID0, IDPROPERTY, VALIDFROM, VALIDTO)
                SELECT @IDNEW, @ID, p.IDPROPERTY, @NOW, @MAXDATE FROM PROPERTY p WHERE p.CODE = @CODE", pars) == 1 ? id : -1;
        }

        public static void EndAllowedProperty(DBLib DB, string codeProperty, long idObject, long idUser, long idPlace)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddLong("ID", idObject);
            pars.AddString("CODE", codeProperty);
            pars.AddDateTime("NOW", DateTime.Now);
            pars.AddDateTime("END", DateTime.Now.AddSeconds(-1));
            DB.ExecuteNonQuery(@"UPDATE ALLOWEDPROPERTY SET VALIDTO = @END
                WHERE ID0 = @ID AND @NOW BETWEEN VALIDFROM AND VALIDTO
                AND IDPROPERTY IN (SELECT p.IDPROPERTY FROM PROPERTY p WHERE p.CODE = @CODE)", pars);
        }

        /// <summary>
        /// The first column of the only row of the query, -1 when there is none or several.
        /// </summary>
        protected static long GetId(DBLib DB, string sql, ParameterCollection pars)
        {
            DataTable data = DB.GetDataTable(sql, pars);
            return data.Rows.Count == 1 ? Convert.ToInt64(data.Rows[0][0]) : -1;
        }

        private static long NewId(DBLib DB)
        {
            return Convert.ToInt64(DB.GetDataTable("SELECT NEXTVAL(SEQ_ID) AS ID FROM DUAL", new ParameterCollection(DB)).Rows[0][0]);
        }
    }
}
