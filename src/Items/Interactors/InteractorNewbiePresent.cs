/*
 * Handles a present item. Placing it sets ExtraData to "1". Triggering it, when the session, its
 * current room, the item and the user's RoomUser all exist, sends message 825 to that session
 * alone with the item id and two fixed fields. UserHasRights isn't read, and the trigger changes
 * nothing on the item.
 */
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Messages;

namespace Dallatro.HabboHotel.Items.Interactors
{
    class InteractorNewbiePresent : FurniInteractor
    {
        internal override void OnPlace(GameClient Session, RoomItem Item)
        {
            Item.ExtraData = "1";
        }

        internal override void OnRemove(GameClient Session, RoomItem Item)
        {
            
        }

        internal override void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User2)
        {
            if (Session != null)
            {
                Room Room = Session.GetHabbo().CurrentRoom;
                RoomUser User = Room != null ? Room.GetRoomUserByHabbo(Session.GetHabbo().Id) : null;
                if (Room != null && Item != null && User != null)
                {
                    ServerMessage Message = new ServerMessage(825);
                    Message.AppendUInt(Item.Id);
                    Message.AppendInt32(0);
                    Message.AppendStringWithBreak("");
                    Session.SendMessage(Message);
                }
            }
        }
    }
}
