/*
 * Records which effect a user shows and broadcasts it to the user's current room as packet 485,
 * carrying the user's virtual id and the effect id.
 */
using Dallatro.HabboHotel.Rooms;
using Dallatro.Messages;

namespace Dallatro.HabboHotel.Users.Inventory
{
    internal class AvatarEffectsInventoryComponent
    {
        private readonly Habbo Habbo;
        internal int CurrentEffect;

        internal AvatarEffectsInventoryComponent(Habbo Habbo)
        {
            this.Habbo = Habbo;
        }

        internal void ApplyEffect(int EffectId, bool Activate)
        {
            // Deactivating sends effect 0 instead of the given id.
            ShowEffect(Activate ? EffectId : 0);
        }

        internal void ShowEffect(int EffectId)
        {
            // CurrentEffect changes even when the user is in no room; in that case nothing is
            // sent.
            CurrentEffect = EffectId;
            Room Room = Habbo.CurrentRoom;
            RoomUser User = Room != null ? Room.GetRoomUserByHabbo(Habbo.Id) : null;

            if (User == null)
                return;

            ServerMessage Message = new ServerMessage(485);
            Message.AppendInt32(User.VirtualId);
            Message.AppendInt32(EffectId);
            Room.SendMessage(Message);
        }
    }
}
