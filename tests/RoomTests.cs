/*
 * Covers what users in a shared room see: entering and capacity, walking, chat and shout, placing
 * and using furniture, and a starter gift. Each test sends a numbered client message from one
 * player and checks both the bodies the other player receives and, where state persists, the
 * room_items and user_items rows.
 */
using System.Collections.Generic;
using Dallatro.StandIn;
using Xunit;

namespace Dallatro.Tests
{
    [Collection("server")]
    public class RoomTests
    {
        [Fact]
        public void EnterRoomShowsEveryoneAndRefusesFullRoom()
        {
            Player Owner = Hotel.Login(1);
            // The room is built for two users, so once the owner and guest are inside, a third
            // entry is refused.
            uint RoomId = Hotel.Room(Owner, 2);
            Hotel.RoomItem(RoomId, "lamp_basic", 7, 7);
            Hotel.Enter(RoomId, 1, Owner);

            Player Guest = Hotel.Login(1);
            Guest.Connection.Send(391, (int)RoomId, "");
            Assert.NotNull(Guest.Connection.WaitFor(19));
            Assert.StartsWith("model_a\u0002" + Hotel.VL((int)RoomId), Guest.Connection.WaitFor(69).Body);
            Assert.StartsWith("0000000000\r", Guest.Connection.WaitFor(31).Body);
            // Message 32 starts with VL(1), which matches the one lamp placed before entry.
            Assert.StartsWith(Hotel.VL(1), Guest.Connection.WaitFor(32).Body);
            string Users = Guest.Connection.WaitFor(28).Body;
            // The user list starts with VL(2) and names both people inside.
            Assert.StartsWith(Hotel.VL(2), Users);
            Assert.Contains(Owner.Name, Users);
            Assert.Contains(Guest.Name, Users);
            Assert.NotNull(Guest.Connection.WaitFor(34));
            // The owner's first 28 is skipped; only the second has to name the guest.
            Owner.Connection.WaitFor(28);
            Assert.Contains(Guest.Name, Owner.Connection.WaitFor(28).Body);

            Player Late = Hotel.Login(1);
            Late.Connection.Send(391, (int)RoomId, "");
            // The late user gets 224 with VL(1) and an 18 but never the 19 the guest got on entry.
            Assert.Equal(Hotel.VL(1), Late.Connection.WaitFor(224).Body);
            Assert.NotNull(Late.Connection.WaitFor(18));
            Assert.Empty(Late.Connection.All(19));
        }

        [Fact]
        public void WalkStepsToGoalAvoidingBlockedTiles()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            Hotel.RoomItem(RoomId, "table_basic", 2, 2);
            Hotel.Enter(RoomId, 1, Owner);
            Owner.Connection.Send(75, 5, 5);

            List<string> Steps = Hotel.Walk(Owner);

            // The path from 1,1 to 5,5 passes neither 2,2, where the table stands, nor 4,4, and
            // ends on the goal tile.
            Assert.Contains("/mv 1,1,0/", Steps[0]);
            Assert.DoesNotContain(Steps, Step => Step.Contains("mv 2,2,") || Step.Contains("mv 4,4,"));
            Assert.Contains("/mv 5,5,0/", Steps[Steps.Count - 1]);
        }

        [Fact]
        public void ChatAndShoutReachEveryoneInTheRoom()
        {
            Player Owner = Hotel.Login(1);
            uint RoomId = Hotel.Room(Owner);
            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);
            int Speaker = Hotel.VirtualId(Guest, Guest);

            Guest.Connection.Send(52, "hello\u0002there");
            Assert.Equal(Hotel.VL(Speaker) + "hello there\u0002", Owner.Connection.WaitFor(24).Body);
            Assert.NotNull(Guest.Connection.WaitFor(24));

            Guest.Connection.Send(55, "HEY");
            // Shout arrives as 26 rather than 24, with the text unchanged.
            Assert.Equal(Hotel.VL(Speaker) + "HEY\u0002", Owner.Connection.WaitFor(26).Body);
        }

        [Fact]
        public void PlaceFromInventoryAndUseSwitchesState()
        {
            Player Owner = Hotel.Login(1);
            uint Lamp = Hotel.Item(Owner, "lamp_basic");
            uint RoomId = Hotel.Room(Owner);
            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);
            Owner.Connection.Send(90, Lamp + " 3 5 2");
            // The second placement of the same lamp has no effect: the stored x, y and rotation
            // stay 3,5,2, and no user_items row is left.
            Owner.Connection.Send(90, Lamp + " 3 6 2");

            Assert.StartsWith(Lamp + "\u0002", Guest.Connection.WaitFor(93).Body);
            Assert.Equal(0, Db.Int("SELECT COUNT(*) FROM user_items WHERE id = @p0", Lamp));
            Assert.Equal("3,5,2", Db.Str("SELECT CONCAT_WS(',', x, y, rot) FROM room_items WHERE id = @p0 AND room_id = @p1", Lamp, RoomId));

            // The guest's use changes nothing, so the first 88 the guest sees is the owner's
            // toggle to 1; two owner uses return the lamp to 0.
            Guest.Connection.Send(392, (int)Lamp, 0);
            Owner.Connection.Send(392, (int)Lamp, 0);
            Assert.Equal(Lamp + "\u00021\u0002", Guest.Connection.WaitFor(88).Body);
            Owner.Connection.Send(392, (int)Lamp, 0);
            Assert.Equal(Lamp + "\u00020\u0002", Guest.Connection.WaitFor(88).Body);
            Assert.Equal("0", Db.Str("SELECT extra_data FROM room_items WHERE id = @p0", Lamp));
            // No 88 is left over, so each owner use sent exactly one update.
            Assert.Empty(Guest.Connection.All(88));

            // Clear drops the owner's earlier 93 messages, so a later 93 could only come from the
            // guest's placement, which must not happen.
            Owner.Connection.Clear();
            uint GuestLamp = Hotel.Item(Guest, "lamp_basic");
            Guest.Connection.Send(90, GuestLamp + " 1 1 0");
            Assert.Null(Owner.Connection.WaitFor(93, 1000));
        }

        [Fact]
        public void StarterGiftPlacedWithStateOneOpensForTheOpenerAlone()
        {
            Player Owner = Hotel.Login(1);
            uint Gift = Hotel.Item(Owner, "newbie_present", "");
            uint RoomId = Hotel.Room(Owner);
            Hotel.Enter(RoomId, 1, Owner);
            Player Guest = Hotel.Enter(RoomId);
            Owner.Connection.Send(90, Gift + " 2 3 0");

            // Placed with empty extra data, the gift shows state 1 in both the 93 body and its
            // row.
            Assert.EndsWith("\u00021\u0002", Owner.Connection.WaitFor(93).Body);
            Assert.Equal("1", Db.Str("SELECT extra_data FROM room_items WHERE id = @p0", Gift));

            Guest.Connection.Send(392, (int)Gift, 0);
            // Only the user who opens the gift gets 825; the owner gets nothing within one second.
            Assert.Equal(Hotel.VL((int)Gift, 0) + "\u0002", Guest.Connection.WaitFor(825).Body);
            Assert.Null(Owner.Connection.WaitFor(825, 1000));
        }
    }
}
