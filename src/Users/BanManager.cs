/*
 * Writes bans with an expiry in Unix seconds and looks up the reason for any still-active ban on a
 * username or address. The login path uses the lookup, and BanUser also ejects the client at once.
 */
using System;
using Dallatro.HabboHotel.GameClients;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Users
{
    internal class BanManager
    {
        internal static double UnixNow()
        {
            // Fractional seconds since the Unix epoch, in UTC.
            return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
        }

        internal void BanUser(GameClient Client, string Moderator, double LengthSeconds, string Reason, bool IpBan)
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("bantype", IpBan ? "ip" : "user");
                dbClient.AddParamWithValue("value", IpBan ? Client.RemoteAddress : Client.GetHabbo().Username);
                dbClient.AddParamWithValue("reason", Reason);
                // The expiry is absolute: a length of 3600 at time 1000 stores 4600, and a lookup
                // at 4600 or later no longer matches.
                dbClient.AddParamWithValue("expire", UnixNow() + LengthSeconds);
                dbClient.AddParamWithValue("added_by", Moderator);
                dbClient.query("INSERT INTO bans (bantype, value, reason, expire, added_by) VALUES (@bantype, @value, @reason, @expire, @added_by)");
            }

            // Same message shape as the login rejection, with the reason as one string, followed
            // by a disconnect.
            ServerMessage Message = new ServerMessage(35);
            Message.AppendStringWithBreak(Reason);
            Client.SendMessage(Message);
            Client.Disconnect();
        }

        internal string GetBanReason(string Username, string Address)
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("username", Username);
                dbClient.AddParamWithValue("address", Address);
                dbClient.AddParamWithValue("now", UnixNow());
                // Among matching unexpired bans, the one that expires last is chosen; null when
                // there is none.
                return dbClient.query_string("SELECT reason FROM bans WHERE ((bantype = 'user' AND value = @username) OR (bantype = 'ip' AND value = @address)) AND expire > @now ORDER BY expire DESC LIMIT 1");
            }
        }
    }
}
