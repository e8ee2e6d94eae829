/*
 * End-to-end checks of chat commands against a running server. Each test logs players in over real
 * connections, sends a command as chat packet 52, and asserts on the packets each player receives
 * and on database rows. Being in the "server" collection makes xunit run these tests one after
 * another with the collection's other classes, not in parallel. The shutdown test starts its own
 * server on another port so that the shared one keeps running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Dallatro.StandIn;
using Xunit;

namespace Dallatro.Tests
{
    [Collection("server")]
    public class CommandTests
    {
        /// <summary>
        /// Commands are chat lines starting with a colon. A command the sender may not use comes
        /// back to the room as ordinary chat, packet 24, which several tests assert.
        /// </summary>
        private static void Chat(Player Player, string Text)
        {
            Player.Connection.Send(52, Text);
        }

        // The next body of that id containing Part; the packets before it are dropped.
        private static string Next(Player Player, int Id, string Part = "", int Timeout = 5000)
        {
            return Hotel.Next(Player, Id, Body => Body.Contains(Part), Timeout);
        }

        // A player's messages are handled in order: its chat coming back means its commands are done.
        private static void Sync(Player Player)
        {
            Chat(Player, "sync");
            Assert.NotNull(Next(Player, 24, "sync\u0002"));
        }

        private static void Expect(Player Player, int Id, string Text)
        {
            Assert.Equal(Text + "\u0002", Next(Player, Id));
        }

        /// <summary>
        /// Column is pasted into the SQL text, so a reserved word must be quoted, as "`rank`" is in
        /// the giverank test.
        /// </summary>
        private static int Field(Player Player, string Column)
        {
            return Db.Int("SELECT " + Column + " FROM users WHERE id = @p0", Player.Id);
        }

        /// <summary>
        /// Returns the owner, who is already inside the new room; the room id comes back through
        /// RoomId.
        /// </summary>
        private static Player Host(int Rank, out uint RoomId)
        {
            Player Owner = Hotel.Login(Rank);
            RoomId = Hotel.Room(Owner);
            Hotel.Enter(RoomId, Rank, Owner);
            return Owner;
        }

        [Fact]
        public void GivedrinkAndEffectsShowToTheRoom()
        {
            // Both virtual ids are read once from the guest's view and are then expected in
            // packets the owner receives too.
            Player Owner = Host(6, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            int OwnerVid = Hotel.VirtualId(Guest, Owner);
            int GuestVid = Hotel.VirtualId(Guest, Guest);

            // Packet 482 reaches both room members with the guest's virtual id and drink 5.
            Chat(Owner, ":givedrink " + Guest.Name + " 5");
            Assert.Equal(Hotel.VL(GuestVid, 5), Next(Guest, 482));
            Assert.Equal(Hotel.VL(GuestVid, 5), Next(Owner, 482));

            // The effect shows on the sender: packet 485, as built by ShowEffect, carries the
            // owner's id and 12 to everyone in the room, including the guest.
            Chat(Owner, ":enable 12");
            Assert.Equal(Hotel.VL(OwnerVid, 12), Next(Guest, 485));
            Chat(Owner, ":effect " + Guest.Name + " 7");
            Assert.Equal(Hotel.VL(GuestVid, 7), Next(Guest, 485));

            // Without an id, only the sender gets a notice.
            Chat(Owner, ":enable");
            Expect(Owner, 161, "Please specify an effect ID to enable.");
            // A rank-1 user's ":enable 3" comes back to the owner as plain chat instead of acting.
            Chat(Guest, ":enable 3");
            Expect(Owner, 24, Hotel.VL(GuestVid) + ":enable 3");
        }

        [Fact]
        public void ShutdownByRankSevenIsLoggedAndStopsTheServer()
        {
            // A separate server process on another port, so shutting it down leaves the shared
            // server up. The finally kills it if an assertion fails before it exits.
            int Port = TestServer.Port + 2;
            Process Server = TestServer.Start(Port);

            try
            {
                Player Owner = Hotel.User(7);
                Owner.Connection = Hotel.Connect(Owner.Ticket, Port);
                Assert.NotNull(Owner.Connection.WaitFor(3));
                Owner.Connection.Send(391, (int)Hotel.Room(Owner), "");
                // Packet 34 after the room request means the owner is inside before the command is
                // sent.
                Assert.NotNull(Owner.Connection.WaitFor(34));

                Chat(Owner, ":shutdown");
                // The process must exit within 10 s with code 0, after which the client's socket
                // closes and the request line is found in criticalexceptions.log next to the test
                // binaries.
                Assert.True(Server.WaitForExit(10000));
                Assert.Equal(0, Server.ExitCode);
                Assert.True(Owner.Connection.WaitClosed());
                Assert.Contains("User '" + Owner.Name + "' sent a request to shutdown the server", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "criticalexceptions.log")));
            }
            finally
            {
                if (!Server.HasExited)
                    Server.Kill();
            }
        }

        [Fact]
        public void AddPetCommandsSetThePetType()
        {
            Player Owner = Host(1, out _);
            // Parallel arrays: pet i starts with type 0, and Commands[i] must set it to Types[i].
            // For example, "addhorse pet0" sets type 13, and "addluv pet9" sets type 20.
            string[] Commands = { "addhorse", "addpigeon", "addgood", "addmonkey", "addmonster", "addplant", "addbunny", "addevil", "adddep", "addluv" };
            int[] Types = { 13, 22, 21, 14, 15, 16, 17, 18, 19, 20 };

            for (int i = 0; i < Commands.Length; i++)
            {
                Db.Scalar("INSERT INTO user_pets (user_id, name, type) VALUES (@p0, @p1, 0)", Owner.Id, "pet" + i);
                Chat(Owner, ":" + Commands[i] + " pet" + i);
            }

            // All ten type changes are done once the sync chat returns, so the database reads
            // below see them.
            Sync(Owner);

            for (int i = 0; i < Commands.Length; i++)
                Assert.Equal(Types[i], Db.Int("SELECT type FROM user_pets WHERE user_id = @p0 AND name = @p1", Owner.Id, "pet" + i));
        }

        [Fact]
        public void SayMakesTheTargetChatAndDisconnectClosesIt()
        {
            Player Owner = Host(7, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            int GuestVid = Hotel.VirtualId(Guest, Guest);

            // A rank-7 ":say" makes the named guest speak, so both players see chat from GuestVid.
            Chat(Owner, ":say " + Guest.Name + " hello there");
            Expect(Owner, 24, Hotel.VL(GuestVid) + "hello there");
            Expect(Guest, 24, Hotel.VL(GuestVid) + "hello there");

            Player Plain = Host(1, out uint PlainRoom);
            Player Visitor = Hotel.Enter(PlainRoom);
            // The same command from a rank-1 owner produces no such chat for the visitor within
            // 1000 ms.
            Chat(Plain, ":say " + Visitor.Name + " not my words");
            Assert.Null(Next(Visitor, 24, "not my words", 1000));

            // Disconnecting closes the guest's socket, sends the owner packet 29 with the guest's
            // id, and leaves users.online at 0.
            Chat(Owner, ":disconnect " + Guest.Name);
            Assert.True(Guest.Connection.WaitClosed());
            Assert.Equal(Hotel.VL(GuestVid), Next(Owner, 29));
            Assert.Equal(0, Field(Guest, "online"));
        }

        [Fact]
        public void SethomeForEveryoneAndGiverankDisconnects()
        {
            Player Owner = Host(7, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            Player Offline = Hotel.User(1);

            try
            {
                // Users who are offline or who already entered the room get RoomId, and so does
                // one created after the command. This means the column's default changes too,
                // which the finally resets to 0 for later tests.
                Chat(Owner, ":sethome " + RoomId);
                Expect(Owner, 161, RoomId + " is now homeroom!!");
                Assert.Equal((int)RoomId, Field(Offline, "home_room"));
                Assert.Equal((int)RoomId, Field(Guest, "home_room"));
                Assert.Equal((int)RoomId, Field(Hotel.User(1), "home_room"));
            }
            finally
            {
                Db.Scalar("ALTER TABLE users MODIFY home_room int(10) UNSIGNED NOT NULL DEFAULT 0");
            }

            // The reply reads "ranked5 !" exactly as written. The guest's connection is closed and
            // the new rank is stored.
            Chat(Owner, ":giverank " + Guest.Name + " 5");
            Expect(Owner, 161, Guest.Name + " is now ranked5 !");
            Assert.True(Guest.Connection.WaitClosed());
            Assert.Equal(5, Field(Guest, "`rank`"));
        }

        [Fact]
        public void UnloadSendsEveryoneOutAndTheRoomReloads()
        {
            Player Owner = Host(1, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);

            // Both members receive packet 18 when the room unloads.
            Chat(Owner, ":unload");
            Assert.NotNull(Next(Owner, 18));
            Assert.NotNull(Next(Guest, 18));

            // The lamp is added to the database only after the unload. Clear drops older packets
            // so that the first item in the new packet 32 being Lamp proves the room was loaded
            // again from the database.
            uint Lamp = Hotel.RoomItem(RoomId, "lamp_basic", 5, 5);
            Owner.Connection.Clear();
            Hotel.Enter(RoomId, 1, Owner);
            Assert.StartsWith(Hotel.VL(1) + Lamp + "\u0002", Next(Owner, 32));
        }

        [Fact]
        public void DisablediagonalTogglesDiagonalSteps()
        {
            Player Owner = Host(1, out _);

            // With diagonal steps off, walking from 0,0 to 2,2 takes four straight steps, x first:
            // (1,0), (1,1), (2,1), (2,2).
            Chat(Owner, ":disablediagonal");
            Sync(Owner);
            Owner.Connection.Send(75, 2, 2);
            Assert.Equal(new List<string> { "/mv 1,0,0/\u0002", "/mv 1,1,0/\u0002", "/mv 2,1,0/\u0002", "/mv 2,2,0/\u0002" }, Hotel.Walk(Owner));

            // Toggling again restores diagonal steps, so the way back to 0,0 takes two steps
            // through (1,1).
            Chat(Owner, ":disablediagonal");
            Sync(Owner);
            Owner.Connection.Send(75, 0, 0);
            Assert.Equal(new List<string> { "/mv 1,1,0/\u0002", "/mv 0,0,0/\u0002" }, Hotel.Walk(Owner));
        }

        [Fact]
        public void SetmaxSavesUsersMaxAndUnloadsTheRoom()
        {
            Player Owner = Host(1, out uint RoomId);

            // The limit for this rank is 100, so 200 is refused with packet 139.
            Chat(Owner, ":setmax 200");
            Expect(Owner, 139, "You do not have authorization to raise max users to above 100.");
            // A value of 1 is accepted: the room unloads (packet 18) and users_max is stored.
            Chat(Owner, ":setmax 1");
            Assert.NotNull(Next(Owner, 18));
            Assert.Equal(1, Db.Int("SELECT users_max FROM rooms WHERE id = @p0", RoomId));

            // The owner takes the single place, so the late player's entry request gets packet 224
            // with value 1 instead of the room.
            Hotel.Enter(RoomId, 1, Owner);
            Player Late = Hotel.Login(1);
            Late.Connection.Send(391, (int)RoomId, "");
            Assert.Equal(Hotel.VL(1), Next(Late, 224));
        }

        [Fact]
        public void PushAndPullMoveTheNeighbour()
        {
            Player Staff = Host(5, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            int StaffVid = Hotel.VirtualId(Guest, Staff);
            // The guest walks to (1,1) while the staff member stays at the entry tile (0,0); users
            // enter at 0,0, as the roominfo test shows.
            Guest.Connection.Send(75, 1, 1);
            Assert.Equal(new List<string> { "/mv 1,1,0/\u0002" }, Hotel.Walk(Guest));

            // The push moves the guest one tile from (1,1) to (2,1). The chat text is expected
            // with its spacing exactly as written.
            Chat(Staff, ":push " + Guest.Name);
            Expect(Guest, 24, Hotel.VL(StaffVid) + "*pushes*" + Guest.Name + " *");
            Assert.Equal(new List<string> { "/mv 2,1,0/\u0002" }, Hotel.Walk(Guest));

            // The guest walks back to (1,1) first, so the pull moves them to (0,1).
            Guest.Connection.Send(75, 1, 1);
            Hotel.Walk(Guest);
            Chat(Staff, ":pull " + Guest.Name);
            Expect(Guest, 24, Hotel.VL(StaffVid) + "*pulls " + Guest.Name + " *");
            Assert.Equal(new List<string> { "/mv 0,1,0/\u0002" }, Hotel.Walk(Guest));
        }

        [Fact]
        public void InventoryVoucherAndBotsReload()
        {
            Player Admin = Host(7, out _);
            uint Lamp = Hotel.Item(Admin, "lamp_basic");

            // The inventory is reread from the database and sent as packet 140: count 1, the
            // lamp's id, sprite 1001, then extra data "0", in the order SendInventory writes them.
            Chat(Admin, ":update_inventory");
            Expect(Admin, 140, Hotel.VL(1, (int)Lamp, 1001) + "0");

            string Code = "v" + Admin.Name;
            Chat(Admin, ":voucher 50 " + Code);
            Sync(Admin);
            // The voucher row must hold value 50 and type credits, read as one comma-joined
            // string.
            Assert.Equal("50,credits", Db.Str("SELECT CONCAT_WS(',', value, type) FROM credit_vouchers WHERE code = @p0", Code));

            uint BotRoom = Hotel.Room(Admin);
            string Bot = "bot" + Code;
            // The bot row is inserted directly at (3,3). After the reload and a re-entry with
            // older packets cleared, the room's user list (packet 28) names the bot.
            Db.Scalar("INSERT INTO bots (room_id, name, look, x, y) VALUES (@p0, @p1, 'hd-180-1', 3, 3)", BotRoom, Bot);
            Chat(Admin, ":update_bots");
            Sync(Admin);
            Admin.Connection.Clear();
            Hotel.Enter(BotRoom, 7, Admin);
            Assert.Contains(Bot, Next(Admin, 28));
        }

        [Fact]
        public void CatalogueIndexByRankAndReload()
        {
            Player Guest = Hotel.Login(1);
            Player Mod = Host(5, out _);
            Player Admin = Host(7, out _);
            // The four pages every rank sees; a rank-1 index holds these four, and a rank-5 index
            // adds Staff (id 5) between Furniture and the sub pages.
            string Base = Hotel.VL(1, -1) + "Frontpage\u0002" + Hotel.VL(2, -1) + "Furniture\u0002";
            string Sub = Hotel.VL(3, 2) + "Wired\u0002" + Hotel.VL(4, 2) + "Freeze\u0002";

            Guest.Connection.Send(101);
            Assert.Equal(Hotel.VL(4) + Base + Sub, Next(Guest, 126));
            Mod.Connection.Send(101);
            Assert.Equal(Hotel.VL(5) + Base + Hotel.VL(5, -1) + "Staff\u0002" + Sub, Next(Mod, 126));

            // Rank 5 may not reload the catalogue; the reply is packet 810.
            Chat(Mod, ":update_catalogue");
            Expect(Mod, 810, Hotel.VL(1) + "Due to an unexplained error, the catalogue was not updated!");

            try
            {
                // Page 99, open to rank 1, is written before an admin reload. The guest gets an
                // empty packet 441, and its next index holds five pages with Fresh where Staff sat
                // for the moderator. The finally deletes the page even if an assertion fails.
                Db.Scalar("REPLACE INTO catalog_pages (id, parent_id, caption, min_rank, order_num) VALUES (99, -1, 'Fresh', 1, 9)");
                Chat(Admin, ":update_catalogue");
                Assert.Equal("", Next(Guest, 441));
                Guest.Connection.Send(101);
                Assert.Equal(Hotel.VL(5) + Base + Hotel.VL(99, -1) + "Fresh\u0002" + Sub, Next(Guest, 126));
            }
            finally
            {
                Db.Scalar("DELETE FROM catalog_pages WHERE id = 99");
            }

            // ":update_catalog" and ":refresh_catalogue" also reload. After the first, the guest
            // is back to four pages because page 99 was deleted.
            Chat(Admin, ":update_catalog");
            Assert.Equal("", Next(Mod, 441));
            Guest.Connection.Send(101);
            Assert.Equal(Hotel.VL(4) + Base + Sub, Next(Guest, 126));
            Chat(Admin, ":refresh_catalogue");
            Assert.Equal("", Next(Guest, 441));
        }

        [Fact]
        public void SummonAndFollowMoveUsersBetweenRooms()
        {
            Player Admin = Host(6, out uint Here);
            Player Target = Host(1, out uint There);
            Player Mod = Hotel.Enter(There, 5);
            // Clearing drops room packets from setup so that only those caused by the summon are
            // matched.
            Admin.Connection.Clear();
            Target.Connection.Clear();

            Chat(Admin, ":summon " + Target.Name);
            // The target is sent to the admin's room (packet 69 with model_a and Here). Each of
            // them sees the other in a user list, and the moderator left behind sees the target
            // leave (29).
            Assert.Equal("model_a\u0002" + Hotel.VL((int)Here), Next(Target, 69));
            Assert.Contains(Admin.Name, Next(Target, 28));
            Assert.Contains(Target.Name, Next(Admin, 28));
            Assert.NotNull(Next(Mod, 29));

            Mod.Connection.Clear();
            // Following puts the moderator into the target's new room, Here.
            Chat(Mod, ":follow " + Target.Name);
            Assert.Equal("model_a\u0002" + Hotel.VL((int)Here), Next(Mod, 69));
            Assert.Contains(Mod.Name, Next(Admin, 28));
        }

        [Fact]
        public void CoordsAndOverride()
        {
            uint RoomId = Hotel.Room(Hotel.User(1));
            // The room's owner never logs in. The table stands next to the entry tile at (1,0).
            Hotel.RoomItem(RoomId, "table_basic", 1, 0);
            Player Guest = Hotel.Enter(RoomId);
            Player Mod = Hotel.Enter(RoomId, 5);
            int GuestVid = Hotel.VirtualId(Guest, Guest);

            // On the free entry tile, the moderator sees Z 0 and sqState 1. The guest's ":coords"
            // only comes back as chat.
            Chat(Mod, ":coords");
            Expect(Mod, 139, "X: 0 - Y: 0 - Z: 0 - Rot: 2, sqState: 1");
            Chat(Guest, ":coords");
            Expect(Mod, 24, Hotel.VL(GuestVid) + ":coords");

            // The table tile is refused at first, so no step is reported.
            Mod.Connection.Send(75, 1, 0);
            Assert.Empty(Hotel.Walk(Mod));
            Chat(Mod, ":override");
            Expect(Mod, 139, "Walking override enabled.");
            Mod.Connection.Send(75, 1, 0);
            // With the override on, the step onto the table succeeds at Z 1, and the tile there
            // reports sqState 0.
            Assert.Equal(new List<string> { "/mv 1,0,1/\u0002" }, Hotel.Walk(Mod));
            Chat(Mod, ":coords");
            Expect(Mod, 139, "X: 1 - Y: 0 - Z: 1 - Rot: 2, sqState: 0");
            Chat(Mod, ":override");
            Expect(Mod, 139, "Walking override disabled.");
        }

        [Fact]
        public void CoinsMasscreditsGlobalcreditsAndPixels()
        {
            // Users start with 100 credits. 25 more makes 125, sent as packet 6 with "125.0" as
            // UpdateCreditsBalance formats it.
            Player Admin = Host(7, out _);
            Player Target = Hotel.Login(1);
            Player Offline = Hotel.User(1);

            Chat(Admin, ":coins " + Target.Name + " 25");
            Expect(Target, 6, "125.0");
            Expect(Target, 161, Admin.Name + " has awarded you 25 credits!");
            Expect(Admin, 139, "Credit balance updated successfully.");
            Assert.Equal(125, Field(Target, "credits"));
            // A non-numeric amount is refused and nothing changes.
            Chat(Admin, ":coins " + Target.Name + " x");
            Expect(Admin, 139, "Please send a valid amount of credits.");

            // masscredits reaches only online users: the target goes to 135, while the offline
            // user keeps 100.
            Chat(Admin, ":masscredits 10");
            Expect(Target, 6, "135.0");
            Sync(Admin);
            Assert.Equal(135, Field(Target, "credits"));
            Assert.Equal(100, Field(Offline, "credits"));

            // globalcredits also reaches offline rows: the offline user goes from 100 to 105, and
            // the target from 135 to 140.
            Chat(Admin, ":globalcredits 5");
            Expect(Target, 6, "140.0");
            Sync(Admin);
            Assert.Equal(105, Field(Offline, "credits"));
            Assert.Equal(140, Field(Target, "credits"));

            // Packet 438 carries the new pixel total of 30, and activity_points in the database
            // holds the same 30.
            Chat(Admin, ":pixels " + Target.Name + " 30");
            Assert.Equal(Hotel.VL(30), Next(Target, 438));
            Expect(Target, 161, Admin.Name + " has awarded you 30 Pixels!");
            Expect(Admin, 139, "Pixels balance updated successfully.");
            Assert.Equal(30, Field(Target, "activity_points"));
        }

        [Fact]
        public void PollAndMimicReachTheRoom()
        {
            Player Admin = Host(6, out uint RoomId);
            Player Guest = Hotel.User(1);
            // Look and gender are set before connecting, because the user object reads them from
            // the users row when it is loaded.
            Db.Scalar("UPDATE users SET look = 'hr-100.hd-600-1', gender = 'F' WHERE id = @p0", Guest.Id);
            Guest.Connection = Hotel.Connect(Guest.Ticket);
            Assert.NotNull(Guest.Connection.WaitFor(3));
            Hotel.Enter(RoomId, 1, Guest);
            int AdminVid = Hotel.VirtualId(Guest, Admin);

            // Both room members receive the same fixed poll: the question followed by five
            // answers.
            Chat(Admin, ":poll Do you like it?");
            string Poll = "Do you like it?\u0002" + Hotel.VL(5, 133333) + "Dallatro Good\u0002" + Hotel.VL(2) + "Very Good\u0002" + Hotel.VL(3) + "Good\u0002" + Hotel.VL(4) + "Bad\u0002" + Hotel.VL(5) + "Very Bad\u0002" + Hotel.VL(6) + "No Help At All\u0002";
            Assert.Equal(Poll, Next(Guest, 79));
            Assert.Equal(Poll, Next(Admin, 79));

            Chat(Admin, ":mimic " + Guest.Name);
            // The admin takes the guest's look, and the gender goes out as lower-case "f" although
            // it is stored as "F".
            Expect(Guest, 266, Hotel.VL(AdminVid) + "hr-100.hd-600-1\u0002f\u0002");
            Expect(Admin, 139, "You now look like " + Guest.Name + " :)");
        }

        [Fact]
        public void HotelAlertsReachEveryoneOnline()
        {
            Player Admin = Host(6, out _);
            // Idle is online but in no room and still receives hotel-wide alerts (808).
            Player Idle = Hotel.Login(1);

            Chat(Admin, ":ha Hello all");
            Expect(Idle, 808, "Notice from Hotel Management\u0002Hello all\r\n-" + Admin.Name + "");
            Chat(Admin, ":hotelalert Big news");
            Expect(Idle, 808, "Notice from Hotel Management\u0002Big news\r\n-" + Admin.Name + "");
            // ":sm" signs the alert "Hotel Staff" instead of the sender's name.
            Chat(Admin, ":sm Staff says hi");
            Expect(Idle, 808, "Notice from Hotel Management\u0002Staff says hi\r\n-Hotel Staff");
            Chat(Admin, ":hal http://x.y Read this");
            Expect(Idle, 161, "Notice from Hotel Management:\r\n  Read this\r\n-" + Admin.Name + "\u0002http://x.y");
        }

        [Fact]
        public void FreezeAndRoommute()
        {
            Player Admin = Host(6, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            int GuestVid = Hotel.VirtualId(Guest, Guest);

            // A frozen guest's walk request gives no move status within 1000 ms.
            Chat(Admin, ":freeze " + Guest.Name);
            Sync(Admin);
            Guest.Connection.Send(75, 3, 0);
            Assert.Null(Next(Guest, 34, "mv", 1000));
            // The second ":freeze" unfreezes. No new walk is sent, so the goal requested while
            // frozen is walked: three steps along x.
            Chat(Admin, ":freeze " + Guest.Name);
            Assert.Equal(new List<string> { "/mv 1,0,0/\u0002", "/mv 2,0,0/\u0002", "/mv 3,0,0/\u0002" }, Hotel.Walk(Guest));

            // roommute toggles: the guest's chat is withheld from the admin, then relayed again
            // after the second toggle.
            Chat(Admin, ":roommute");
            Sync(Admin);
            Chat(Guest, "psst");
            Assert.Null(Next(Admin, 24, "psst", 1000));
            Chat(Admin, ":roommute");
            Sync(Admin);
            Chat(Guest, "psst again");
            Expect(Admin, 24, Hotel.VL(GuestVid) + "psst again");
        }

        [Fact]
        public void SetspeedDrivesTheRoller()
        {
            Player Admin = Hotel.Login(6);
            uint RoomId = Hotel.Room(Admin);
            Hotel.RoomItem(RoomId, "roller", 1, 0, "0", 2);
            Hotel.Enter(RoomId, 6, Admin);
            int Vid = Hotel.VirtualId(Admin, Admin);

            // A non-numeric speed is refused.
            Chat(Admin, ":setspeed x");
            Expect(Admin, 139, "Numbers only!");
            // At speed 0, the admin steps onto the roller at height 0.5, and no status packet
            // follows for 2500 ms because the roller does not move them.
            Chat(Admin, ":setspeed 0");
            Sync(Admin);
            Admin.Connection.Send(75, 1, 0);
            Assert.Equal(new List<string> { "/mv 1,0,0.5/\u0002" }, Hotel.Walk(Admin));
            Assert.Null(Next(Admin, 34, "", 2500));

            // At speed 1, a status packet for the admin arrives within 1500 ms.
            Chat(Admin, ":setspeed 1");
            Assert.Equal(Hotel.VL(1, Vid, 2, 0) + "0\u0002" + Hotel.VL(2) + "//\u0002", Next(Admin, 34, "", 1500));
        }

        [Fact]
        public void GivebadgeRoombadgeMassbadge()
        {
            Player Admin = Host(7, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            Player Idle = Hotel.Login(1);

            // Packet 229 lists every badge the user holds, so the guest's count grows from 1 to 3
            // as the three commands add to it.
            Chat(Admin, ":givebadge " + Guest.Name + " ADM");
            Expect(Guest, 229, Hotel.VL(1) + "ADM");
            // roombadge reaches everyone in the room; the admin, who had no badges, gets a list of
            // 1.
            Chat(Admin, ":roombadge RMB");
            Expect(Guest, 229, Hotel.VL(2) + "ADM\u0002RMB");
            Expect(Admin, 229, Hotel.VL(1) + "RMB");
            // massbadge also reaches Idle, who is online outside the room.
            Chat(Admin, ":massbadge MSS");
            Expect(Idle, 229, Hotel.VL(1) + "MSS");
            Expect(Guest, 229, Hotel.VL(3) + "ADM\u0002RMB\u0002MSS");
            Sync(Admin);

            // After the sync, the guest's rows, sorted, are ADM, MSS and RMB, and Idle holds only
            // MSS.
            Assert.Equal("ADM,MSS,RMB", Db.Str("SELECT GROUP_CONCAT(badge_id ORDER BY badge_id) FROM user_badges WHERE user_id = @p0", Guest.Id));
            Assert.Equal("MSS", Db.Str("SELECT GROUP_CONCAT(badge_id) FROM user_badges WHERE user_id = @p0", Idle.Id));
        }

        [Fact]
        public void UserinfoForOnlineAndOfflineUsers()
        {
            Player Admin = Host(6, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            Player Offline = Hotel.User(1);
            string Caption = Db.Str("SELECT caption FROM rooms WHERE id = @p0", RoomId);

            Chat(Admin, ":userinfo " + Guest.Name);
            // An online user's reply includes a block for the visited room, with its owner,
            // caption and "2/25" users.
            Expect(Admin, 139, "User information for user: " + Guest.Name + ":\rRank: 1 \rUser online: True \rUserID: " + Guest.Id + " \rVisiting room: " + RoomId + " \rUser motto:  \rUser credits: 100 \rUser muted: False\r\r\r - ROOM INFORMATION FOR ROOMID: " + RoomId + " - \rOwner: " + Admin.Name + "\rRoom name: " + Caption + "\rUsers in room: 2/25");
            Chat(Admin, ":userinfo " + Offline.Name);
            // An offline user's reply shows room 0 and ends with no room block.
            Expect(Admin, 139, "User information for user: " + Offline.Name + ":\rRank: 1 \rUser online: False \rUserID: " + Offline.Id + " \rVisiting room: 0 \rUser motto:  \rUser credits: 100 \rUser muted: False\r\r\r");
            Chat(Admin, ":userinfo nobody");
            Expect(Admin, 139, "Unable to find user nobody");
        }

        [Fact]
        public void InvisibleHidesTheUserOnEntry()
        {
            Player Owner = Host(1, out uint RoomId);
            Player Mod = Hotel.Enter(RoomId, 5);
            Owner.Connection.Clear();

            Chat(Mod, ":invisible");
            Expect(Mod, 139, "Invisible mode enabled. Reload the room to apply changes.");
            Hotel.Enter(RoomId, 5, Mod);
            Assert.NotNull(Next(Owner, 29));
            Assert.Null(Next(Owner, 28, "", 1000));

            Chat(Mod, ":invisible");
            Expect(Mod, 139, "Invisible mode disabled. Reload the room to apply changes.");
            Hotel.Enter(RoomId, 5, Mod);
            Assert.Contains(Mod.Name, Next(Owner, 28));
        }

        [Fact]
        public void BanAndSuperbanRefuseLoginAfter()
        {
            Player Mod = Host(5, out uint RoomId);
            Player Target = Hotel.Enter(RoomId);
            Player Admin = Hotel.Enter(RoomId, 6);

            // A ban of 3600 seconds sends the reason in packet 35 and closes the socket. The bans
            // row keeps the reason and the moderator's name.
            Chat(Mod, ":ban " + Target.Name + " 3600 spamming the room");
            Expect(Target, 35, "spamming the room");
            Assert.True(Target.Connection.WaitClosed());
            Assert.Equal("spamming the room," + Mod.Name, Db.Str("SELECT CONCAT_WS(',', reason, added_by) FROM bans WHERE bantype = 'user' AND value = @p0", Target.Name));
            // The 3590–3601 range allows for seconds passing between the ban and the query.
            Assert.InRange(Db.Int("SELECT ROUND(expire - UNIX_TIMESTAMP()) FROM bans WHERE value = @p0", Target.Name), 3590, 3601);
            // A new login with the same ticket is refused with the same reason.
            HotelConnection Again = Hotel.Connect(Target.Ticket);
            Assert.Equal("spamming the room\u0002", Again.WaitFor(35).Body);
            Assert.True(Again.WaitClosed());

            // Rank 5 may not ban a rank-6 user.
            Chat(Mod, ":ban " + Admin.Name + " 3600 no");
            Expect(Mod, 139, "You are not allowed to ban that user.");

            Player Other = Hotel.Enter(RoomId);
            Chat(Admin, ":superban " + Other.Name + " bad words");
            Expect(Other, 35, "bad words");
            Assert.True(Other.Connection.WaitClosed());
            // A superban's expiry lies more than 359,990,000 seconds ahead, about 11.4 years.
            Assert.Equal(1, Db.Int("SELECT expire > UNIX_TIMESTAMP() + 359990000 FROM bans WHERE value = @p0", Other.Name));
            Assert.Equal("bad words\u0002", Hotel.Connect(Other.Ticket).WaitFor(35).Body);

            Player Guest = Hotel.Enter(RoomId);
            // A rank-1 ":ban" only comes back as chat.
            Chat(Guest, ":ban " + Mod.Name);
            Expect(Mod, 24, Hotel.VL(Hotel.VirtualId(Guest, Guest)) + ":ban " + Mod.Name + "");
        }

        [Fact]
        public void RoomkickRoomalertAndAlert()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            Hotel.Bot(RoomId);
            Hotel.Enter(RoomId, 1, Owner);
            Player Mod = Hotel.Enter(RoomId, 5);
            Player Admin = Hotel.Enter(RoomId, 6);
            Player Boss = Hotel.Enter(RoomId, 7);

            // The room alert reaches every user in the room as packet 161; the room also holds a
            // bot.
            Chat(Admin, ":roomalert Hello room");
            foreach (Player Player in new Player[] { Owner, Mod, Admin, Boss })
                Expect(Player, 161, "Hello room");
            // An alert arrives as packet 139 when sent by rank 6, but as 161 when sent by rank 5.
            Chat(Admin, ":alert " + Owner.Name + " Hi you");
            Expect(Owner, 139, "Hi you");
            Chat(Mod, ":alert " + Owner.Name + " Psst");
            Expect(Owner, 161, "Psst");
            Chat(Mod, ":alert nobody x");
            Expect(Mod, 139, "Could not find user: nobody");

            // The room kick sends rank-1 and rank-5 users out (18) with the given reason, while
            // rank 7 stays.
            Chat(Admin, ":roomkick Go away");
            Expect(Owner, 139, "You have been kicked by an moderator: Go away");
            Assert.NotNull(Next(Owner, 18));
            Assert.NotNull(Next(Mod, 18));
            Assert.Null(Next(Boss, 18, "", 1000));

            Hotel.Enter(RoomId, 1, Owner);
            // Without a reason, the kicked user gets packet 18 and the default notice.
            Chat(Admin, ":roomkick");
            Assert.NotNull(Next(Owner, 18));
            Expect(Owner, 161, "You have been kicked out of the room.");
        }

        [Fact]
        public void MuteUnmuteKickSoftkick()
        {
            Player Mod = Host(5, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            Player Peer = Hotel.Enter(RoomId, 5);
            int GuestVid = Hotel.VirtualId(Guest, Guest);

            // The notice comes from Habbo.Mute. A muted user's chat is answered with "You are
            // muted." and is not relayed.
            Chat(Mod, ":mute " + Guest.Name);
            Expect(Guest, 161, "You have been muted by a moderator.");
            Chat(Guest, "can you hear me");
            Expect(Guest, 161, "You are muted.");
            Assert.Null(Next(Mod, 24, "can you hear me", 1000));
            // Rank 5 may not mute another rank-5 user.
            Chat(Mod, ":mute " + Peer.Name);
            Expect(Mod, 139, "You are not allowed to (un)mute that user.");
            Chat(Mod, ":unmute " + Guest.Name);
            Expect(Guest, 161, "You have been unmuted.");
            Chat(Guest, "back again");
            Expect(Mod, 24, Hotel.VL(GuestVid) + "back again");

            Chat(Mod, ":kick nobody");
            Expect(Mod, 139, "Could not find user: nobody");
            // A kick with a reason sends the guest out (18) with the reason, and the moderator
            // sees packet 29 for the guest.
            Chat(Mod, ":kick " + Guest.Name + " too loud");
            Assert.NotNull(Next(Guest, 18));
            Expect(Guest, 139, "A moderator has kicked you from the room for the following reason: too loud");
            Assert.Equal(Hotel.VL(GuestVid), Next(Mod, 29));
            // A second kick fails because the guest is no longer in a room.
            Chat(Mod, ":kick " + Guest.Name);
            Expect(Mod, 139, "That user is not in a room and can not be kicked.");

            Hotel.Enter(RoomId, 1, Guest);
            // A soft kick sends the guest out with a notice that gives no reason.
            Chat(Mod, ":softkick " + Guest.Name);
            Assert.NotNull(Next(Guest, 18));
            Expect(Guest, 139, "A moderator has kicked you from the room.");
        }

        [Fact]
        public void EmptyClearsAnInventory()
        {
            Player Admin = Host(7, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            Player Offline = Hotel.User(1);
            Hotel.Item(Guest, "lamp_basic");
            Hotel.Item(Guest, "table_basic");
            Hotel.Item(Offline, "lamp_basic");

            // For an online user, ClearItems resends an empty list (count 0) and the reply
            // mentions the cache. The command also comes back to the room as chat.
            Chat(Admin, ":empty " + Guest.Name);
            Assert.Equal(Hotel.VL(0), Next(Guest, 140));
            Expect(Admin, 139, "Inventory cleared! (Database and cache)");
            Assert.EndsWith(":empty " + Guest.Name + "\u0002", Next(Admin, 24));
            Assert.Equal(0, Db.Int("SELECT COUNT(*) FROM user_items WHERE user_id = @p0", Guest.Id));

            // For an offline user, only the rows are deleted, and the reply is the shorter text.
            Chat(Admin, ":empty " + Offline.Name);
            Expect(Admin, 139, "Inventory cleared!");
            Assert.Equal(0, Db.Int("SELECT COUNT(*) FROM user_items WHERE user_id = @p0", Offline.Id));

            Hotel.Item(Admin, "lamp_basic");
            // A rank-1 ":empty" only comes back as chat, and the admin keeps the lamp.
            Chat(Guest, ":empty " + Admin.Name);
            Assert.EndsWith(":empty " + Admin.Name + "\u0002", Next(Admin, 24));
            Assert.Equal(1, Db.Int("SELECT COUNT(*) FROM user_items WHERE user_id = @p0", Admin.Id));
        }

        [Fact]
        public void CommandsAndInformation()
        {
            Player Guest = Host(1, out _);
            Player Mod = Host(5, out _);
            Player Admin = Host(7, out _);

            // ":commands", ":cmds" and ":cmd" all list commands by rank. The rank-1 list starts
            // with the who's-online line and ends with the enable and empty lines.
            Chat(Guest, ":commands");
            string Everyone = Next(Guest, 810);
            Assert.StartsWith(Hotel.VL(1) + "Your commands:\r:whoson/:whosonline/:online - Who is Online?\r", Everyone);
            Assert.EndsWith(":enable <EffectID> - Enables an effect:empty - Empty inventory (Less Pets)\u0002", Everyone);
            // Rank 5 sees the ban line but not ":ha".
            Chat(Mod, ":cmds");
            string Staff = Next(Mod, 810);
            Assert.Contains(":ban <Usuario> <tiempo> <razón>\r", Staff);
            Assert.DoesNotContain(":ha <Message>", Staff);
            // Rank 7 starts with ":update_catalogue", includes ":ha", and ends with the whole
            // rank-1 list from ":whoson" onward.
            Chat(Admin, ":cmd");
            string All = Next(Admin, 810);
            Assert.StartsWith(Hotel.VL(1) + "Your commands:\r:update_catalogue\r", All);
            Assert.Contains(":ha <Message>\r", All);
            Assert.EndsWith(Everyone.Substring(Everyone.IndexOf(":whoson")), All);

            Chat(Guest, ":information");
            // A new rank-1 user shows 100 credits, 0 pixels and 0 respect.
            Expect(Guest, 139, "Your Habbo name is: " + Guest.Name + "\r\ryou have 100 credits\r\ryou have 0 pixels\r\rYour current rank is 1\r\rand you haves 0 respect(s)\r\r");
        }

        [Fact]
        public void AboutRoominfoWhosonline()
        {
            Player Owner = Host(1, out uint RoomId);
            Player Guest = Hotel.Enter(RoomId);
            int OwnerVid = Hotel.VirtualId(Guest, Owner);
            int GuestVid = Hotel.VirtualId(Guest, Guest);

            // All five aliases give the same 139 text. Only its start and end are checked, because
            // the middle holds the server time.
            foreach (string Alias in new string[] { "about", "stats", "server", "info", "details" })
            {
                Chat(Guest, ":" + Alias);
                string About = Next(Guest, 139);
                Assert.StartsWith("Fonix Emulator 3.0\r\r\rServer status:Time Server: ", About);
                    Assert.EndsWith("Powered by Northbeam Labs\rLicensed to: Dallatro\u0002", About);
            }

            Chat(Guest, ":roominfo");
            // Both users stand at 0,0,0, with room ids 0 and 1 in the order they entered.
            Expect(Guest, 161, "UserID/name: " + Owner.Id + " RoomUID: 0 PrivateID: " + OwnerVid + " IsBot:False X: 0 Y: 0 Z: 0 \r\rUserID/name: " + Guest.Id + " RoomUID: 1 PrivateID: " + GuestVid + " IsBot:False X: 0 Y: 0 Z: 0 \r\r");

            foreach (string Alias in new string[] { "whosonline", "online" })
            {
                Chat(Owner, ":" + Alias);
                string Online = Next(Owner, 161);
                Assert.StartsWith("Users online (", Online);
                Assert.Contains("\r" + Owner.Name + "\r", Online);
                Assert.Contains("\r" + Guest.Name + "\r", Online);
            }

            // An empty list means none of the guest's commands came back as chat.
            Assert.Empty(Guest.Connection.All(24));
        }
    }
}
