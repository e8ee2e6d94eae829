/*
 * Checks server startup and ticket login against the shared database. The first test marks a user
 * online and starts a second server on the next port. It expects startup to have reset the flag to
 * "0" and a login there to get packet 3. The second test tracks the online flag through login and
 * disconnect. It then expects an unknown ticket to be closed with no packets, an active ban to
 * send its reason as packet 35 and close, and an expired ban to be let in.
 */
using System.Diagnostics;
using Dallatro.StandIn;
using Xunit;

namespace Dallatro.Tests
{
    [Collection("server")]
    public class ServerTests
    {
        [Fact]
        public void StartReadsConfigOpensDatabaseAndListens()
        {
            Player Stale = Hotel.User(1);
            Db.Scalar("UPDATE users SET online = '1' WHERE id = @p0", Stale.Id);
            // The next port keeps it apart from the collection's server already on Port.
            Process Server = TestServer.Start(TestServer.Port + 1);

            try
            {
                Assert.Equal("0", Db.Str("SELECT online FROM users WHERE id = @p0", Stale.Id));
                HotelConnection Connection = Hotel.Connect(Stale.Ticket, TestServer.Port + 1);
                Assert.NotNull(Connection.WaitFor(3));
            }
            finally
            {
                Server.Kill();
            }
        }

        [Fact]
        public void LoginByTicketRefusesUnknownAndBanned()
        {
            Player Good = Hotel.Login(1);
            Assert.Equal("1", Db.Str("SELECT online FROM users WHERE id = @p0", Good.Id));
            Good.Connection.Dispose();
            // Gives the server time to handle the closed socket before the flag is read.
            System.Threading.Thread.Sleep(500);
            Assert.Equal("0", Db.Str("SELECT online FROM users WHERE id = @p0", Good.Id));

            HotelConnection Unknown = Hotel.Connect("no-such-ticket");
            Assert.True(Unknown.WaitClosed());
            Assert.Empty(Unknown.All(3));

            Player Banned = Hotel.User(1);
            Db.Scalar("INSERT INTO bans (bantype, value, reason, expire, added_by) VALUES ('user', @p0, 'cheating', UNIX_TIMESTAMP() + 3600, 'carol')", Banned.Name);
            HotelConnection Refused = Hotel.Connect(Banned.Ticket);
            Assert.Equal("cheating\u0002", Refused.WaitFor(35).Body);
            Assert.True(Refused.WaitClosed());

            Player Expired = Hotel.User(1);
            // The expiry lies ten seconds in the past, so this ban must not block the login.
            Db.Scalar("INSERT INTO bans (bantype, value, reason, expire, added_by) VALUES ('user', @p0, 'old', UNIX_TIMESTAMP() - 10, 'carol')", Expired.Name);
            Assert.NotNull(Hotel.Connect(Expired.Ticket).WaitFor(3));
        }
    }
}
