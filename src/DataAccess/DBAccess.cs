/*
 * Wraps ADO.NET calls to SQL Server in stored-procedure and plain-SQL entry points. Each public
 * method builds a SqlCommand on a fresh connection and hands it to one of three runners: one fills
 * a DataSet, one executes without results, and one returns an open reader. The DataSet and
 * non-query runners dispose their connection before returning, while the reader runner leaves it
 * open for the caller. RunSQLInTransaction alone shares one connection and transaction across
 * several statements.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
    /// <summary>
    /// Runs stored procedures and SQL against SQL Server. The connection string is the calling
    /// program's "ConnectionString" (connectionStrings first, then appSettings).
    /// </summary>
    public class DBAccess
    {
        private static string ConnectionString
        {
            get
            {
                ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["ConnectionString"];
                // A connectionStrings entry wins over appSettings, and with neither present the
                // result is null; the lookup is repeated for every command.
                return setting != null ? setting.ConnectionString : ConfigurationManager.AppSettings["ConnectionString"];
            }
        }

        private static SqlCommand CreateCommand(string text, CommandType type, SqlParameter[] parameters)
        {
            // The connection is created but not opened, so each runner decides when it opens and
            // who closes it.
            SqlCommand command = new SqlCommand(text, new SqlConnection(ConnectionString));
            command.CommandType = type;
            if (parameters != null)
                command.Parameters.AddRange(parameters);
            return command;
        }

        private static DataSet Fill(SqlCommand command)
        {
            DataSet ds = new DataSet();
            using (command.Connection)
            using (command)
            {
                new SqlDataAdapter(command).Fill(ds);
                // Clearing detaches the caller's SqlParameter objects, because a parameter already
                // in one command's collection cannot be added to another.
                command.Parameters.Clear();
            }
            return ds;
        }

        private static SqlDataReader Read(SqlCommand command)
        {
            command.Connection.Open();
            // CloseConnection ties the connection to the reader, so the caller must close or
            // dispose the returned reader or the connection stays open.
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        private static void Execute(SqlCommand command)
        {
            using (command.Connection)
            using (command)
            {
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
        }

        public void RunSP(string procedureName, params SqlParameter[] parameters)
        {
            Execute(CreateCommand(procedureName, CommandType.StoredProcedure, parameters));
        }

        public DataSet RunSPReturnDataSet(string procedureName, params SqlParameter[] parameters)
        {
            return Fill(CreateCommand(procedureName, CommandType.StoredProcedure, parameters));
        }

        public DataTable RunSPReturnDataTable(string procedureName, params SqlParameter[] parameters)
        {
            // A procedure that returns no result set leaves the DataSet without tables, and
            // Tables[0] then throws.
            return RunSPReturnDataSet(procedureName, parameters).Tables[0];
        }

        public SqlDataReader RunSPReturnDR(string procedureName, params SqlParameter[] parameters)
        {
            return Read(CreateCommand(procedureName, CommandType.StoredProcedure, parameters));
        }

        public int RunSPReturnInteger(string procedureName, params SqlParameter[] parameters)
        {
            // Takes the first column of the first row: no rows gives IndexOutOfRangeException, and
            // a NULL value gives InvalidCastException from Convert.ToInt32.
            return Convert.ToInt32(RunSPReturnDataTable(procedureName, parameters).Rows[0][0]);
        }

        public void RunSQL(string sql)
        {
            Execute(CreateCommand(sql, CommandType.Text, null));
        }

        /// <summary>Runs the statements on one connection, all or none.</summary>
        public void RunSQLInTransaction(params string[] sql)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                try
                {
                    foreach (string text in sql)
                        using (SqlCommand command = new SqlCommand(text, connection, transaction))
                            command.ExecuteNonQuery();
                    // Commits only after every statement has run; with no statements an empty
                    // transaction is committed.
                    transaction.Commit();
                }
                catch
                {
                    // Any failure rolls back every statement run so far, then rethrows the
                    // original exception unchanged.
                    transaction.Rollback();
                    throw;
                }
            }
        }

        public DataSet RunSQLReturnDS(string sql)
        {
            return Fill(CreateCommand(sql, CommandType.Text, null));
        }

        public DataTable RunSQLReturnDataTable(string sql)
        {
            return RunSQLReturnDS(sql).Tables[0];
        }

        public SqlDataReader RunSQLReturnDR(string sql)
        {
            return Read(CreateCommand(sql, CommandType.Text, null));
        }
    }
}
