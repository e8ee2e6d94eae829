/*
 * Accepts TCP connections on a background thread and keeps the list of live clients; a client
 * counts as logged in once it has a Habbo. Lookups and broadcasts work on a copy of the logged-in
 * clients taken under the lock. A failed send can disconnect a client and remove it from the list,
 * and this can happen during those loops without changing the collection being iterated.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dallatro.Messages;

namespace Dallatro.HabboHotel.GameClients
{
    internal class GameClientManager
    {
        private readonly List<GameClient> Clients = new List<GameClient>();
        private TcpListener Listener;

        internal void StartListening(string BindIp, int Port)
        {
            Listener = new TcpListener(IPAddress.Parse(BindIp), Port);
            Listener.Start();

            Thread Acceptor = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // AcceptSocket blocks. When StopListening stops the listener, the call
                        // throws and the thread ends through the empty catch.
                        GameClient Client = new GameClient(Listener.AcceptSocket());

                        lock (Clients)
                        {
                            // The client is listed before its reader starts, so a Disconnect
                            // coming from that reader always finds the client to remove.
                            Clients.Add(Client);
                        }

                        Client.StartConnection();
                    }
                }
                catch (Exception) { }
            });
            Acceptor.IsBackground = true;
            Acceptor.Start();
        }

        internal void StopListening()
        {
            Listener.Stop();
        }

        internal void RemoveClient(GameClient Client)
        {
            lock (Clients)
            {
                Clients.Remove(Client);
            }
        }

        internal List<GameClient> GetLoggedInClients()
        {
            List<GameClient> LoggedIn = new List<GameClient>();

            lock (Clients)
            {
                foreach (GameClient Client in Clients)
                {
                    if (Client.GetHabbo() != null)
                        LoggedIn.Add(Client);
                }
            }

            return LoggedIn;
        }

        /// <summary>
        /// Counts only logged-in clients, not raw connections.
        /// </summary>
        internal int ClientCount
        {
            get { return GetLoggedInClients().Count; }
        }

        internal GameClient GetClientByHabbo(string Username)
        {
            foreach (GameClient Client in GetLoggedInClients())
            {
                // Usernames match case-insensitively. The first match is returned, or null when
                // nobody matches.
                if (string.Equals(Client.GetHabbo().Username, Username, StringComparison.OrdinalIgnoreCase))
                    return Client;
            }

            return null;
        }

        internal GameClient GetClientByHabbo(uint HabboId)
        {
            foreach (GameClient Client in GetLoggedInClients())
            {
                if (Client.GetHabbo().Id == HabboId)
                    return Client;
            }

            return null;
        }

        internal void BroadcastMessage(ServerMessage Message)
        {
            // Every client receives the same ServerMessage instance.
            foreach (GameClient Client in GetLoggedInClients())
                Client.SendMessage(Message);
        }

        internal void GiveAllOnlineCredits(int Amount)
        {
            foreach (GameClient Client in GetLoggedInClients())
            {
                // The balance is changed in memory first and then passed to UpdateCreditsBalance
                // for each client.
                Client.GetHabbo().Credits += Amount;
                Client.GetHabbo().UpdateCreditsBalance();
            }
        }

        internal void GiveAllOnlineBadge(string Badge)
        {
            foreach (GameClient Client in GetLoggedInClients())
                Client.GetHabbo().GetBadgeComponent().GiveBadge(Badge, true);
        }

        internal void DisconnectAll()
        {
            List<GameClient> All;

            lock (Clients)
            {
                // Disconnect calls RemoveClient, so the loop must run over a copy. Iterating
                // Clients itself would fail as soon as the first client removed itself.
                All = new List<GameClient>(Clients);
            }

            foreach (GameClient Client in All)
                Client.Disconnect();
        }
    }
}
