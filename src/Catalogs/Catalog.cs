/*
 * Loads catalog page rows once and turns them into one index message for each rank from 1 to
 * MaxRank, so requests are answered from a prebuilt cache. Initialize must run before InitCache,
 * which reads the loaded table, and GetIndex reads only the cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Catalogs
{
    internal class Catalog
    {
        private const uint MaxRank = 7;
        private DataTable Pages;
        private Dictionary<uint, ServerMessage> IndexCache = new Dictionary<uint, ServerMessage>();

        internal void Initialize(DatabaseClient dbClient)
        {
            Pages = dbClient.query_read("SELECT * FROM catalog_pages ORDER BY parent_id, order_num, id");
        }

        internal void InitCache()
        {
            Dictionary<uint, ServerMessage> Cache = new Dictionary<uint, ServerMessage>();

            // A page is listed for every rank at or above its min_rank. A page with min_rank 3
            // appears in the messages for ranks 3 through 7.
            for (uint Rank = 1; Rank <= MaxRank; Rank++)
            {
                List<DataRow> Visible = new List<DataRow>();

                foreach (DataRow Page in Pages.Rows)
                {
                    if (Convert.ToUInt32(Page["min_rank"]) <= Rank)
                        Visible.Add(Page);
                }

                ServerMessage Index = new ServerMessage(126);
                Index.AppendInt32(Visible.Count);

                foreach (DataRow Page in Visible)
                {
                    Index.AppendInt32(Convert.ToInt32(Page["id"]));
                    Index.AppendInt32(Convert.ToInt32(Page["parent_id"]));
                    Index.AppendStringWithBreak((string)Page["caption"]);
                }

                Cache[Rank] = Index;
            }

            // The finished dictionary replaces the old one in a single assignment, so GetIndex
            // never sees a half-built cache.
            IndexCache = Cache;
        }

        internal ServerMessage GetIndex(uint Rank)
        {
            // Ranks outside the range are clamped: rank 0 gets the rank-1 index and rank 12 gets
            // the rank-7 one. Every caller with the same clamped rank receives the same message
            // object.
            return IndexCache[Math.Clamp(Rank, 1, MaxRank)];
        }
    }
}
