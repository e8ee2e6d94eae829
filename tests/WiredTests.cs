/*
 * Exercises wired furni end to end. Each test seeds a room directly in the database, placing wired
 * items with RoomItem and storing their settings with Settings. It then logs in, enters the room
 * and checks the packets sent back, and sometimes the stored rows. One test opens the setup dialog
 * of every wired name, with and without a settings row, and compares exact bodies. The others each
 * pair a trigger with an action and check its effect: a whisper, a toggled lamp, moved furni or a
 * teleported user.
 */
using System.Collections.Generic;
using Dallatro.StandIn;
using Xunit;

namespace Dallatro.Tests
{
    [Collection("server")]
    public class WiredTests
    {
        /// <summary>
        /// The ten names starting "wf_trg_" are expected to answer with dialog packet 650 and the
        /// rest with 651.
        /// </summary>
        private static readonly string[] Names = { "wf_trg_enter_room", "wf_trg_periodically", "wf_trg_says_something", "wf_trg_at_given_time", "wf_trg_score_achieved", "wf_trg_game_ends", "wf_trg_game_starts", "wf_trg_walks_off_furni", "wf_trg_walks_on_furni", "wf_trg_state_changed", "wf_act_move_rotate", "wf_act_teleport_to", "wf_act_show_message", "wf_act_match_to_sshot", "wf_act_reset_timers", "wf_act_give_score", "wf_act_toggle_state", "wf_cnd_time_less_than", "wf_cnd_match_snapshot", "wf_cnd_trggrer_on_frn", "wf_cnd_furnis_hv_avtrs", "wf_cnd_time_more_than", "wf_xtra_unseen", "wf_xtra_random" };

        /// <summary>
        /// Text fills both Keyword and msg. Selected is padded with zeros to the five columns
        /// Item222 to Item666, so Settings(id, 0, 0, "", plate) stores the plate and four zeros.
        /// More than five values make CopyTo throw.
        /// </summary>
        private static void Settings(uint ItemId, int Item2, int Item3, string Text, params int[] Selected)
        {
            int[] Columns = new int[5];
            Selected.CopyTo(Columns, 0);
            Db.Scalar("INSERT INTO wired_items (item_id, Item2, Item3, Keyword, msg, Item222, Item333, Item444, Item555, Item666) VALUES (@p0, @p1, @p2, @p3, @p3, @p4, @p5, @p6, @p7, @p8)", ItemId, Item2, Item3, Text, Columns[0], Columns[1], Columns[2], Columns[3], Columns[4]);
        }

        /// <summary>
        /// Db.Int turns an unknown furniture name into 0.
        /// </summary>
        private static int Sprite(string Name)
        {
            return Db.Int("SELECT sprite_id FROM furniture WHERE item_name = @p0", Name);
        }

        [Fact]
        public void SetupDialogsForEveryWiredFurniWithAndWithoutRow()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            Dictionary<string, uint> Bare = new Dictionary<string, uint>();
            Dictionary<string, uint> Saved = new Dictionary<string, uint>();

            for (int i = 0; i < Names.Length; i++)
            {
                // Bare items go in rows of ten from y = 6, so index 13 lands on (3, 7). Every
                // saved copy sits on y = 9 at its twin's x.
                Bare[Names[i]] = Hotel.RoomItem(RoomId, Names[i], i % 10, 6 + i / 10);
                Saved[Names[i]] = Hotel.RoomItem(RoomId, Names[i], i % 10, 9);
                Settings(Saved[Names[i]], 7, 2, "hi", 900012, 0, 900040);
            }

            uint FullMove = Hotel.RoomItem(RoomId, "wf_act_move_rotate", 0, 5);
            Settings(FullMove, 7, 2, "", 1, 2, 3, 4, 5);

            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);
            // The pause lets the room-entry packets arrive so that Clear drops them before the
            // guest's use is checked.
            System.Threading.Thread.Sleep(300);
            Guest.Connection.Clear();
            // A guest, not the owner, uses a wired item. No dialog may open within a second, and
            // no packet 88 may follow.
            Guest.Connection.Send(392, (int)Bare["wf_trg_enter_room"], 0);
            Assert.Null(Guest.Connection.WaitFor(650, 1000));
            Assert.Empty(Guest.Connection.All(88));

            foreach (string Name in Names)
            {
                foreach (uint Id in new uint[] { Bare[Name], Saved[Name] })
                {
                    Owner.Connection.Send(392, (int)Id, 0);
                    // Every dialog starts with VL(0, 5), and every use is echoed as packet 88
                    // carrying the item id and "1".
                    string Prefix = Hotel.VL(0, 5);
                    Assert.StartsWith(Prefix, Owner.Connection.WaitFor(Name.StartsWith("wf_trg_") ? 650 : 651).Body);
                    Assert.Equal(Id + "\u00021\u0002", Owner.Connection.WaitFor(88).Body);
                }
            }

            Owner.Connection.Clear();
            // The saved walks-on dialog must carry 3, then the three selected values Settings
            // stored (including the 0), then the sprite and item id.
            string Head = Hotel.VL(0, 5, 3, 900012, 0, 900040, Sprite("wf_trg_walks_on_furni"), (int)Saved["wf_trg_walks_on_furni"]);
            Owner.Connection.Send(392, (int)Saved["wf_trg_walks_on_furni"], 0);
            Assert.Equal(Head + "HHIH\u0002HHIH\u0002", Owner.Connection.WaitFor(650).Body);
            Owner.Connection.Send(392, (int)Bare["wf_trg_state_changed"], 0);
            // Without a settings row no selected ids are listed.
            Assert.Equal(Hotel.VL(0, 5, 0, Sprite("wf_trg_state_changed"), (int)Bare["wf_trg_state_changed"]) + "HHPAH\u0002HHPAH\u0002", Owner.Connection.WaitFor(650).Body);
            Owner.Connection.Send(392, (int)Saved["wf_trg_periodically"], 0);
            // The stored Item2 of 7 appears in both copies of the expected tail.
            Assert.EndsWith(Hotel.VL(1, 7) + "HRAH\u0002" + Hotel.VL(1, 7) + "HRAH\u0002", Owner.Connection.WaitFor(650).Body);
            Owner.Connection.Send(392, (int)Saved["wf_trg_says_something"], 0);
            // The stored text comes back for the keyword trigger and for the message action.
            Assert.EndsWith("hi\u0002", Owner.Connection.WaitFor(650).Body);
            Owner.Connection.Send(392, (int)Saved["wf_act_show_message"], 0);
            Assert.EndsWith("hi\u0002HHSAHH\u0002", Owner.Connection.WaitFor(651).Body);
            Owner.Connection.Send(392, (int)Saved["wf_act_move_rotate"], 0);
            Assert.EndsWith(Hotel.VL(2, 7, 1, 2) + "PAHH\u0002" + Hotel.VL(2, 7, 1, 2) + "PAHH\u0002", Owner.Connection.WaitFor(651).Body);
            Owner.Connection.Send(392, (int)FullMove, 0);
            // With all five selected columns set, the dialog lists 5, then the values 1 to 5, the
            // sprite and the id, before the same tail as the saved move.
            Assert.EndsWith(Hotel.VL(5, 1, 2, 3, 4, 5, Sprite("wf_act_move_rotate"), (int)FullMove, 2, 7, 1, 2) + "PAHH\u0002" + Hotel.VL(2, 7, 1, 2) + "PAHH\u0002", Owner.Connection.WaitFor(651).Body);
            Owner.Connection.Send(392, (int)Bare["wf_act_toggle_state"], 0);
            Assert.Equal(Hotel.VL(0, 5, 0, Sprite("wf_act_toggle_state"), (int)Bare["wf_act_toggle_state"]) + "HHHIH\u0002", Owner.Connection.WaitFor(651).Body);
        }

        [Fact]
        public void EnterRoomWhispersTheMessage()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            Hotel.RoomItem(RoomId, "wf_trg_enter_room", 1, 8);
            Settings(Hotel.RoomItem(RoomId, "wf_act_show_message", 2, 8), 0, 0, "welcome");
            Player Guest = Hotel.Enter(RoomId);

            // The whisper carries the guest's own virtual id, read from the packet 28 it got on
            // entering, followed by the stored message.
            Assert.Equal(Hotel.VL(Hotel.VirtualId(Guest, Guest)) + "welcome\u0002", Guest.Connection.WaitFor(25).Body);
        }

        [Fact]
        public void WalksOnWhispersAndWalksOffTeleports()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Plate = Hotel.RoomItem(RoomId, "floor_plate", 2, 2);
            uint Target = Hotel.RoomItem(RoomId, "floor_plate", 8, 7);
            // Both walk triggers select the first plate, and the teleport action selects the one
            // at (8, 7).
            Settings(Hotel.RoomItem(RoomId, "wf_trg_walks_on_furni", 9, 0), 0, 0, "", (int)Plate);
            Settings(Hotel.RoomItem(RoomId, "wf_act_show_message", 9, 0), 0, 0, "stepped on");
            Settings(Hotel.RoomItem(RoomId, "wf_trg_walks_off_furni", 9, 2), 0, 0, "", (int)Plate);
            Settings(Hotel.RoomItem(RoomId, "wf_act_teleport_to", 9, 2), 0, 0, "", (int)Target);
            Hotel.Enter(RoomId, 1, Owner);

            Owner.Connection.Send(75, 2, 2);
            Assert.Equal(Hotel.VL(Hotel.VirtualId(Owner, Owner)) + "stepped on\u0002", Owner.Connection.WaitFor(25).Body);
            Owner.Connection.Clear();
            // Walking toward (2, 4) steps off the plate. A status at (8, 7) must appear, and no
            // step onto (2, 3) may be seen.
            Owner.Connection.Send(75, 2, 4);

            Assert.NotNull(Hotel.Next(Owner, 34, Body => Body.Contains(Hotel.VL(8, 7))));
            Assert.DoesNotContain(Owner.Connection.All(34), Packet => Packet.Body.Contains("mv 2,3,"));
        }

        [Fact]
        public void SaySomethingTogglesTheSelectedFurni()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Lamp = Hotel.RoomItem(RoomId, "lamp_basic", 3, 3);
            Settings(Hotel.RoomItem(RoomId, "wf_trg_says_something", 1, 8), 0, 0, "lights");
            Settings(Hotel.RoomItem(RoomId, "wf_act_toggle_state", 2, 8), 0, 0, "", (int)Lamp);
            Hotel.Enter(RoomId, 1, Owner);

            Owner.Connection.Send(52, "hello");
            Assert.Null(Owner.Connection.WaitFor(88, 1000));
            Owner.Connection.Send(52, "lights");
            Assert.Equal(Lamp + "\u00021\u0002", Owner.Connection.WaitFor(88).Body);
            // The lamp was placed with extra data "0", so "1" shows the toggle was stored.
            Assert.Equal("1", Db.Str("SELECT extra_data FROM room_items WHERE id = @p0", Lamp));
        }

        [Fact]
        public void StateChangedFiresOnASwitchUse()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Lamp = Hotel.RoomItem(RoomId, "lamp_basic", 3, 3);
            Hotel.RoomItem(RoomId, "wf_trg_state_changed", 1, 8);
            Settings(Hotel.RoomItem(RoomId, "wf_act_show_message", 2, 8), 0, 0, "switched");
            Hotel.Enter(RoomId, 1, Owner);

            // Packet 392 on the lamp changes its state. The trigger itself has no settings row.
            Owner.Connection.Send(392, (int)Lamp, 0);
            Assert.EndsWith("switched\u0002", Owner.Connection.WaitFor(25).Body);
        }

        [Fact]
        public void PeriodicallyWhispersAtTheInterval()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            // Item2 of 2 sets the interval. No whisper may come in the first half second, but one
            // must come in each of the next two 2-second waits.
            Settings(Hotel.RoomItem(RoomId, "wf_trg_periodically", 1, 8), 2, 0, "");
            Settings(Hotel.RoomItem(RoomId, "wf_act_show_message", 1, 8), 0, 0, "tick");
            Hotel.Enter(RoomId, 1, Owner);

            Assert.Null(Owner.Connection.WaitFor(25, 500));
            Assert.EndsWith("tick\u0002", Owner.Connection.WaitFor(25, 2000).Body);
            Assert.EndsWith("tick\u0002", Owner.Connection.WaitFor(25, 2000).Body);

            // After the owner moves to a new room, the old room's ticks must no longer arrive.
            Hotel.Enter(Hotel.Room(Owner), 1, Owner);
            Owner.Connection.Clear();
            Assert.Null(Owner.Connection.WaitFor(25, 2500));
        }

        [Fact]
        public void GameStartsMovesAndGameEndsWhispers()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Counter = Hotel.RoomItem(RoomId, "es_counter", 0, 9, "2");
            uint Lamp = Hotel.RoomItem(RoomId, "lamp_basic", 3, 3);
            Hotel.RoomItem(RoomId, "wf_trg_game_starts", 1, 8);
            Settings(Hotel.RoomItem(RoomId, "wf_act_move_rotate", 2, 8), 5, 1, "", (int)Lamp);
            Hotel.RoomItem(RoomId, "wf_trg_game_ends", 3, 8);
            Settings(Hotel.RoomItem(RoomId, "wf_act_show_message", 4, 8), 0, 0, "game over");
            Hotel.Enter(RoomId, 1, Owner);

            Owner.Connection.Send(392, (int)Counter, 1);
            // The move action with Item2 5 and Item3 1 is expected to take the lamp from (3, 3)
            // rot 0 to (4, 3) rot 2, both in packet 95 and in the stored row.
            Assert.StartsWith(Lamp + "\u0002" + Hotel.VL(Sprite("lamp_basic"), 4, 3, 2), Owner.Connection.WaitFor(95).Body);
            Assert.Equal("4,3,2", Db.Str("SELECT CONCAT_WS(',', x, y, rot) FROM room_items WHERE id = @p0", Lamp));
            Assert.EndsWith("game over\u0002", Owner.Connection.WaitFor(25).Body);
            // After the first "game over", none may come within 800 ms, but another must arrive
            // within 3 s. The counter, placed at "2", must end at "0".
            Assert.Null(Owner.Connection.WaitFor(25, 800));
            Assert.EndsWith("game over\u0002", Owner.Connection.WaitFor(25, 3000).Body);
            Assert.Equal("0", Db.Str("SELECT extra_data FROM room_items WHERE id = @p0", Counter));
        }

        [Fact]
        public void MoveOnlyOntoOpenTilesAndTeleportOntoSelected()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Lamp = Hotel.RoomItem(RoomId, "lamp_basic", 5, 4);
            uint Plate = Hotel.RoomItem(RoomId, "floor_plate", 6, 6);
            Hotel.RoomItem(RoomId, "wf_trg_enter_room", 1, 8);
            Settings(Hotel.RoomItem(RoomId, "wf_act_move_rotate", 2, 8), 7, 2, "", (int)Lamp);
            Settings(Hotel.RoomItem(RoomId, "wf_act_teleport_to", 3, 8), 0, 0, "", 0, (int)Plate, 0, 900001);
            Player Guest = Hotel.Enter(RoomId);

            // With Item2 7 and Item3 2, the lamp is expected to stay on (5, 4) and take rot 6.
            Assert.StartsWith(Lamp + "\u0002" + Hotel.VL(Sprite("lamp_basic"), 5, 4, 6), Guest.Connection.WaitFor(95).Body);
            Assert.Equal("5,4,6", Db.Str("SELECT CONCAT_WS(',', x, y, rot) FROM room_items WHERE id = @p0", Lamp));
            // The selected columns hold 0, the plate, 0 and 900001, and the guest's status must
            // place it on the plate's tile (6, 6).
            Assert.StartsWith(Hotel.VL(1, Hotel.VirtualId(Guest, Guest), 6, 6), Guest.Connection.WaitFor(34).Body);
        }
    }
}
