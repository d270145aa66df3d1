/*
 * Plain value structs that carry the fields of the stored objects and the outcome of calls on
 * them. Each Get...Result pairs one info struct with a Failed flag and an ErrorText, and
 * SaveResult returns the saved object's ID in the same way. Because these are structs, a default
 * one has Failed false, null texts and zero IDs.
 */
using System;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Result of a save: the ID of the saved object, or Failed with the error.
    /// </summary>
    public struct SaveResult
    {
        /// <summary>
        /// The ID that later calls take to reach the saved object.
        /// </summary>
        public long IdSavedObject;
        public bool Failed;
        public string ErrorText;
    }

    public struct LanguageInfo
    {
        public long IdLanguage;
        public string Code;
        public string Name;
        public string SelfName;
        public bool IsSystem;
        public DateTime ValidFrom;
        public DateTime ValidTo;
    }

    public struct GetLanguageResult
    {
        public LanguageInfo Language;
        public bool Failed;
        public string ErrorText;
    }

    /// <summary>
    /// Inside this namespace PropertyInfo names this struct, which is why baseObject writes
    /// System.Reflection.PropertyInfo in full for its reflected columns.
    /// </summary>
    public struct PropertyInfo
    {
        public long IdProperty;
        public string Code;
        public string Name;
        /// <summary>
        /// A bool here, while the stored objects keep it as a Y/N string and convert it through
        /// IsSystemBool.
        /// </summary>
        public bool IsSystem;
        /// <summary>
        /// S string, T text, N number, L list item ID, D date, B blob
        /// </summary>
        public string DataType;
        public DateTime ValidFrom;
        public DateTime ValidTo;
    }

    public struct GetPropertyResult
    {
        public PropertyInfo Property;
        public bool Failed;
        public string ErrorText;
    }

    public struct RoleTypeGroupInfo
    {
        public long IdRoleTypeGroup;
        public string Code;
        public string Name;
    }

    public struct GetRoleTypeGroupResult
    {
        public RoleTypeGroupInfo RoleTypeGroup;
        public bool Failed;
        public string ErrorText;
    }

    public struct RoleTypeInfo
    {
        public long IdRoleType;
        public long IdRoleTypeGroup;
        public string Code;
        public string Name;
    }

    public struct GetRoleTypeResult
    {
        public RoleTypeInfo RoleType;
        public bool Failed;
        public string ErrorText;
    }

    public struct ListGroupInfo
    {
        public long IdListGroup;
        /// <summary>
        /// Null when the group stands under no other group.
        /// </summary>
        public long? IdListGroupOver;
        public string Code;
        public string Name;
        public bool IsSystem;
        public DateTime ValidFrom;
        public DateTime ValidTo;
    }

    public struct GetListGroupResult
    {
        public ListGroupInfo ListGroup;
        public bool Failed;
        public string ErrorText;
    }

    public struct ListInfo
    {
        public long IdList;
        public long IdListGroup;
        public string Code;
        public string Name;
        public bool IsSystem;
        /// <summary>
        /// Int64.MinValue: not given
        /// </summary>
        public long OrderNum;
        public DateTime ValidFrom;
        public DateTime ValidTo;
    }

    public struct GetListResult
    {
        public ListInfo List;
        public bool Failed;
        public string ErrorText;
    }

    public struct LogInfo
    {
        public long IdLog;
        /// <summary>
        /// ID of the object the entry belongs to; SetLog takes it from its id argument, and
        /// IdLogPlace from the object's IdPlace.
        /// </summary>
        public long Id0;
        public DateTime DateTime;
        public long IdUser;
        public long IdLogPlace;
        public string Operation;
        /// <summary>
        /// SetLog writes OK here.
        /// </summary>
        public string Result;
        public string Note;
    }

    public struct GetLogResult
    {
        public LogInfo Log;
        public bool Failed;
        public string ErrorText;
    }

    /// <summary>
    /// Id0 and Id1 are the two positions of the relationship; SetIdToRelationship puts the calling
    /// object at Id0 when its position is 0 and at Id1 otherwise.
    /// </summary>
    public struct GetRelationShipInfo
    {
        public long IdRelationShipRole;
        public long Id0;
        public long Id1;
        public long IdRoleType;
        public decimal? NumberValue1;
        public DateTime ValidFrom;
        /// <summary>
        /// Util.MaxDate marks a validity with no end.
        /// </summary>
        public DateTime ValidTo;
    }

    public struct GetRelationShipResult
    {
        public GetRelationShipInfo GetRelationShip;
        public bool Failed;
        public string ErrorText;
    }

    public struct GetRelationShipsResult
    {
        public GetRelationShipInfo[] GetRelationShips;
        public bool Failed;
        public string ErrorText;
    }
}
