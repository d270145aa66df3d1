using System;
using System.Data;
using MySqlConnector;

namespace cz.belletix.db
{
    /// <summary>
    /// One database connection with at most one open transaction. Statements run inside the open
    /// transaction if there is one.
    /// </summary>
    public class DBLib
    {
        private readonly MySqlConnection mConnection;
        private MySqlTransaction mTransaction;

        public DBLib(string connectionString)
        {
            mConnection = new MySqlConnection(connectionString);
        }

        /// <summary>
        /// Opens a transaction. True when this call opened it, false when one is already open, so
        /// that only its opener commits it.
        /// </summary>
        public bool BeginTransaction()
        {
            if (mTransaction != null) return false;
            mTransaction = Connection().BeginTransaction();
            return true;
        }

        /// <summary>
        /// Commits the open transaction; does nothing when none is open.
        /// </summary>
        public void CommitTransaction()
        {
            if (mTransaction == null) return;
            MySqlTransaction transaction = mTransaction;
            mTransaction = null;
            transaction.Commit();
        }

        /// <summary>
        /// Rolls back the open transaction; does nothing when none is open.
        /// </summary>
        public void RollbackTransaction()
        {
            if (mTransaction == null) return;
            MySqlTransaction transaction = mTransaction;
            mTransaction = null;
            transaction.Rollback();
        }

        public DataTable GetDataTable(string sql, ParameterCollection pars)
        {
            DataTable table = new DataTable();
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(Command(sql, pars)))
                adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// Runs a statement that gives no rows; returns the count of rows it changed.
        /// </summary>
        public int ExecuteNonQuery(string sql, ParameterCollection pars)
        {
            using (MySqlCommand command = Command(sql, pars))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Calls the stored procedure with the parameters in the order they were added.
        /// </summary>
        public void ExecuteProcedure(string name, ParameterCollection pars)
        {
            string[] names = new string[pars.Parameters.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = "@" + pars.Parameters[i].ParameterName;
            ExecuteNonQuery("CALL " + name + "(" + string.Join(", ", names) + ")", pars);
        }

        private MySqlConnection Connection()
        {
            if (mConnection.State != ConnectionState.Open) mConnection.Open();
            return mConnection;
        }

        private MySqlCommand Command(string sql, ParameterCollection pars)
        {
            MySqlCommand command = new MySqlCommand(sql, Connection(), mTransaction);
            foreach (MySqlParameter parameter in pars.Parameters)
                command.Parameters.Add(parameter.Clone());
            return command;
        }
    }
}
