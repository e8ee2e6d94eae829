/*
 * Loads the shared game data at startup and hands out the managers that message handlers and items
 * use. The constructor reads fuse ranks, furniture definitions, rooms and catalog pages through
 * one database connection, then builds the catalog index cache from the loaded pages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dallatro.HabboHotel.Catalogs;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Items;
using Dallatro.HabboHotel.RoomBots;
using Dallatro.HabboHotel.Rooms;
using Dallatro.HabboHotel.Users;
using Dallatro.HabboHotel.Wired;
using Dallatro.Storage;

namespace Dallatro
{
    internal class Game
    {
        private readonly GameClientManager ClientManager;
        private readonly BanManager BanManager;
        private readonly RoomManager RoomManager;
        private readonly BotManager BotManager;
        private readonly Catalog Catalog = new Catalog();
        private readonly WiredFunctions WiredFunctions = new WiredFunctions();
        private readonly Dictionary<uint, Item> Items = new Dictionary<uint, Item>();
        private readonly Dictionary<string, uint> Fuses = new Dictionary<string, uint>();

        internal Game()
        {
            ClientManager = new GameClientManager();
            BanManager = new BanManager();

            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                foreach (DataRow Row in dbClient.query_read("SELECT fuse, rank FROM fuserights").Rows)
                    Fuses[(string)Row["fuse"]] = Convert.ToUInt32(Row["rank"]);

                foreach (DataRow Row in dbClient.query_read("SELECT * FROM furniture").Rows)
                    Items[Convert.ToUInt32(Row["id"])] = new Item(Row);

                RoomManager = new RoomManager(dbClient);
                Catalog.Initialize(dbClient);
            }

            BotManager = new BotManager();
            // Runs after the connection is released because it only reads the page table that
            // Catalog.Initialize loaded.
            Catalog.InitCache();
        }

        internal bool HasFuse(uint Rank, string Fuse)
        {
            uint Needed;
            // An unknown fuse grants nothing. Otherwise any rank at or above the stored one
            // passes: with a stored rank of 5, rank 5 passes and rank 4 fails.
            return Fuses.TryGetValue(Fuse, out Needed) && Rank >= Needed;
        }

        internal Item GetItem(uint Id)
        {
            // Throws KeyNotFoundException for an id that has no furniture row.
            return Items[Id];
        }

        internal RoomManager GetRoomManager()
        {
            return RoomManager;
        }

        internal BotManager GetBotManager()
        {
            return BotManager;
        }

        internal WiredFunctions GetWiredFunctions()
        {
            return WiredFunctions;
        }

        internal Catalog GetCatalog()
        {
            return Catalog;
        }

        internal GameClientManager GetClientManager()
        {
            return ClientManager;
        }

        internal BanManager GetBanManager()
        {
            return BanManager;
        }
    }
}
