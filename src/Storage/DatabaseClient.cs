/*
 * Wraps one open MySQL connection with a single reused command; every query method sets
 * CommandText on that command and runs it. Parameters from AddParamWithValue stay on the command
 * for every later query from the same client. Dispose closes both and reports back to the manager.
 */
using System;
using System.Data;
using MySqlConnector;

namespace Dallatro.Storage
{
    internal class DatabaseClient : IDisposable
    {
        private readonly DatabaseManager Manager;
        private readonly MySqlConnection Connection;
        private readonly MySqlCommand Command;

        internal DatabaseClient(DatabaseManager Manager, MySqlConnection Connection)
        {
            this.Manager = Manager;
            this.Connection = Connection;
            Command = Connection.CreateCommand();
        }

        internal void AddParamWithValue(string Name, object Value)
        {
            // Added parameters are never cleared here, so they apply to every later query on this
            // client.
            Command.Parameters.AddWithValue(Name, Value);
        }

        internal void query(string Query)
        {
            Command.CommandText = Query;
            Command.ExecuteNonQuery();
        }

        internal DataTable query_read(string Query)
        {
            Command.CommandText = Query;
            DataTable Table = new DataTable();

            using (MySqlDataReader Reader = Command.ExecuteReader())
            {
                Table.Load(Reader);
            }

            return Table;
        }

        internal DataRow query_assoc(string Query)
        {
            DataTable Table = query_read(Query);
            return Table.Rows.Count > 0 ? Table.Rows[0] : null;
        }

        internal string query_string(string Query)
        {
            Command.CommandText = Query;
            object Result = Command.ExecuteScalar();
            // No row and a NULL value both give null.
            return Result == null || Result is DBNull ? null : Result.ToString();
        }

        internal int ReadInt32(string Query)
        {
            string Result = query_string(Query);
            // A null result gives 0, so a missing value reads the same as zero.
            return Result == null ? 0 : Convert.ToInt32(Result);
        }

        public void Dispose()
        {
            Command.Dispose();
            Connection.Dispose();
            // Lowers the manager's open count after the connection is released.
            Manager.ClientClosed();
        }
    }
}
