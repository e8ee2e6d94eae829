/*
 * Base for furniture behaviour. Each placed RoomItem gets its own interactor from Create, and the
 * message handler calls OnPlace when the item is placed and OnTrigger when a user uses it. Create
 * picks the class from the base item's interaction type, and any type not listed, including null,
 * falls back to InteractorGenericSwitch.
 */
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;

namespace Dallatro.HabboHotel.Items.Interactors
{
    internal abstract class FurniInteractor
    {
        internal abstract void OnPlace(GameClient Session, RoomItem Item);

        internal abstract void OnRemove(GameClient Session, RoomItem Item);

        internal abstract void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User);

        internal static FurniInteractor Create(string InteractionType)
        {
            switch (InteractionType)
            {
                case "wired":
                    return new Interactorwired();
                case "freeze_counter":
                    return new InteractorFreezeCounter();
                case "freeze_tile":
                    return new InteractorFreezeTile();
                case "freeze_gate":
                    return new InteractorFreezeGate();
                case "newbie_present":
                    return new InteractorNewbiePresent();
                default:
                    return new InteractorGenericSwitch();
            }
        }
    }
}
