/*
 * Pairs wired trigger furniture in the user's current room with action furniture and runs the
 * helpers WrdActSusurros, WrdActTeleport, WrdActToogle and WrdActMove for each pair that
 * qualifies. Each non-empty handler walks the room's FloorItems twice, once looking for triggers
 * and once for actions, and tells items apart only by their base item name. The enter-room, game,
 * state-change and keyword handlers pair triggers with actions anywhere in the room. The walk
 * on/off and periodic handlers require both items to share a tile and read the trigger's stored
 * row from wired_items. The periodic handler then blocks its calling thread in a sleep loop, while
 * the walk handlers fire at most one action per call.
 */
#region

using System.Collections.Generic;
using System.Data;
using System.Threading;

using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Items;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Storage;

#endregion

namespace Dallatro.HabboHotel.Wired
{
    internal partial class WiredFunctions
    {
        public void WiredAtSetTime(GameClient Session, RoomUser User)
        {
        }
        /// <summary>
        /// Pairs every wf_trg_game_ends item in the room with every show_message, teleport_to,
        /// toggle_state and move_rotate item, with no tile check and no stored settings. With two
        /// game-end triggers and one teleport item, WrdActTeleport runs twice for the same user. A
        /// room with no game-end trigger produces no calls at all.
        /// </summary>
        public void WiredGameEnds(GameClient Session, RoomUser User)
        {
                // The action loop is outer and the trigger loop inner, so calls are grouped by
                // action: for actions A1, A2 and triggers T1, T2 the order is (A1,T1), (A1,T2),
                // (A2,T1), (A2,T2). Both loops walk the same FloorItems values, so a room with 50
                // floor items tests 2,500 pairs on every call.
                foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    // An item can meet itself here, but such a pairing never fires, because one
                    // base item name cannot equal both a trigger name and an action name.
                    foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // The four checks are separate ifs rather than else-ifs, but the action
                        // names differ, so at most one helper runs for a given pair. This
                        // comparison, like the next two, is exact and case-sensitive.
                        if (trigger.GetBaseItem().Name == "wf_trg_game_ends" && action.GetBaseItem().Name == "wf_act_show_message")
                        {
                            WrdActSusurros(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_game_ends" && action.GetBaseItem().Name == "wf_act_teleport_to")
                        {
                            WrdActTeleport(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_game_ends" && action.GetBaseItem().Name == "wf_act_toggle_state")
                        {
                            WrdActToogle(trigger, action, Session);
                        }
                        // Only this branch lowercases the action name, so a move_rotate base name
                        // stored with capitals still matches, while the other three action names
                        // must match exactly; the trigger name is never lowercased.
                        if (trigger.GetBaseItem().Name == "wf_trg_game_ends" && action.GetBaseItem().Name.ToLower() == "wf_act_move_rotate")
                        {
                            // WrdActMove receives only the session and the action item; neither
                            // the trigger nor the RoomUser is passed, so which trigger caused the
                            // move is not visible to it.
                            WrdActMove(Session, action);
                        }

                    }
                }
        }
        /// <summary>
        /// Same pairing as the game-end handler, keyed on wf_trg_game_starts: no tile check and no
        /// database read, and each action runs once for each game-start trigger present in the
        /// room.
        /// </summary>
        public void WiredGameStarts(GameClient Session, RoomUser User)
        {
            foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
            {
                foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    // With one start trigger and three show_message items, WrdActSusurros runs
                    // three times, once per action, each time with the same trigger and user.
                    if (trigger.GetBaseItem().Name == "wf_trg_game_starts" && action.GetBaseItem().Name == "wf_act_show_message")
                    {
                        WrdActSusurros(User, trigger, action);
                    }
                    if (trigger.GetBaseItem().Name == "wf_trg_game_starts" && action.GetBaseItem().Name == "wf_act_teleport_to")
                    {
                        WrdActTeleport(User, trigger, action);
                    }
                    if (trigger.GetBaseItem().Name == "wf_trg_game_starts" && action.GetBaseItem().Name == "wf_act_toggle_state")
                    {
                        WrdActToogle(trigger, action, Session);
                    }
                    if (trigger.GetBaseItem().Name == "wf_trg_game_starts" && action.GetBaseItem().Name.ToLower() == "wf_act_move_rotate")
                    {
                        WrdActMove(Session, action);
                    }

                }
            }
        }

        /// <summary>
        /// Handles walking off furniture. A wf_trg_walks_off_furni item pairs only with an action
        /// on its own tile. The pair fires only if the user's position equals the stored position
        /// of one of up to five room_items rows linked from the trigger's wired_items row. The
        /// first hit calls one helper and returns, so one call runs at most one action, even when
        /// several pairs would qualify.
        /// </summary>
        public void WiredOffFurni(GameClient Session, RoomUser User)
        {
            // The database client is opened once for the whole scan and disposed when the method
            // ends, including through any of the early returns inside the loops.
            using (DatabaseClient MySqlClient = FonixEnvironment.GetDatabase().GetClient())
            {
                // Recorrido para el control del disparo del trigger en el user walks off
                foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    // Recorrido paa el control de la acción al activa el trigger de user-walks-off
                    foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // Tile pairing uses the live GetX/GetY of the two RoomItem objects, while
                        // the user check below uses coordinates read from the database. Both names
                        // are lowercased here, so capitalisation in stored base names does not
                        // matter in this handler.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_off_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_show_message"
                            && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            // A null row means the trigger has no wired_items entry; the pair is
                            // skipped and scanning goes on with the next action.
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                // A missing linked row does not stop the check; control falls
                                // through to the next linked id.
                                if (TriggerDb != null)
                                {
                                    // The (int) cast unboxes the DataRow value, so it succeeds
                                    // only when the column holds a boxed Int32; another numeric
                                    // type or DBNull raises InvalidCastException and ends the
                                    // scan.
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    // Example: the user stands at (4,7) and the Item222 row holds
                                    // (3,7), so there is no match. The Item333 row holds (4,7), so
                                    // WrdActSusurros runs and the method returns without reading
                                    // Item444 through Item666.
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        // Returning here, rather than breaking, leaves both
                                        // foreach loops at once, so no later trigger or action
                                        // pair is examined during this call.
                                        return;
                                    }
                                }
                                // The five linked ids are tried in the fixed order Item222,
                                // Item333, Item444, Item555, Item666. When the user stands on none
                                // of them, this pair costs one wired_items query plus five
                                // room_items queries.
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                // Item666 is the last linked slot; if its row is missing or does
                                // not match, this pair ends with no action and the inner loop
                                // moves on to the next action for the same trigger.
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                            }
                        }
                        // The teleport branch queries wired_items again for the same trigger. A
                        // trigger that shares its tile with both a message item and a teleport
                        // item therefore has its linked rows read once per action until one of
                        // them matches.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_off_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_teleport_to"
                            && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        // Only the user, trigger and action are handed over; none
                                        // of the room_items rows read here is passed on to the
                                        // helper.
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                            }
                        }
                        // For move_rotate the helper gets only the session and the action, so
                        // neither the trigger nor the matching linked row reaches it.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_off_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_move_rotate"
                            && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        // Example: the trigger and a move_rotate item both sit at
                                        // (2,2), the Item222 row holds (6,1) and the user stands
                                        // at (6,1). WrdActMove runs once and no other pair in the
                                        // room is examined.
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                            }
                        }
                        // Toggle takes its arguments in the order trigger, action, session, unlike
                        // the message and teleport helpers, which take the user first.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_off_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_toggle_state"
                            && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same unconditional pairing, for wf_trg_enter_room. Unlike the game and state-change
        /// handlers, every comparison here, move_rotate included, is exact and case-sensitive, so
        /// for example an action named WF_ACT_MOVE_ROTATE is not matched.
        /// </summary>
        public void WiredOnEnterRoom(GameClient Session, RoomUser User)
        {
                foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // Each enter-room trigger fires every supported action once, so two
                        // enter-room triggers and one show_message item give two WrdActSusurros
                        // calls for the same user.
                        if (trigger.GetBaseItem().Name == "wf_trg_enter_room" && action.GetBaseItem().Name == "wf_act_show_message")
                        {
                            WrdActSusurros(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_enter_room" && action.GetBaseItem().Name == "wf_act_teleport_to")
                        {
                            WrdActTeleport(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_enter_room" && action.GetBaseItem().Name == "wf_act_toggle_state")
                        {
                            WrdActToogle(trigger, action, Session);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_enter_room" && action.GetBaseItem().Name == "wf_act_move_rotate")
                        {
                            WrdActMove(Session, action);
                        }
                        
                    }
                }
        }
        /// <summary>
        /// Mirrors the walk-off handler for wf_trg_walks_on_furni, with the same tile pairing, the
        /// same wired_items and room_items lookups and the same rule that the first match fires one
        /// helper and ends the call.
        /// </summary>
        public void WiredOnFurni(GameClient Session, RoomUser User)
        {
            using (DatabaseClient MySqlClient = FonixEnvironment.GetDatabase().GetClient())
            {
                // Recorrido para el control del disparo del trigger en el user walks on
                foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    // Recorrido paa el control de la acción al activa el trigger de user-walks-on
                    foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // Because the action loop is inner, every action on one trigger's tile is
                        // tried before the next trigger; the first action whose linked tile
                        // matches the user ends the method.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_on_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_show_message"
                            && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    // Only X and Y are compared with the stored row; no height is
                                    // checked, so standing on the linked tile at any height
                                    // counts.
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActSusurros(User, trigger, action);
                                        return;
                                    }
                                }
                            }
                        }
                        // Teleport is reached for a pair only after the message check on that pair
                        // has failed to return; since the names differ, a given pair enters only
                        // one of these four branches.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_on_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_teleport_to"
                           && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActTeleport(User, trigger, action);
                                        return;
                                    }
                                }
                            }
                        }
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_on_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_move_rotate"
                           && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActMove(Session, action);
                                        return;
                                    }
                                }
                            }
                        }
                        // Toggle is the last of the four checks, but for a trigger sharing its
                        // tile with several kinds of action, the kind that fires first depends on
                        // the enumeration order of the action items in FloorItems, not on the
                        // order of these branches.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_walks_on_furni" && action.GetBaseItem().Name.ToLower() == "wf_act_toggle_state"
                           && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // Trigger que se dispara de la habitacion
                                DataRow TriggerDb = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item222"] + "'");
                                if (TriggerDb != null)
                                {
                                    int X = (int)TriggerDb["x"];
                                    int Y = (int)TriggerDb["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger2Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item333"] + "'");
                                if (Trigger2Db != null)
                                {
                                    int X = (int)Trigger2Db["x"];
                                    int Y = (int)Trigger2Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger3Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item444"] + "'");
                                if (Trigger3Db != null)
                                {
                                    int X = (int)Trigger3Db["x"];
                                    int Y = (int)Trigger3Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger4Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item555"] + "'");
                                if (Trigger4Db != null)
                                {
                                    int X = (int)Trigger4Db["x"];
                                    int Y = (int)Trigger4Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                                DataRow Trigger5Db = MySqlClient.query_assoc("SELECT * FROM room_items WHERE id = '" + Data["Item666"] + "'");
                                if (Trigger5Db != null)
                                {
                                    int X = (int)Trigger5Db["x"];
                                    int Y = (int)Trigger5Db["y"];
                                    if (User.X == X && User.Y == Y)
                                    {
                                        WrdActToogle(trigger, action, Session);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Pairs each periodic trigger with show_message actions on its own tile. It then keeps
        /// whispering at the stored interval on the calling thread while the user stays in the
        /// room.
        /// </summary>
        public void WiredPeriodically(GameClient Session, RoomUser User)
        {
            // The client stays open for as long as the wait loop below runs, because the using
            // block ends only after every pair has been processed.
            using (DatabaseClient MySqlClient = FonixEnvironment.GetDatabase().GetClient())
            {
                // Recorrido para el control del disparo del trigger del tiempo periodico
                foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    // Recorrido paa el control de la acción al activa el trigger de tiempo periodico
                    foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // Only show_message actions pair with the periodic trigger; teleport,
                        // toggle and move items on the same tile are ignored by this handler.
                        if (trigger.GetBaseItem().Name.ToLower() == "wf_trg_periodically" && action.GetBaseItem().Name.ToLower() == "wf_act_show_message" && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                        {
                            // Extrae los datos del trigger de la tabla wired_items mediante el ID de usuario del trigger de la habitacion
                            DataRow Data = MySqlClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + trigger.Id + "'");
                            if (Data != null)
                            {
                                // The unboxing cast needs a boxed Int32 in the Item2 column; any
                                // other type throws InvalidCastException before the loop starts.
                                int Item2 = (int)Data["Item2"];
                                // Integer division halves the stored value: Item2 = 10 gives 5
                                // seconds, or 5000 ms, while Item2 = 1 or -1 truncates to 0
                                // seconds, so the loop never runs.
                                int Seconds = Item2 / 2;
                                // Item2 of -2 or lower gives a negative interval, for example -2 →
                                // -1 s → -1000 ms, which Thread.Sleep rejects with
                                // ArgumentOutOfRangeException.
                                int Milliseconds = Seconds * 1000;
                                // The loop ends when Milliseconds is zero, when the trigger and
                                // action stop sharing a tile, or when the user has left the room.
                                while (Milliseconds != 0 && trigger.GetX == action.GetX && trigger.GetY == action.GetY)
                                {
                                    // The sleep comes before the first action, so the first call
                                    // happens one full interval after the loop starts. Meanwhile
                                    // this thread and both foreach loops are suspended, so a
                                    // second periodic pair in the room is reached only after this
                                    // loop ends.
                                    Thread.Sleep(Milliseconds);
                                    // This is a reference comparison: the loop also stops when the
                                    // room returns a different RoomUser object for the same
                                    // HabboId. Placing the check after the sleep means a user who
                                    // leaves during the wait gets no further call.
                                    if (trigger.GetRoom().GetRoomUserByHabbo(User.HabboId) != User)
                                        break;
                                    // The same trigger and action objects are reused each pass,
                                    // and the while test re-reads their live positions, so moving
                                    // either item off the shared tile ends the loop after the
                                    // current interval.
                                    WrdActSusurros(User, trigger, action);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Every says_something trigger whose keyword is the message is paired with every matching
        /// action in the room, with no tile check. Each action fires once for each such trigger.
        /// </summary>
        public void WiredSayKeyword(GameClient Session, RoomUser User, string Message)
        {
            using (DatabaseClient MySqlClient = FonixEnvironment.GetDatabase().GetClient())
            {
                // Each says_something trigger's keyword is read once per chat line.
                HashSet<uint> Heard = new HashSet<uint>();
                // This first pass collects the ids of triggers whose keyword equals the message,
                // so the nested loop below only consults the set and never reads settings itself.
                foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    if (trigger.GetBaseItem().Name != "wf_trg_says_something")
                        continue;
                    // GetSettings returns a DataRow for the trigger; a null result leaves the
                    // trigger out of Heard, so it never fires.
                    DataRow Keyword = GetSettings(trigger);
                    // String == is an ordinal, case-sensitive comparison of the whole message:
                    // with keyword "hola", the message "hola" matches, while "Hola" and "hola
                    // amigos" do not.
                    if (Keyword != null && (string)Keyword["Keyword"] == Message)
                        Heard.Add(trigger.Id);
                }

                // Control de la acción
                foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    // Control del trigger
                    foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // Keyword triggers not in Heard are skipped here. Any other item also gets
                        // past this test, but then matches none of the checks below, since each
                        // one requires the says_something name.
                        if (trigger.GetBaseItem().Name == "wf_trg_says_something" && !Heard.Contains(trigger.Id))
                            continue;
                        // Message, teleport and toggle names are compared exactly; only the
                        // move_rotate check lowercases the action name.
                        if (trigger.GetBaseItem().Name == "wf_trg_says_something" && action.GetBaseItem().Name == "wf_act_show_message")
                        {
                            WrdActSusurros(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_says_something" && action.GetBaseItem().Name == "wf_act_teleport_to")
                        {
                            WrdActTeleport(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_says_something" && action.GetBaseItem().Name == "wf_act_toggle_state")
                        {
                            WrdActToogle(trigger, action, Session);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_says_something" && action.GetBaseItem().Name.ToLower() == "wf_act_move_rotate")
                        {
                            WrdActMove(Session, action);
                        }
                    }
                }
            }
        }

        public void WiredScoreAchieved(GameClient Session, RoomUser User)
        {
        }
        
        /// <summary>
        /// Same pairing for wf_trg_state_changed. The parameters carry no changed item, so every
        /// state-change trigger in the room fires every supported action, wherever it stands and
        /// whichever item changed.
        /// </summary>
        public void WiredStateIsChanged(GameClient Session, RoomUser User)
        {
                foreach (RoomItem action in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                {
                    foreach (RoomItem trigger in Session.GetHabbo().CurrentRoom.FloorItems.Values)
                    {
                        // No tile or database check applies: one state-change trigger and one
                        // toggle_state item in the room mean WrdActToogle runs once per call.
                        if (trigger.GetBaseItem().Name == "wf_trg_state_changed" && action.GetBaseItem().Name == "wf_act_show_message")
                        {
                            WrdActSusurros(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_state_changed" && action.GetBaseItem().Name == "wf_act_teleport_to")
                        {
                            WrdActTeleport(User, trigger, action);
                        }
                        if (trigger.GetBaseItem().Name == "wf_trg_state_changed" && action.GetBaseItem().Name == "wf_act_toggle_state")
                        {
                            WrdActToogle(trigger, action, Session);
                        }
                        // As in the game handlers, only this move_rotate comparison lowercases the
                        // action name; the trigger name is still compared exactly.
                        if (trigger.GetBaseItem().Name == "wf_trg_state_changed" && action.GetBaseItem().Name.ToLower() == "wf_act_move_rotate")
                        {
                            WrdActMove(Session, action);
                        }

                    }
                }
        }
    }
}
