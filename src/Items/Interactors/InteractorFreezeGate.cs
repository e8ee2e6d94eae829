/*
 * Puts the triggering user on a team when a gate is used. The team is the gate name's position in
 * Gates plus one, so es_gate_g gives team 2 and effect 41. A name not in the list gives 0, and
 * then nothing happens, as it also does when there is no RoomUser.
 */
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;

namespace Dallatro.HabboHotel.Items.Interactors
{
    internal class InteractorFreezeGate : FurniInteractor
    {
        private static readonly string[] Gates = { "es_gate_r", "es_gate_g", "es_gate_b", "es_gate_y" };

        internal override void OnPlace(GameClient Session, RoomItem Item)
        {
        }

        internal override void OnRemove(GameClient Session, RoomItem Item)
        {
        }

        internal override void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User)
        {
            int Team = System.Array.IndexOf(Gates, Item.GetBaseItem().Name) + 1;

            if (User == null || Team == 0)
                return;

            Session.GetHabbo().frzTeam = Team;
            Session.GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(39 + Team);
        }
    }
}
