/*
 * Reads the whole bots table into memory once, when constructed. GetBotsForRoom then filters those
 * cached rows, so rows added later only appear after LoadBots runs again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.RoomBots
{
    internal class BotManager
    {
        private DataTable Bots;

        internal BotManager()
        {
            LoadBots();
        }

        internal void LoadBots()
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                Bots = dbClient.query_read("SELECT * FROM bots");
            }
        }

        internal List<DataRow> GetBotsForRoom(uint RoomId)
        {
            List<DataRow> RoomBots = new List<DataRow>();

            foreach (DataRow Row in Bots.Rows)
            {
                // Scans every cached bot on each call, with no index by room.
                if (Convert.ToUInt32(Row["room_id"]) == RoomId)
                    RoomBots.Add(Row);
            }

            return RoomBots;
        }
    }
}
