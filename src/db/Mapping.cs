using System;

namespace cz.belletix.db.Mapping
{
    /// <summary>
    /// The table of a class and the column of its ID.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string table, string idColumn)
        {
            Table = table;
            IdColumn = idColumn;
        }

        public string Table { get; }
        public string IdColumn { get; }
    }

    /// <summary>
    /// A property stored in the column of its own name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
    }
}
