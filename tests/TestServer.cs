/*
 * Supports the tests with one shared running server and direct database access. ServerCollection
 * gives every class in the "server" collection one TestServer, which starts the server process and
 * kills it at the end. Parallelization is off assembly-wide, so only one test at a time uses the
 * server and database. Config is read once from config.conf and feeds the ports and Db's
 * connection string. Hotel creates users, rooms and items through Db, then logs in, enters rooms
 * and reads packets through HotelConnection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Dallatro.StandIn;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dallatro.Tests
{
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<TestServer>
    {
    }

    public class TestServer : IDisposable
    {
        /// <summary>
        /// Static initializers run in text order, so Config is filled before Port parses its
        /// game.tcp.port entry.
        /// </summary>
        public static readonly Dictionary<string, string> Config = ReadConfig();
        public static int Port = int.Parse(Config["game.tcp.port"]);
        private readonly Process Server;

        public TestServer()
        {
            Server = Start(Port);
        }

        /// <summary>
        /// Splits each line at its first '=', so "a=b=c" gives key "a" and value "b=c". Nothing is
        /// trimmed. Lines starting with '#' or having no key are skipped, and a repeated key keeps
        /// its last value.
        /// </summary>
        private static Dictionary<string, string> ReadConfig()
        {
            Dictionary<string, string> Values = new Dictionary<string, string>();

            foreach (string Line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "config.conf")))
            {
                int Separator = Line.IndexOf('=');

                if (!Line.StartsWith("#") && Separator > 0)
                    Values[Line.Substring(0, Separator)] = Line.Substring(Separator + 1);
            }

            return Values;
        }

        /// <summary>
        /// Writes Config to a temp file named after the port, with game.tcp.port replaced by Port,
        /// and runs the server's dll on it. It then tries a TCP connect up to 100 times, 200 ms
        /// apart, and returns the process on the first success. It throws after the last failure.
        /// </summary>
        public static Process Start(int Port)
        {
            string ConfigPath = Path.Combine(Path.GetTempPath(), "dallatro-" + Port + ".conf");
            List<string> Lines = new List<string>();

            foreach (KeyValuePair<string, string> Pair in Config)
                Lines.Add(Pair.Key + "=" + (Pair.Key == "game.tcp.port" ? Port.ToString() : Pair.Value));

            File.WriteAllLines(ConfigPath, Lines);
            ProcessStartInfo Info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Dallatro.dll") + "\" \"" + ConfigPath + "\"");
            Info.RedirectStandardOutput = true;
            Process Server = Process.Start(Info);
            // Redirected output is read and dropped continuously, because an unread pipe can fill
            // and stall the child.
            Server.OutputDataReceived += (sender, e) => { };
            Server.BeginOutputReadLine();

            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (TcpClient Probe = new TcpClient(Config["game.tcp.bindip"], Port))
                    {
                        return Server;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }

            throw new Exception("The server did not start listening on " + Port);
        }

        public void Dispose()
        {
            Server.Kill();
        }
    }

    public static class Db
    {
        private static string ConnectionString = "Server=" + TestServer.Config["db.hostname"] + ";Port=" + TestServer.Config["db.port"] + ";User ID=" + TestServer.Config["db.username"] + ";Password=" + TestServer.Config["db.password"] + ";Database=" + TestServer.Config["db.name"];

        public static object Scalar(string Sql, params object[] Args)
        {
            using (MySqlConnection Connection = new MySqlConnection(ConnectionString))
            {
                Connection.Open();
                MySqlCommand Command = new MySqlCommand(Sql, Connection);

                for (int i = 0; i < Args.Length; i++)
                    Command.Parameters.AddWithValue("@p" + i, Args[i]);

                object Value = Command.ExecuteScalar();
                return Sql.StartsWith("INSERT") ? Command.LastInsertedId : Value;
            }
        }

        public static string Str(string Sql, params object[] Args)
        {
            object Value = Scalar(Sql, Args);
            return Value == null || Value is DBNull ? null : Value.ToString();
        }

        /// <summary>
        /// Convert.ToInt32 turns a null result, such as no matching row, into 0.
        /// </summary>
        public static int Int(string Sql, params object[] Args)
        {
            return Convert.ToInt32(Scalar(Sql, Args));
        }
    }

    public class Player
    {
        public uint Id;
        public string Name;
        public string Ticket;
        public HotelConnection Connection;
    }

    public static class Hotel
    {
        private static int Counter;

        /// <summary>
        /// The name is "u" plus 10 hex digits of a new Guid and the ticket is "t-" plus that name,
        /// so each call makes a distinct user.
        /// </summary>
        public static Player User(int Rank)
        {
            Player Player = new Player();
            Player.Name = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Player.Ticket = "t-" + Player.Name;
            Player.Id = (uint)Db.Int("INSERT INTO users (username, `rank`, credits, auth_ticket) VALUES (@p0, @p1, 100, @p2)", Player.Name, Rank, Player.Ticket);
            return Player;
        }

        public static uint Room(Player Owner, int UsersMax = 25)
        {
            return (uint)Db.Int("INSERT INTO rooms (caption, owner, model_name, users_max) VALUES (@p0, @p1, 'model_a', @p2)", "Room " + (++Counter), Owner.Name, UsersMax);
        }

        public static uint Item(Player Owner, string Furni, string ExtraData = "0")
        {
            return (uint)Db.Int("INSERT INTO user_items (user_id, base_item, extra_data) SELECT @p0, id, @p2 FROM furniture WHERE item_name = @p1", Owner.Id, Furni, ExtraData);
        }

        public static uint RoomItem(uint RoomId, string Furni, int X, int Y, string ExtraData = "0", int Rot = 0)
        {
            // Takes an id from user_items' auto-increment counter through a placeholder row that
            // is deleted at once. That id is then used for the room_items row.
            uint Id = (uint)Db.Int("INSERT INTO user_items (user_id, base_item, extra_data) VALUES (0, 0, '')");
            Db.Scalar("DELETE FROM user_items WHERE id = @p0", Id);
            Db.Scalar("INSERT INTO room_items (id, room_id, base_item, extra_data, x, y, rot) SELECT @p0, @p1, id, @p2, @p3, @p4, @p5 FROM furniture WHERE item_name = @p6", Id, RoomId, ExtraData, X, Y, Rot, Furni);
            return Id;
        }

        // A bot in the room from its next load on: a sysadmin reloads the bots.
        public static void Bot(uint RoomId)
        {
            Db.Scalar("INSERT INTO bots (room_id, name, look, x, y) VALUES (@p0, 'Frank', 'hd-180-1', 9, 0)", RoomId);
            Player Sysadmin = Login(7);
            Enter(Room(Sysadmin), 7, Sysadmin);
            // The "sync" message after the command serves as a marker: the helper returns only
            // once a packet 24 ending in it arrives.
            Sysadmin.Connection.Send(52, ":update_bots");
            Sysadmin.Connection.Send(52, "sync");
            Assert.NotNull(Next(Sysadmin, 24, Body => Body.EndsWith("sync\u0002")));
            Sysadmin.Connection.Dispose();
        }

        public static HotelConnection Connect(string Ticket, int Port = 0)
        {
            // Port 0 means the collection server's port. Packet 415 goes out at once, and callers
            // decide what to wait for.
            HotelConnection Connection = new HotelConnection(TestServer.Config["game.tcp.bindip"], Port == 0 ? TestServer.Port : Port);
            Connection.Send(415, Ticket);
            return Connection;
        }

        public static Player Login(int Rank)
        {
            Player Player = User(Rank);
            Player.Connection = Connect(Player.Ticket);
            Assert.NotNull(Player.Connection.WaitFor(3));
            return Player;
        }

        public static Player Enter(uint RoomId, int Rank = 1, Player Player = null)
        {
            // Reuses the given player, otherwise logs in a new user of that rank. It sends the
            // room id with an empty string and then waits for packet 34.
            Player = Player ?? Login(Rank);
            Player.Connection.Send(391, (int)RoomId, "");
            Assert.NotNull(Player.Connection.WaitFor(34));
            return Player;
        }

        public static string Next(Player Player, int Id, Func<string, bool> Wanted, int Timeout = 5000)
        {
            // Waits for packets with this id until a body passes Wanted. A null from WaitFor ends
            // the search with null.
            for (HotelConnection.Packet Packet = Player.Connection.WaitFor(Id, Timeout); Packet != null; Packet = Player.Connection.WaitFor(Id, Timeout))
            {
                if (Wanted(Packet.Body))
                    return Packet.Body;
            }

            return null;
        }

        public static List<string> Walk(Player Player)
        {
            List<string> Steps = new List<string>();

            for (string Status = Next(Player, 34, Body => true); Status != null && !Status.EndsWith("//\u0002"); Status = Next(Player, 34, Body => true))
                Steps.Add(Status.Substring(Status.IndexOf("/mv ")));

            return Steps;
        }

        public static string VL(params int[] Values)
        {
            string Encoded = "";

            foreach (int Value in Values)
                Encoded += HotelConnection.EncodeVL64(Value);

            return Encoded;
        }

        /// <summary>
        /// Searches the observer's packet 28s for an entry named like Target and returns its
        /// virtual id, or -1 if none matches. Entries have a fixed layout after a count, so every
        /// field of a non-matching entry must still be read to keep Pos on the next entry.
        /// </summary>
        public static int VirtualId(Player Observer, Player Target)
        {
            foreach (HotelConnection.Packet Packet in Observer.Connection.All(28))
            {
                int Pos = 0;
                int Count = HotelConnection.DecodeVL64(Packet.Body, ref Pos);

                for (int i = 0; i < Count; i++)
                {
                    int Id = HotelConnection.DecodeVL64(Packet.Body, ref Pos);
                    string Name = HotelConnection.ReadString(Packet.Body, ref Pos);
                    HotelConnection.ReadString(Packet.Body, ref Pos);
                    HotelConnection.ReadString(Packet.Body, ref Pos);
                    int VirtualId = HotelConnection.DecodeVL64(Packet.Body, ref Pos);

                    if (Name == Target.Name)
                        return VirtualId;

                    HotelConnection.DecodeVL64(Packet.Body, ref Pos);
                    HotelConnection.DecodeVL64(Packet.Body, ref Pos);
                    HotelConnection.ReadString(Packet.Body, ref Pos);
                    HotelConnection.DecodeVL64(Packet.Body, ref Pos);
                    HotelConnection.DecodeVL64(Packet.Body, ref Pos);
                    HotelConnection.ReadString(Packet.Body, ref Pos);
                }
            }

            return -1;
        }
    }
}
