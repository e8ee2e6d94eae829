/*
 * Starts and stops the server and holds the process-wide configuration, database manager, game and
 * random source, which other code reaches through the static getters. Initialize must run first:
 * it reads the config, builds the database manager from it, builds the game, clears every user's
 * online flag and then starts listening.
 */
using System;
using System.IO;
using System.Text;
using Dallatro.Core;
using Dallatro.Storage;

namespace Dallatro
{
    internal static class FonixEnvironment
    {
        private static ConfigurationData Configuration;
        private static DatabaseManager DatabaseManager;
        private static Game Game;
        private static readonly Random Randomizer = new Random();

        internal static DateTime ServerStarted;

        internal static void Main(string[] args)
        {
            Initialize(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "config.conf"));
            // The acceptor and client reader threads are background threads, so this endless sleep
            // is what keeps the process running.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        internal static void Initialize(string configPath)
        {
            ServerStarted = DateTime.Now;
            Console.WriteLine("Dallatro server starting...");

            try
            {
                // Configuration is loaded first because the database manager and the listener read
                // their settings from it. A missing key throws and ends in the catch below.
                Configuration = new ConfigurationData(configPath);

                DatabaseManager = new DatabaseManager(GetConfig().data["db.hostname"], uint.Parse(GetConfig().data["db.port"]), GetConfig().data["db.username"], GetConfig().data["db.password"], GetConfig().data["db.name"]);

                // Game's constructor reads from the database through GetDatabase, so it must
                // follow the DatabaseManager assignment.
                Game = new Game();

                using (DatabaseClient dbClient = GetDatabase().GetClient())
                {
                    dbClient.query("UPDATE users SET online = '0'");
                }

                Game.GetClientManager().StartListening(GetConfig().data["game.tcp.bindip"], int.Parse(GetConfig().data["game.tcp.port"]));
                Console.WriteLine("Listening on " + GetConfig().data["game.tcp.bindip"] + ":" + GetConfig().data["game.tcp.port"]);
            }
            catch (Exception e)
            {
                // Any startup failure, including a bad config path or a port that does not parse,
                // is logged and ends the process with exit code 1.
                Logging.LogCriticalException("Could not start the server: " + e.Message);
                Environment.Exit(1);
            }
        }

        internal static ConfigurationData GetConfig()
        {
            return Configuration;
        }

        internal static DatabaseManager GetDatabase()
        {
            return DatabaseManager;
        }

        internal static Game GetGame()
        {
            return Game;
        }

        internal static int GetRandomNumber(int Min, int Max)
        {
            // Random is not thread-safe, so calls from different client threads are serialized.
            // Max is exclusive, as in Random.Next.
            lock (Randomizer)
            {
                return Randomizer.Next(Min, Max);
            }
        }

        /// <summary>
        /// Replaces the characters with codes 1, 2, 3 and 9 with spaces and leaves all other text
        /// unchanged.
        /// </summary>
        internal static string FilterInjectionChars(string Input)
        {
            StringBuilder Filtered = new StringBuilder(Input);
            Filtered.Replace(Convert.ToChar(1), ' ');
            Filtered.Replace(Convert.ToChar(2), ' ');
            Filtered.Replace(Convert.ToChar(3), ' ');
            Filtered.Replace(Convert.ToChar(9), ' ');
            return Filtered.ToString();
        }

        internal static void PreformShutDown()
        {
            Console.WriteLine("Shutting down...");
            Game.GetClientManager().StopListening();
            Game.GetClientManager().DisconnectAll();

            using (DatabaseClient dbClient = GetDatabase().GetClient())
            {
                dbClient.query("UPDATE users SET online = '0'");
            }

            Environment.Exit(0);
        }
    }
}
