using System;
using System.Collections.Generic;
using MySqlConnector;

namespace cz.belletix.db
{
    /// <summary>
    /// Named values for a statement of DBLib; a name matches @NAME in the statement in any case.
    /// </summary>
    public class ParameterCollection
    {
        internal readonly List<MySqlParameter> Parameters = new List<MySqlParameter>();

        public ParameterCollection(DBLib DBLib)
        {
        }

        /// <summary>
        /// Adds a string, a char or DBNull.Value.
        /// </summary>
        public void AddString(string name, object value)
        {
            Add(name, value is char ? value.ToString() : value ?? DBNull.Value);
        }

        public void AddLong(string name, long value)
        {
            Add(name, value);
        }

        public void AddDateTime(string name, DateTime? value)
        {
            Add(name, value.HasValue ? (object)value.Value : DBNull.Value);
        }

        internal void Add(string name, object value)
        {
            Parameters.Add(new MySqlParameter(name, value ?? DBNull.Value));
        }
    }
}
