/*
 * Logs a session in by its auth ticket. It finds the user row, rejects the session when there is
 * no row or an active ban matches, then marks the user online and attaches it to the session.
 * GetHabboViaUsername loads a user by name without any session.
 */
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Users.Authenticator
{
    internal static class Authenticator
    {
        internal static void TryLogin(GameClient Session, string Ticket)
        {
            DataRow Row;

            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("ticket", Ticket);
                // An empty ticket skips the query and is treated as no match.
                Row = Ticket.Length > 0 ? dbClient.query_assoc("SELECT * FROM users WHERE auth_ticket = @ticket LIMIT 1") : null;
            }

            if (Row == null)
            {
                Session.Disconnect();
                return;
            }

            Habbo User = new Habbo(Row);
            // A ban matches either the username or the session's remote address.
            string BanReason = FonixEnvironment.GetGame().GetBanManager().GetBanReason(User.Username, Session.RemoteAddress);

            if (BanReason != null)
            {
                ServerMessage Banned = new ServerMessage(35);
                Banned.AppendStringWithBreak(BanReason);
                Session.SendMessage(Banned);
                Session.Disconnect();
                return;
            }

            // The online flag is written only after the ban check passes, and before the session
            // gets its user.
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("id", User.Id);
                dbClient.query("UPDATE users SET online = '1' WHERE id = @id");
            }

            Session.SetHabbo(User);
            Session.SendMessage(new ServerMessage(3));
        }

        internal static Habbo GetHabboViaUsername(string Username)
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("username", Username);
                DataRow Row = dbClient.query_assoc("SELECT * FROM users WHERE username = @username LIMIT 1");
                // Null when no user has that name.
                return Row == null ? null : new Habbo(Row);
            }
        }
    }
}
