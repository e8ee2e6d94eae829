/*
 * Carries out wired action furni. Each action reads its settings row from wired_items by the
 * action item's id, and the selection-based actions turn up to five stored item ids into floor
 * items of the action's room. The whisper action sends a stored message to the triggering user
 * alone; teleport puts the user on one selected item; toggle steps each selected item's state;
 * move shifts and/or turns each selected item, saves it and broadcasts it. A new database client
 * is taken for each settings read and each save.
 */
using System.Collections.Generic;
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Items;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Wired
{
    internal partial class WiredFunctions
    {
        /// <summary>
        /// The five columns holding selected item ids; 0 marks an empty slot.
        /// </summary>
        private static readonly string[] SelectionColumns = { "Item222", "Item333", "Item444", "Item555", "Item666" };

        private static DataRow GetSettings(RoomItem Action)
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("item_id", Action.Id);
                return dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = @item_id");
            }
        }

        private static List<RoomItem> GetSelectedFurni(RoomItem Action, DataRow Settings)
        {
            List<RoomItem> Selected = new List<RoomItem>();
            RoomItem Item;

            foreach (string Column in SelectionColumns)
            {
                // With no settings row, nothing is selected. Ids that are no longer floor items of
                // the room are skipped. The value is cast to int before uint, so the column must
                // come back as an int. The same id in two columns is added twice.
                if (Settings != null && (int)Settings[Column] != 0 && Action.GetRoom().FloorItems.TryGetValue((uint)(int)Settings[Column], out Item))
                    Selected.Add(Item);
            }

            return Selected;
        }

        public void WrdActSusurros(RoomUser User, RoomItem trigger, RoomItem action)
        {
            DataRow Settings = GetSettings(action);

            // A missing settings row or an unconnected user ends the action without a message.
            if (Settings == null || User == null || User.GetClient() == null)
                return;

            // Packet 25 goes only to the triggering user's client, not to the room.
            ServerMessage Whisper = new ServerMessage(25);
            Whisper.AppendInt32(User.VirtualId);
            Whisper.AppendStringWithBreak((string)Settings["msg"]);
            User.GetClient().SendMessage(Whisper);
        }

        public void WrdActTeleport(RoomUser User, RoomItem trigger, RoomItem action)
        {
            List<RoomItem> Selected = GetSelectedFurni(action, GetSettings(action));

            if (Selected.Count == 0 || User == null)
                return;

            // One selected item is picked at random, so a duplicated id is picked more often.
            RoomItem Target = Selected[FonixEnvironment.GetRandomNumber(0, Selected.Count)];
            User.IsWalking = false;
            User.X = Target.GetX;
            User.Y = Target.GetY;
            // Taking the item's Z puts the user at the furni's height rather than at the floor
            // tile's height.
            User.Z = Target.Z;
            User.UpdateNeeded = true;
        }

        public void WrdActToogle(RoomItem trigger, RoomItem action, GameClient Session)
        {
            foreach (RoomItem Item in GetSelectedFurni(action, GetSettings(action)))
            {
                int State;
                // A non-numeric ExtraData leaves State at 0.
                int.TryParse(Item.ExtraData, out State);
                // The Max with 1 keeps the modulo from dividing by zero. For example, with Modes 3
                // and state "2", (2+1)%3 gives "0"; with Modes 0 or 1, the result is always "0".
                Item.ExtraData = ((State + 1) % System.Math.Max(Item.GetBaseItem().Modes, 1)).ToString();
                Item.UpdateState(true, true);
            }
        }

        public void WrdActMove(GameClient Session, RoomItem action)
        {
            DataRow Settings = GetSettings(action);
            Room Room = action.GetRoom();

            foreach (RoomItem Item in GetSelectedFurni(action, Settings))
            {
                // With no settings row, the loop body never runs, so Settings is not read while
                // null. Both values are read for each item, so random choices are drawn separately
                // per item.
                int Direction = (int)Settings["Item2"];
                int Rotation = (int)Settings["Item3"];

                if (Direction == 1)
                    Direction = FonixEnvironment.GetRandomNumber(4, 8);
                else if (Direction == 2)
                    Direction = FonixEnvironment.GetRandomNumber(0, 2) == 0 ? 5 : 7;
                else if (Direction == 3)
                    Direction = FonixEnvironment.GetRandomNumber(0, 2) == 0 ? 4 : 6;

                if (Rotation == 3)
                    Rotation = FonixEnvironment.GetRandomNumber(1, 3);

                // 5 means x+1, 7 means x-1, 6 means y+1, 4 means y-1; any other value keeps the
                // position. For example, an item at (3,4) with direction 6 goes to (3,5).
                int NewX = Item.GetX + (Direction == 5 ? 1 : Direction == 7 ? -1 : 0);
                int NewY = Item.GetY + (Direction == 6 ? 1 : Direction == 4 ? -1 : 0);
                // Rotation mode 1 adds 2 and mode 2 adds 6, which is 2 back modulo 8. For example,
                // Rot 0 with mode 2 gives 6, and Rot 6 with mode 1 gives 0.
                int NewRot = (Item.Rot + (Rotation == 1 ? 2 : Rotation == 2 ? 6 : 0)) % 8;

                // A blocked target tile cancels the shift but not the turn.
                if ((NewX != Item.GetX || NewY != Item.GetY) && !Room.CanWalkTo(NewX, NewY, false))
                {
                    NewX = Item.GetX;
                    NewY = Item.GetY;
                }

                // An item that neither moves nor turns is not saved or broadcast.
                if (NewX == Item.GetX && NewY == Item.GetY && NewRot == Item.Rot)
                    continue;

                // Z is taken from the new tile only when the item moves; a pure turn keeps the old
                // Z.
                if (NewX != Item.GetX || NewY != Item.GetY)
                    Item.Z = Room.TileHeight(NewX, NewY);

                Item.X = NewX;
                Item.Y = NewY;
                Item.Rot = NewRot;

                // The new position is saved before the room is told.
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                {
                    dbClient.AddParamWithValue("id", Item.Id);
                    dbClient.AddParamWithValue("x", Item.X);
                    dbClient.AddParamWithValue("y", Item.Y);
                    dbClient.AddParamWithValue("z", Item.Z);
                    dbClient.AddParamWithValue("rot", Item.Rot);
                    dbClient.query("UPDATE room_items SET x = @x, y = @y, z = @z, rot = @rot WHERE id = @id");
                }

                ServerMessage Moved = new ServerMessage(95);
                Item.Serialize(Moved);
                Room.SendMessage(Moved);
                // The maps are rebuilt after each item, before the next item's walk check.
                Room.GenerateMaps();
            }
        }
    }
}
