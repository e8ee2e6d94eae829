/*
 * Builds a MySQL connection string once and opens a new connection on each GetClient call. It
 * counts the clients still open, and each client's Dispose lowers the count.
 */
using System.Threading;
using MySqlConnector;

namespace Dallatro.Storage
{
    internal class DatabaseManager
    {
        private readonly string ConnectionString;
        private int OpenClients;

        internal DatabaseManager(string Host, uint Port, string Username, string Password, string Database)
        {
            MySqlConnectionStringBuilder Builder = new MySqlConnectionStringBuilder();
            Builder.Server = Host;
            Builder.Port = Port;
            Builder.UserID = Username;
            Builder.Password = Password;
            Builder.Database = Database;
            Builder.CharacterSet = "utf8mb4";
            Builder.AllowUserVariables = true;
            ConnectionString = Builder.ConnectionString;

            // Runs a trivial query at construction, so a bad host or bad credentials throw here
            // rather than on first use.
            using (DatabaseClient dbClient = GetClient())
            {
                dbClient.query("SELECT 1");
            }
        }

        internal int ConnectionCount
        {
            get { return OpenClients; }
        }

        internal DatabaseClient GetClient()
        {
            MySqlConnection Connection = new MySqlConnection(ConnectionString);
            Connection.Open();
            // Counted only after Open succeeds, so a failed connect leaves the count unchanged.
            Interlocked.Increment(ref OpenClients);
            return new DatabaseClient(this, Connection);
        }

        internal void ClientClosed()
        {
            Interlocked.Decrement(ref OpenClients);
        }
    }
}
