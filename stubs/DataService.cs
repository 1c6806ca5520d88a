// Stand-in for the data service of the maker's runtime framework (VALRELIO.Runtime); not part of the
// product. It hands on to MySqlConnector against MariaDB.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace VALRELIO.Runtime.DataService
{
    public class DataParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public DbType DbType { get; set; }
    }

    public static class GSqlDataAccessFactory
    {
        /// <summary>
        /// Every call returns its own access object, so nested actions each hold their own connection.
        /// </summary>
        public static GSqlDataAccess GetDataAccess(string name)
        {
            return new GSqlDataAccess();
        }
    }

    public class GSqlDataAccess
    {
        /// <summary>
        /// The setting VALRELIO_WORKFLOW_DB holds the connection string; the default matches db/setup.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("VALRELIO_WORKFLOW_DB")
                    ?? "Server=localhost;Database=valrelio_workflow;User ID=valrelio;Password=valrelio";
            }
        }

        private MySqlConnection _connection;
        private MySqlTransaction _transaction;

        public void OpenDatabase()
        {
            _connection = new MySqlConnection(ConnectionString);
            _connection.Open();
        }

        /// <summary>
        /// A transaction that was not committed is rolled back with the connection.
        /// </summary>
        public void CloseDatabase()
        {
            _transaction = null;
            _connection.Dispose();
        }

        public void BeginTrans()
        {
            _transaction = _connection.BeginTransaction();
        }

        public void Commit()
        {
            _transaction.Commit();
            _transaction = null;
        }

        public int ExecuteNonQuery(string sql, DataParameter[] parameters)
        {
            using (MySqlCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        public DataSet SelectDataSet(string sql)
        {
            return SelectDataSet(sql, new DataParameter[0]);
        }

        public DataSet SelectDataSet(string sql, DataParameter[] parameters)
        {
            DataSet set = new DataSet();
            using (MySqlCommand command = CreateCommand(sql, parameters))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
            {
                adapter.Fill(set);
            }
            return set;
        }

        /// <summary>
        /// Sequences live in T_SEQUENCE; LAST_INSERT_ID(expr) hands the new value back atomically.
        /// </summary>
        public static long GetNextSequence(string name)
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            using (MySqlCommand command = new MySqlCommand("INSERT INTO T_SEQUENCE(F_NAME, F_VALUE) VALUES(@name, LAST_INSERT_ID(1)) ON DUPLICATE KEY UPDATE F_VALUE=LAST_INSERT_ID(F_VALUE+1)", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
                return command.LastInsertedId;
            }
        }

        /// <summary>
        /// The SQL names its parameters as :NAME; MySqlConnector takes them as @NAME.
        /// </summary>
        private MySqlCommand CreateCommand(string sql, DataParameter[] parameters)
        {
            MySqlCommand command = new MySqlCommand(sql, _connection, _transaction);
            foreach (DataParameter parameter in parameters)
            {
                string name = "@" + parameter.ParameterName.TrimStart(':');
                command.CommandText = Regex.Replace(command.CommandText, Regex.Escape(parameter.ParameterName) + @"\b", name);
                command.Parameters.Add(new MySqlParameter(name, parameter.Value) { DbType = parameter.DbType });
            }
            return command;
        }
    }
}
