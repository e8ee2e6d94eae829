using System;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Users
{
    internal class BanManager
    {
        internal static double UnixNow()
        {
            return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
        }

        internal string GetBanReason(string Username, string Address)
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("username", Username);
                dbClient.AddParamWithValue("address", Address);
                dbClient.AddParamWithValue("now", UnixNow());
                return dbClient.query_string("SELECT reason FROM bans WHERE ((bantype = 'user' AND value = @username) OR (bantype = 'ip' AND value = @address)) AND expire > @now ORDER BY expire DESC LIMIT 1");
            }
        }
    }
}
