/*
 * One piece of furniture placed in a room, holding its position, rotation, state text and owning
 * room. GetBaseItem fetches the definition from the game's furniture table on every call, and the
 * constructor chooses the interactor from that definition, so the base item id must exist by then.
 * UpdateState saves and broadcasts state changes, and Serialize writes the item into room
 * messages.
 */
using System.Globalization;
using Dallatro.HabboHotel.Items.Interactors;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Items
{
    internal class RoomItem
    {
        internal readonly uint Id;
        internal readonly uint BaseItem;
        internal string ExtraData;
        internal int X;
        internal int Y;
        internal double Z;
        internal int Rot;
        internal readonly FurniInteractor Interactor;
        private readonly Room Room;

        internal RoomItem(uint Id, uint BaseItem, string ExtraData, int X, int Y, double Z, int Rot, Room Room)
        {
            this.Id = Id;
            this.BaseItem = BaseItem;
            this.ExtraData = ExtraData;
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.Rot = Rot;
            this.Room = Room;
            Interactor = FurniInteractor.Create(GetBaseItem().InteractionType);
        }

        internal int GetX
        {
            get { return X; }
        }

        internal int GetY
        {
            get { return Y; }
        }

        internal Item GetBaseItem()
        {
            return FonixEnvironment.GetGame().GetItem(BaseItem);
        }

        internal Room GetRoom()
        {
            return Room;
        }

        /// <summary>
        /// The two flags are independent: inDb writes the state to room_items, and inRoom sends
        /// message 88 with the id and state to the room. A null state is written as an empty string
        /// in both cases.
        /// </summary>
        internal void UpdateState(bool inDb, bool inRoom)
        {
            if (inDb)
            {
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                {
                    dbClient.AddParamWithValue("extra_data", ExtraData ?? "");
                    dbClient.AddParamWithValue("id", Id);
                    dbClient.query("UPDATE room_items SET extra_data = @extra_data WHERE id = @id");
                }
            }

            if (inRoom)
            {
                ServerMessage Message = new ServerMessage(88);
                Message.AppendStringWithBreak(Id.ToString());
                Message.AppendStringWithBreak(ExtraData ?? "");
                Room.SendMessage(Message);
            }
        }

        /// <summary>
        /// The field order is fixed: id as text, sprite id, X, Y, rotation, height as invariant
        /// text (so 1.5 is never written as 1,5), then state.
        /// </summary>
        internal void Serialize(ServerMessage Message)
        {
            Message.AppendStringWithBreak(Id.ToString());
            Message.AppendInt32(GetBaseItem().SpriteId);
            Message.AppendInt32(X);
            Message.AppendInt32(Y);
            Message.AppendInt32(Rot);
            Message.AppendStringWithBreak(Z.ToString(CultureInfo.InvariantCulture));
            Message.AppendStringWithBreak(ExtraData ?? "");
        }
    }
}
