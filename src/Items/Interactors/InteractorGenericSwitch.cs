/*
 * Cycles an item through its states when a user with rights uses it; items with fewer than two
 * modes are left alone. The number in ExtraData advances modulo Modes, so with 3 modes "2" becomes
 * "0", and empty or non-numeric data counts as 0 and becomes "1".
 */
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;

namespace Dallatro.HabboHotel.Items.Interactors
{
    internal class InteractorGenericSwitch : FurniInteractor
    {
        internal override void OnPlace(GameClient Session, RoomItem Item)
        {
        }

        internal override void OnRemove(GameClient Session, RoomItem Item)
        {
        }

        internal override void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User)
        {
            int Modes = Item.GetBaseItem().Modes;

            if (!UserHasRights || Modes <= 1)
                return;

            int State;
            int.TryParse(Item.ExtraData, out State);
            Item.ExtraData = ((State + 1) % Modes).ToString();
            // Saves and broadcasts the new state before wired code is told of the change.
            Item.UpdateState(true, true);
            FonixEnvironment.GetGame().GetWiredFunctions().WiredStateIsChanged(Session, User);
        }
    }
}
