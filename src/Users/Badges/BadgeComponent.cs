/*
 * Keeps a user's badge codes in memory, loaded from the database when the component is created.
 * GiveBadge adds a code, optionally stores it, and sends the whole list to the user's client if
 * they are online.
 */
using System.Collections.Generic;
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Users.Badges
{
    internal class BadgeComponent
    {
        private readonly Habbo Habbo;
        private readonly List<string> Badges = new List<string>();

        internal BadgeComponent(Habbo Habbo)
        {
            this.Habbo = Habbo;

            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("user_id", Habbo.Id);

                foreach (DataRow Row in dbClient.query_read("SELECT badge_id FROM user_badges WHERE user_id = @user_id").Rows)
                    Badges.Add((string)Row["badge_id"]);
            }
        }

        internal void GiveBadge(string Badge, bool InDatabase)
        {
            lock (Badges)
            {
                // A badge already held returns early, with no insert and no message.
                if (Badges.Contains(Badge))
                    return;

                Badges.Add(Badge);
            }

            // With InDatabase false, the badge exists only in memory and is gone the next time
            // badges are loaded.
            if (InDatabase)
            {
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                {
                    dbClient.AddParamWithValue("user_id", Habbo.Id);
                    dbClient.AddParamWithValue("badge", Badge);
                    dbClient.query("INSERT INTO user_badges (user_id, badge_id) VALUES (@user_id, @badge)");
                }
            }

            GameClient Client = Habbo.GetClient();

            if (Client == null)
                return;

            // The full list is sent, not just the new badge; the lock keeps the count and the
            // entries in step.
            ServerMessage Message = new ServerMessage(229);

            lock (Badges)
            {
                Message.AppendInt32(Badges.Count);

                foreach (string Held in Badges)
                    Message.AppendStringWithBreak(Held);
            }

            Client.SendMessage(Message);
        }
    }
}
