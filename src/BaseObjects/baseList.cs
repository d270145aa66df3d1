/*
 * Maps one LIST row, an item of a code list, and keeps its name apart. Name carries no [Column]
 * mark, so baseObject's Load and Save skip it; this class reads the name after loading and writes
 * it after saving, through the object-name tables. Static lookups turn an item code, together with
 * its group's ID or code, into the item's ID.
 */
using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// An item of a list group (code list), such as an operator, a check frequency or an object
    /// state. Name is not a column: it is the item's object name in the language.
    /// </summary>
    [Table("LIST", "IDLIST")]
    public class baseList : baseObject
    {
        private string mCode;
        private string mName;
        private long mIdListGroup;
        private string mIsSystem;
        private long mOrderNum;
        private DateTime mValidFrom;
        private DateTime mValidTo;

        public baseList(DBLib DBLib, string codeLanguage) : base(DBLib, codeLanguage)
        {
        }

        /// <summary>
        /// The base constructor calls the virtual Load, so this class's Load runs and the name is
        /// read too; a missing row throws a baseException.
        /// </summary>
        public baseList(DBLib DBLib, string codeLanguage, long id0) : base(DBLib, codeLanguage, id0)
        {
        }

        [Column]
        public string Code
        {
            get { return mCode; }
            set { mIsChanged = mIsChanged || value != mCode; mCode = value; }
        }

        /// <summary>
        /// Not a column, yet a change here still marks the object changed.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mIsChanged = mIsChanged || value != mName; mName = value; }
        }

        [Column]
        public long IdListGroup
        {
            get { return mIdListGroup; }
            set { mIsChanged = mIsChanged || value != mIdListGroup; mIdListGroup = value; }
        }

        [Column]
        public string IsSystem
        {
            get { return mIsSystem; }
            set { mIsChanged = mIsChanged || value != mIsSystem; mIsSystem = value; }
        }

        public bool IsSystemBool
        {
            get { return IsSystem == "Y"; }
            set { IsSystem = value ? "Y" : "N"; }
        }

        [Column]
        public long OrderNum
        {
            get { return mOrderNum; }
            set { mIsChanged = mIsChanged || value != mOrderNum; mOrderNum = value; }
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
            mEntity = "LIST";
        }

        public override bool Load(long iD)
        {
            bool loaded = base.Load(iD);
            if (loaded)
                mName = GetObjectName();
            return loaded;
        }

        /// <summary>
        /// Saves the row and the item's name in the language.
        /// </summary>
        public override long Save(bool saveAlways, long iDUser)
        {
            mID = base.Save(saveAlways, iDUser);
            // The name is keyed by the object's ID, so the row must be saved first; on a new item
            // the ID only exists after base.Save. The name is written on every save, whether it
            // changed or not.
            SetName(Name, iDUser);
            return mID;
        }

        public long EndList(long idUser)
        {
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        /// <summary>
        /// Item codes are looked up within one group; the result is -1 when none or several match.
        /// </summary>
        public static long GetIdByCode(DBLib DB, string code, long idListGroup)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            pars.AddLong("IDLISTGROUP", idListGroup);
            return GetId(DB, "SELECT t.IDLIST FROM LIST t WHERE t.CODE = @CODE AND t.IDLISTGROUP = @IDLISTGROUP", pars);
        }

        public static long GetIdByCodeCode(DBLib DB, string code, string codeListGroup)
        {
            ParameterCollection pars = new ParameterCollection(DB);
            pars.AddString("CODE", code);
            pars.AddString("GROUPCODE", codeListGroup);
            // Joins the group so it can be matched by code, as with code LESS in the group
            // OPERATOR; the result is -1 when there is no single match.
            return GetId(DB, @"SELECT t.IDLIST FROM LIST t JOIN LISTGROUP g ON g.IDLISTGROUP = t.IDLISTGROUP
                WHERE t.CODE = @CODE AND g.CODE = @GROUPCODE", pars);
        }
    }
}
