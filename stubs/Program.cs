using System;
using System.Threading;

namespace Dallatro.StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs -- <host> <port> <ticket>");
                return 2;
            }
            HotelConnection connection = new HotelConnection(args[0], int.Parse(args[1]));
            connection.OnPacket = p => Console.WriteLine(p.Id + " " + p.Body.Replace("\u0002", "|").Replace("\r", "\\r"));
            Thread watcher = new Thread(() =>
            {
                while (!connection.WaitClosed(60000))
                {
                }
                Console.WriteLine("closed");
                Environment.Exit(0);
            });
            watcher.IsBackground = true;
            watcher.Start();
            connection.Send(415, args[2]);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Run(connection, line.Trim());
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.Error.WriteLine("bad command: " + line);
                }
            }
            Thread.Sleep(1000);
            return 0;
        }

        private static void Run(HotelConnection connection, string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "": break;
                case "room": connection.Send(391, int.Parse(words[0]), ""); break;
                case "say": connection.Send(52, rest); break;
                case "shout": connection.Send(55, rest); break;
                case "walk": connection.Send(75, int.Parse(words[0]), int.Parse(words[1])); break;
                case "place": connection.Send(90, string.Join(" ", words)); break;
                case "use": connection.Send(392, int.Parse(words[0]), int.Parse(words[1])); break;
                case "catalog": connection.Send(101); break;
                case "wait": Thread.Sleep(int.Parse(words[0])); break;
                default:
                    Console.Error.WriteLine("unknown command: " + command);
                    break;
            }
        }
    }
}
