/*
 * Drives the freeze game end to end through client messages: gates assign teams, the counter item
 * steps through presets and runs a timer, and tile launches hit the guest until one team remains.
 * Each test logs in fresh players and builds its own room, then checks what another player
 * receives, so sender and observer are usually different players. The two helpers wait for one
 * matching message and fail the test on timeout; State also strips the item id so tests compare
 * bare state strings.
 */
using Dallatro.StandIn;
using Xunit;

namespace Dallatro.Tests
{
    [Collection("server")]
    public class FreezeTests
    {
        /// <summary>
        /// Passes only if Observer gets a 485 body equal to Hotel.VL(VirtualId, Effect) within
        /// Timeout milliseconds; bodies that don't match don't end the wait.
        /// </summary>
        private static void Effect(Player Observer, int VirtualId, int Effect, int Timeout = 5000)
        {
            Assert.NotNull(Hotel.Next(Observer, 485, Body => Body == Hotel.VL(VirtualId, Effect), Timeout));
        }

        /// <summary>
        /// Returns the new state of ItemId from the next matching 88 body, failing if none arrives
        /// within Timeout.
        /// </summary>
        private static string State(Player Observer, uint ItemId, int Timeout = 5000)
        {
            // The trailing separator in the prefix keeps item 12 from matching a body for item
            // 123.
            string Body = Hotel.Next(Observer, 88, Text => Text.StartsWith(ItemId + "\u0002"), Timeout);
            Assert.NotNull(Body);
            return Body.Substring(Body.IndexOf('\u0002') + 1).TrimEnd('\u0002');
        }

        [Fact]
        public void GatesJoinTeamsWithTheirEffect()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Red = Hotel.RoomItem(RoomId, "es_gate_r", 1, 1);
            uint Yellow = Hotel.RoomItem(RoomId, "es_gate_y", 2, 1);
            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);

            // The guest joins red and the owner sees 40; the owner then joins yellow and the guest
            // sees 43, so each gate sends its own value to others in the room.
            Guest.Connection.Send(392, (int)Red, 0);
            Assert.Equal(Hotel.VL(Hotel.VirtualId(Guest, Guest), 40), Owner.Connection.WaitFor(485).Body);
            Owner.Connection.Send(392, (int)Yellow, 0);
            Effect(Guest, Hotel.VirtualId(Owner, Owner), 43);
        }

        [Fact]
        public void CounterStepsPresetsStartsScoresAndStops()
        {
            Player Owner = Hotel.Login(1);
            uint Counter = Hotel.Item(Owner, "es_counter", "600");
            uint RoomId = Hotel.Room(Owner);
            uint Red = Hotel.RoomItem(RoomId, "es_score_r", 1, 9, "55");
            uint Green = Hotel.RoomItem(RoomId, "es_score_g", 2, 9, "55");
            uint Tile = Hotel.RoomItem(RoomId, "es_tile", 3, 9, "11200");
            uint Gate = Hotel.RoomItem(RoomId, "es_gate_r", 4, 9);
            Hotel.RoomItem(RoomId, "wf_trg_game_ends", 5, 9);
            Db.Scalar("INSERT INTO wired_items (item_id, msg) VALUES (@p0, 'round over')", Hotel.RoomItem(RoomId, "wf_act_show_message", 6, 9));
            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);
            Owner.Connection.Send(90, Counter + " 0 9 0");
            // The placed counter reports state 0, whatever extra data it held in the inventory.
            Assert.EndsWith("\u00020\u0002", Owner.Connection.WaitFor(93).Body);

            // The guest presses preset first; if that press counted, the first value below would
            // be 60 rather than 30.
            Guest.Connection.Send(392, (int)Counter, 2);
            // Each owner press moves to the next value: from 0 it runs 30 up to 600, wraps to 0
            // and back to 30.
            foreach (string Preset in new string[] { "30", "60", "120", "180", "240", "300", "600", "0", "30" })
            {
                Owner.Connection.Send(392, (int)Counter, 2);
                Assert.Equal(Preset, State(Guest, Counter));
            }

            // The owner joins red before starting, so there is a team when the round begins.
            Owner.Connection.Send(392, (int)Gate, 0);
            Owner.Connection.Send(392, (int)Counter, 1);
            // Starting resets both scores and the tile to 0; the red score then reads 30.
            Assert.Equal("0", State(Guest, Red));
            Assert.Equal("0", State(Guest, Green));
            Assert.Equal("0", State(Guest, Tile));
            Assert.Equal("30", State(Guest, Red));
            // One tick brings 30 down to 29, and the same value is written to the counter's
            // extra_data row.
            Assert.Equal("29", State(Guest, Counter, 2000));
            Assert.Equal("29", Db.Str("SELECT extra_data FROM room_items WHERE id = @p0", Counter));

            Owner.Connection.Send(392, (int)Counter, 1);
            // Pressing again ends the round, which fires the game-ends trigger and its
            // show-message action with the inserted text.
            Assert.EndsWith("round over\u0002", Owner.Connection.WaitFor(25).Body);
            Owner.Connection.Send(392, (int)Counter, 1);
            System.Threading.Thread.Sleep(2500);
            // After the next press, the last counter update seen in 2.5 seconds must read 27.
            Assert.Equal(Counter + "\u000227\u0002", Guest.Connection.All(88).FindLast(Packet => Packet.Body.StartsWith(Counter + "\u0002")).Body);

            Owner.Connection.Send(392, (int)Counter, 1);
            // The sleep lets updates still in flight arrive; Clear then discards them, so a later
            // 88 would mean the counter is still running.
            System.Threading.Thread.Sleep(1500);
            Guest.Connection.Clear();
            Assert.Null(Guest.Connection.WaitFor(88, 1500));
        }

        [Fact]
        public void BlastsHitFreezeAndEliminateUntilOneTeamWins()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            uint Counter = Hotel.RoomItem(RoomId, "es_counter", 0, 9, "60");
            uint Green = Hotel.RoomItem(RoomId, "es_score_g", 1, 9, "0");
            uint Exit = Hotel.RoomItem(RoomId, "es_exit", 9, 9);
            uint Launch = Hotel.RoomItem(RoomId, "es_tile", 3, 3);
            Hotel.RoomItem(RoomId, "es_tile", 4, 3);
            Hotel.RoomItem(RoomId, "es_tile", 5, 3);
            uint Box = Hotel.RoomItem(RoomId, "es_box", 3, 4);
            Hotel.RoomItem(RoomId, "es_tile", 3, 4);
            uint RedGate = Hotel.RoomItem(RoomId, "es_gate_r", 2, 0);
            uint GreenGate = Hotel.RoomItem(RoomId, "es_gate_g", 3, 0);
            Hotel.Bot(RoomId);
            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);
            int Victim = Hotel.VirtualId(Guest, Guest);
            Owner.Connection.Send(392, (int)RedGate, 0);
            Guest.Connection.Send(392, (int)GreenGate, 0);
            // The owner walks beside the tile row at y 3 and the guest onto its far end; the sleep
            // gives both time to arrive before the counter starts.
            Owner.Connection.Send(75, 2, 2);
            Guest.Connection.Send(75, 5, 3);
            System.Threading.Thread.Sleep(3000);
            Owner.Connection.Send(392, (int)Counter, 1);
            Assert.Equal("59", State(Guest, Counter, 2000));

            // Each launch hits the guest, and green loses 10 per hit: -10, -20, then -30 when
            // Lives is 1.
            for (int Lives = 3; Lives > 0; Lives--)
            {
                Owner.Connection.Send(392, (int)Launch, 0);
                Effect(Guest, Victim, 12);
                Assert.Equal((-10 * (4 - Lives)).ToString(), State(Guest, Green));

                // Only the first two hits are followed by 50 and then 41; the third hit leads to
                // elimination instead.
                if (Lives > 1)
                {
                    Effect(Guest, Victim, 50, 7000);
                    Effect(Guest, Victim, 41, 7000);
                }
            }

            // The box reports 0 first, then a value from 1000 to 7000.
            Assert.Equal("0", State(Owner, Box));
            Assert.Matches("^[1-7]000$", State(Owner, Box));
            Effect(Guest, Victim, 59, 7000);
            // The guest's user update must place the victim at 9,9, where the exit item sits.
            Assert.NotNull(Hotel.Next(Guest, 34, Body => Body.Contains(Hotel.VL(Victim, 9, 9)), 3000));
            // 481 carries the owner's virtual id once only the owner's team is left.
            Assert.Equal(Hotel.VL(Hotel.VirtualId(Owner, Owner)), Guest.Connection.WaitFor(481, 5000).Body);
            System.Threading.Thread.Sleep(1200);
            Owner.Connection.Clear();
            // No 88 reaches the owner after the clear, so no item updates follow the win.
            Assert.Null(Owner.Connection.WaitFor(88, 1500));
        }
    }
}
