/*
 * Turns each decoded client message into game actions for one session. Before login only message
 * 415 is accepted, and its first string goes to the authenticator; after login, messages are
 * dispatched by id and unknown ids are ignored. Entering a room takes two requests: 391 checks the
 * room and records it in LoadingRoom, then 390 sends the map and floor items and adds the user.
 */
using System.Globalization;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Items;
using Dallatro.HabboHotel.Rooms;
using Dallatro.HabboHotel.Users;
using Dallatro.HabboHotel.Users.Authenticator;
using Dallatro.HabboHotel.Users.Inventory;
using Dallatro.Storage;

namespace Dallatro.Messages
{
    internal class GameClientMessageHandler
    {
        private readonly GameClient Session;
        /// <summary>
        /// The room id chosen by the last accepted 391 request. The following 390 uses it once and
        /// resets it to 0.
        /// </summary>
        private uint LoadingRoom;

        internal GameClientMessageHandler(GameClient Session)
        {
            this.Session = Session;
        }

        internal void HandleRequest(ClientMessage Request)
        {
            if (Session.GetHabbo() == null)
            {
                if (Request.Id == 415)
                    Authenticator.TryLogin(Session, Request.PopFixedString());

                return;
            }

            switch (Request.Id)
            {
                case 391:
                    // C# evaluates arguments left to right, so the room id is popped before the
                    // password, matching the body order.
                    PrepareRoomForUser((uint)Request.PopWiredInt32(), Request.PopFixedString());
                    break;
                case 390:
                    GetRoomEntryData();
                    break;
                case 52:
                case 55:
                    // Messages 52 and 55 carry the same text, and 55 marks a shout. The listed
                    // control characters are replaced before the text reaches the room.
                    Chat(FonixEnvironment.FilterInjectionChars(Request.PopFixedString()), Request.Id == 55);
                    break;
                case 75:
                    // X is popped before Y.
                    Move(Request.PopWiredInt32(), Request.PopWiredInt32());
                    break;
                case 90:
                    PlaceItem(Request.PopFixedString());
                    break;
                case 392:
                    UseFurni((uint)Request.PopWiredInt32(), Request.PopWiredInt32());
                    break;
                case 101:
                    // Answers from the per-rank cache built at startup.
                    Session.SendMessage(FonixEnvironment.GetGame().GetCatalog().GetIndex(Session.GetHabbo().Rank));
                    break;
            }
        }

        internal void PrepareRoomForUser(uint Id, string Password)
        {
            Habbo Habbo = Session.GetHabbo();

            // The user leaves any current room first, even if the new room then fails to load or
            // is full.
            if (Habbo.CurrentRoom != null)
                Habbo.CurrentRoom.RemoveUserFromRoom(Session, false, false);

            Room Room = FonixEnvironment.GetGame().GetRoomManager().LoadRoom(Id);

            if (Room == null)
                return;

            // A full room gets messages 224 and 18, and LoadingRoom is not set for it.
            if (Room.UserCount >= Room.UsersMax)
            {
                ServerMessage Full = new ServerMessage(224);
                Full.AppendInt32(1);
                Session.SendMessage(Full);
                Session.SendMessage(new ServerMessage(18));
                return;
            }

            // Remembered for the 390 request that completes entry.
            LoadingRoom = Id;
            Session.SendMessage(new ServerMessage(19));

            ServerMessage Ready = new ServerMessage(69);
            Ready.AppendStringWithBreak(Room.Model.Name);
            Ready.AppendUInt(Room.RoomId);
            Session.SendMessage(Ready);
        }

        private void GetRoomEntryData()
        {
            Room Room = FonixEnvironment.GetGame().GetRoomManager().GetRoom(LoadingRoom);
            // Cleared before the null check, so each prepared id serves at most one entry request.
            LoadingRoom = 0;

            if (Room == null)
                return;

            ServerMessage Heightmap = new ServerMessage(31);
            Heightmap.AppendStringWithBreak(Room.Model.Heightmap);
            Session.SendMessage(Heightmap);

            // The items are copied into an array first, so the count written and the items
            // serialized come from the same snapshot.
            RoomItem[] Items = new RoomItem[Room.FloorItems.Count];
            Room.FloorItems.Values.CopyTo(Items, 0);

            ServerMessage FloorItems = new ServerMessage(32);
            FloorItems.AppendInt32(Items.Length);

            foreach (RoomItem Item in Items)
                Item.Serialize(FloorItems);

            Session.SendMessage(FloorItems);
            // The user is added only after the heightmap and floor items were sent.
            Room.AddUserToRoom(Session);
        }

        private RoomUser GetRoomUser()
        {
            Room Room = Session.GetHabbo().CurrentRoom;
            return Room != null ? Room.GetRoomUserByHabbo(Session.GetHabbo().Id) : null;
        }

        private void Chat(string Message, bool Shout)
        {
            RoomUser User = GetRoomUser();

            if (User != null)
                User.Chat(Session, Message, Shout);
        }

        private void Move(int X, int Y)
        {
            RoomUser User = GetRoomUser();

            if (User != null)
                User.MoveTo(X, Y);
        }

        private void PlaceItem(string Data)
        {
            Room Room = Session.GetHabbo().CurrentRoom;
            // The expected form is "itemId x y rot"; for example, "17 3 5 2" places inventory item
            // 17 on tile (3, 5) with rotation 2. A missing or non-numeric part drops the request
            // silently.
            string[] Parts = Data.Split(' ');
            uint ItemId;
            int X;
            int Y;
            int Rot;

            if (Room == null || !Room.CheckRights(Session, true) || Parts.Length < 4 || !uint.TryParse(Parts[0], out ItemId) || !int.TryParse(Parts[1], out X) || !int.TryParse(Parts[2], out Y) || !int.TryParse(Parts[3], out Rot))
                return;

            UserItem UserItem = Session.GetHabbo().GetInventoryComponent().GetItem(ItemId);

            if (UserItem == null || !Room.Model.ValidTile(X, Y))
                return;

            // The height comes from the room's tile height at the target, and the item keeps its
            // inventory id.
            RoomItem Item = new RoomItem(UserItem.Id, UserItem.BaseItem, UserItem.ExtraData, X, Y, Room.TileHeight(X, Y), Rot, Room);
            Item.Interactor.OnPlace(Session, Item);

            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("extra_data", Item.ExtraData ?? "");
                dbClient.AddParamWithValue("id", Item.Id);
                dbClient.AddParamWithValue("room_id", Room.RoomId);
                dbClient.AddParamWithValue("base_item", Item.BaseItem);
                dbClient.AddParamWithValue("x", X);
                dbClient.AddParamWithValue("y", Y);
                dbClient.AddParamWithValue("z", Item.Z);
                dbClient.AddParamWithValue("rot", Rot);
                // Moves the row from user_items to room_items under the same id, using the
                // parameters added above for both statements.
                dbClient.query("DELETE FROM user_items WHERE id = @id");
                dbClient.query("INSERT INTO room_items (id, room_id, base_item, extra_data, x, y, z, rot) VALUES (@id, @room_id, @base_item, @extra_data, @x, @y, @z, @rot)");
            }

            // Memory is updated after the database. Then the room is told, and its maps are
            // rebuilt so they include the new item.
            Session.GetHabbo().GetInventoryComponent().RemoveItem(UserItem);
            Room.FloorItems[Item.Id] = Item;

            ServerMessage Placed = new ServerMessage(93);
            Item.Serialize(Placed);
            Room.SendMessage(Placed);
            Room.GenerateMaps();
        }

        private void UseFurni(uint ItemId, int Request)
        {
            Room Room = Session.GetHabbo().CurrentRoom;
            RoomItem Item;

            if (Room == null || !Room.FloorItems.TryGetValue(ItemId, out Item))
                return;

            // The interactor decides what the rights flag means. The RoomUser passed may be null
            // if the session has no user in the room.
            Item.Interactor.OnTrigger(Session, Item, Request, Room.CheckRights(Session, true), Room.GetRoomUserByHabbo(Session.GetHabbo().Id));
        }
    }
}
