/*
 * Responds when a user with rights uses a wired furniture item: it marks the item active and sends
 * that user one configuration packet built from the item's stored settings. OnTrigger holds all
 * the behaviour. It returns at once if the user lacks rights, sets the item's extra data and
 * updates its state, then picks one branch by the lower-cased base item name. Most branches read
 * the item's row from the wired_items table, with the database client disposed right after the
 * read. They then write a fixed integer prefix, an optional list of furni slot values, the sprite
 * id and item id, and a tail that depends on the branch. A name that no branch matches still gets
 * the state change but no packet.
 */
using System;
using System.Data;

using Dallatro.Messages;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Items.Interactors
{
    /// <summary>
    /// A furni interactor whose place and remove hooks have empty bodies, so its only effect comes
    /// from OnTrigger. The code shown here runs only SELECT queries against wired_items and sends
    /// its packets only to the triggering session.
    /// </summary>
    class Interactorwired : FurniInteractor
    {
        /// <summary>
        /// Placing the item runs no setup, so nothing here creates a wired_items row. Branches that
        /// test the row for null fall back to an empty configuration when it is missing.
        /// </summary>
        internal override void OnPlace(GameClient Session, RoomItem Item)
        {
        }

        /// <summary>
        /// Removing the item has no effect in this class, so any wired_items row for the item is
        /// neither read nor deleted here.
        /// </summary>
        internal override void OnRemove(GameClient Session, RoomItem Item)
        {
        }

        /// <summary>
        /// Reached when a user uses the item. The reply packet goes only to Session and never to
        /// other users in the room. Each branch is picked by the item's base name, and within a
        /// branch the packet layout depends on the stored row, as traced below.
        /// </summary>
        internal override void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User2)
        {
            // A user without rights gets no state change and no packet. The return comes before
            // ExtraData is set, so the item keeps its current look.
            if (!UserHasRights)
                return;

            // ExtraData is set to "1" on every use by a user with rights, whatever the item name.
            // That includes names that no branch below matches.
            Item.ExtraData = "1";
            // This runs before any database work. The state update therefore stays in place even
            // if a later query or an (int) unboxing cast throws partway through a branch.
            Item.UpdateState(false, true);
            // Left unassigned here and built fresh in each branch. Every path that reaches
            // SendMessage creates a new message first, so no two uses share a buffer.
            ServerMessage message;
           

            // The name is lower-cased before each comparison, so a stored name in any letter case
            // matches. The chain is tested top to bottom, and GetBaseItem().Name.ToLower() is
            // recomputed for each test until one matches. A name near the end of the chain
            // therefore pays for every comparison above it.
            if (Item.GetBaseItem().Name.ToLower() == "wf_trg_enter_room")
            {
                // Branches for names starting with wf_trg_ use header 650. Every other branch uses
                // 651. Every branch then writes the same first three integers: 0, then 5, then a
                // furni count. The count is 0 here because this branch sends no slot values.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                // The count written here must equal the number of slot integers that follow. This
                // branch writes none, so the next value is the sprite id.
                message.AppendInt32(0);
                // The sprite id and the item id always come right after the slot list and before
                // any tail, in every branch of this method.
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // The tail is one fixed string. It does not depend on stored settings, which is
                // why this branch makes no database read.
                message.AppendStringWithBreak("\u0002HHSAH");
                // The packet goes only to the user who triggered the item.
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_periodically")
            {
                // Arg1 holds the Item2 column of the item's wired_items row, read as an integer in
                // a single query.
                int Arg1;
                // The using statement disposes the client right after the one statement it guards.
                // The connection is held only for the read, not while the packet is built and
                // sent.
                using (DatabaseClient Adapter = FonixEnvironment.GetDatabase().GetClient())
                     Arg1 = Adapter.ReadInt32("SELECT Item2 FROM wired_items WHERE item_id = '" + Item.Id + "'");

                // Header 650 with a furni count of 0. After the item id comes a tail of two
                // identical blocks. Each block is the integer 1, the stored Item2 value, and a
                // fixed string.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // Worked example: with Item2 = 10, the tail is 1, 10, string, then 1, 10, string
                // again. Both blocks come from the same Arg1, so they always carry the same value.
                message.AppendInt32(1);
                message.AppendInt32(Arg1);
                message.AppendStringWithBreak("HRAH");
                message.AppendInt32(1);
                message.AppendInt32(Arg1);
                message.AppendStringWithBreak("HRAH");
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_says_something")
            {
                // Args1 ends up as the stored Keyword, or an empty string when the existence check
                // finds no row. Both arms below assign it before it is used.
                string Args1;
                using (DatabaseClient Adapter = FonixEnvironment.GetDatabase().GetClient())
                {
                    // Two queries run on one connection. query_assoc first checks that a row
                    // exists, and only then does query_string read Keyword. If no row exists, the
                    // branch sends an empty keyword instead of reading a missing value.
                    if (Adapter.query_assoc("SELECT Keyword FROM wired_items WHERE item_id = '" + Item.Id + "' LIMIT 1") != null)
                    {
                        // Both queries use LIMIT 1, so if several rows share this item id, only
                        // the first one the database returns is used.
                        Args1 = Adapter.query_string("SELECT Keyword FROM wired_items WHERE item_id = '" + Item.Id + "' LIMIT 1");
                    }
                    else
                    {
                        // With no stored row the keyword is empty. The client still gets a
                        // complete packet with an empty last field.
                        Args1 = "";
                    }
                }

                // Same prefix as the enter-room trigger: header 650, 0, 5, a furni count of 0,
                // sprite id, item id.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // The keyword is the whole tail. For example, a stored keyword of "hello" becomes
                // the only string after the item id.
                message.AppendStringWithBreak(Args1);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_at_given_time")
            {
                // Read the same way as in the periodic branch: Item2 of the item's row becomes
                // Arg1 in a single query.
                int Arg1;
                using (DatabaseClient Adapter = FonixEnvironment.GetDatabase().GetClient())
                     Arg1 = Adapter.ReadInt32("SELECT Item2 FROM wired_items WHERE item_id = '" + Item.Id + "'");

                // Header 650 and a furni count of 0, like the other trigger branches that send no
                // slots.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // The tail has the same layout as the periodic branch except for its fixed string.
                // For example, Item2 = 4 gives 1, 4, string, 1, 4, string.
                message.AppendInt32(1);
                message.AppendInt32(Arg1);
                message.AppendStringWithBreak("IKH");
                message.AppendInt32(1);
                message.AppendInt32(Arg1);
                message.AppendStringWithBreak("IKH");
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_score_achieved")
            {
                // Again Item2 supplies Arg1, here for the score-achieved trigger. The read sits in
                // its own using block, so the connection is released before the packet is built.
                int Arg1;
                using (DatabaseClient Adapter = FonixEnvironment.GetDatabase().GetClient())
                    Arg1 = Adapter.ReadInt32("SELECT Item2 FROM wired_items WHERE item_id = '" + Item.Id + "'");

                // Same prefix as the other trigger branches, with a furni count of 0.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // The tail is two identical blocks built from Arg1, each closed by this branch's
                // own fixed string. For example, Item2 = 250 gives 1, 250, string, 1, 250, string.
                message.AppendInt32(1);
                message.AppendInt32(Arg1);
                message.AppendStringWithBreak("HRBH");
                message.AppendInt32(1);
                message.AppendInt32(Arg1);
                message.AppendStringWithBreak("HRBH");
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_game_ends")
            {
                // Makes no database read. The game-ends and game-starts branches write the same
                // integers and the same fixed string, so their packets differ only in sprite id
                // and item id.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                message.AppendStringWithBreak("\u0002HHPBH");
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_game_starts")
            {
                // Same layout as the game-ends branch, with the same fixed tail string.
                message= new ServerMessage(650);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                message.AppendStringWithBreak("\u0002HHPBH");
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_walks_off_furni")
            {

                // GetInfo holds the whole wired_items row for the item, or null when query_assoc
                // returns none. Each column is later read with an (int) unboxing cast. So every
                // slot column must be stored as a 32-bit integer, because unboxing a long, a
                // string or DBNull to int throws InvalidCastException.
                DataRow GetInfo = null;

                // SELECT * fetches every column, but this branch reads only the five slot columns
                // Item222 through Item666.
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                    GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                // A missing row skips the slot checks and goes to the final else. That sends the
                // same empty-list packet as a row whose slots are all zero.
                if (GetInfo != null)
                {
                    // Slots are tested from the highest (Item666) down. The count written is the
                    // position of the highest non-zero slot, and every slot below it is written
                    // even if it is zero. Example: Item222 = 31, Item333 = 0, Item444 = 58 and the
                    // rest zero gives count 3 and the values 31, 0, 58.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    // Count 5, followed by all five slot values in column order Item222 to
                    // Item666. The sprite id and item id come after them.
                    message.AppendInt32(5);
                    message.AppendInt32((int)GetInfo["Item222"]);
                    message.AppendInt32((int)GetInfo["Item333"]);
                    message.AppendInt32((int)GetInfo["Item444"]);
                    message.AppendInt32((int)GetInfo["Item555"]);
                    message.AppendInt32((int)GetInfo["Item666"]);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                    // Item666 is zero here, so the count is 4 and only Item222 to Item555 are
                    // written. Any of those may still be zero.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(4);
                    message.AppendInt32((int)GetInfo["Item222"]);
                    message.AppendInt32((int)GetInfo["Item333"]);
                    message.AppendInt32((int)GetInfo["Item444"]);
                    message.AppendInt32((int)GetInfo["Item555"]);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                    // Count 3: Item555 and Item666 are zero. Item222, Item333 and Item444 are
                    // written in that order.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(3);
                    message.AppendInt32((int)GetInfo["Item222"]);
                    message.AppendInt32((int)GetInfo["Item333"]);
                    message.AppendInt32((int)GetInfo["Item444"]);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                    // Count 2: only Item222 and Item333 are written. Example: Item222 = 0 and
                    // Item333 = 14 still gives count 2, with the values 0 and 14.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(2);
                    message.AppendInt32((int)GetInfo["Item222"]);
                    message.AppendInt32((int)GetInfo["Item333"]);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                    // Count 1: Item222 is the only non-zero slot. Example: Item222 = 77 gives 0,
                    // 5, 1, 77, sprite id, item id, then the two tail strings.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(1);
                    message.AppendInt32((int)GetInfo["Item222"]);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                    }
                    else
                    {
                        // All five slots are zero, so the count is 0 and no slot values are
                        // written. The same two tail strings still follow the item id.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                }
                else
                {
                    // No row: this packet is identical to the all-zero case, so the client cannot
                    // tell an item that was never configured from one with no furni chosen.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_walks_on_furni")
            {

                // Same row read and slot selection as the walks-off branch, with the same tail
                // strings. For the same stored row, the two triggers send packets that differ only
                // in sprite id and item id.
                DataRow GetInfo = null;

                // The whole row is read once. The connection is disposed before any column is
                // unboxed, so all later reads work on the fetched row.
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                     GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                if (GetInfo != null)
                {
                    // The highest non-zero slot sets the count. Example: Item222 = 5, Item333 = 9
                    // and the rest zero gives count 2 and the values 5, 9.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(5);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32((int)GetInfo["Item666"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                        // Count 4: Item222 to Item555 are written, in column order.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(4);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                        // Count 3: Item222 to Item444 are written. Item555 and Item666 are zero by
                        // this point.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(3);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                        // Count 2, with Item222 and Item333. Item222 is written even when it is
                        // zero.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                        // Count 1, with only Item222. Example: Item222 = 3 gives 0, 5, 1, 3,
                        // sprite id, item id.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                    else
                    {
                        // All slots are zero: count 0 and no slot values, followed by the same two
                        // tail strings.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHIH");
                        message.AppendStringWithBreak("HHIH");
                        Session.SendMessage(message);
                    }
                }
                else
                {
                    // No row: the same packet as the all-zero case.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIH");
                    message.AppendStringWithBreak("HHIH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_trg_state_changed")
            {

                // The same highest-non-zero-slot logic again, for the state-changed trigger. Only
                // the fixed tail string differs from the two walk branches.
                DataRow GetInfo = null;

                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                     GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                if (GetInfo != null)
                {
                    // Example: Item222 = 8, Item333 = 8, Item444 = 0, Item555 = 0 and Item666 = 2
                    // takes this arm. It writes count 5 and the values 8, 8, 0, 0, 2.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(5);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32((int)GetInfo["Item666"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPAH");
                        message.AppendStringWithBreak("HHPAH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                        // Count 4: the values Item222 to Item555 are written, followed by the tail
                        // string pair.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(4);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPAH");
                        message.AppendStringWithBreak("HHPAH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                        // Count 3: the values Item222 to Item444 are written.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(3);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPAH");
                        message.AppendStringWithBreak("HHPAH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                        // Count 2: the values Item222 and Item333 are written.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPAH");
                        message.AppendStringWithBreak("HHPAH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                        // Count 1: only Item222 is written.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPAH");
                        message.AppendStringWithBreak("HHPAH");
                        Session.SendMessage(message);
                    }
                    else
                    {
                        // All slots are zero, so count 0 is followed straight by the sprite id and
                        // item id.
                        message = new ServerMessage(650);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPAH");
                        message.AppendStringWithBreak("HHPAH");
                        Session.SendMessage(message);
                    }
                }
                else
                {
                    // No row: the same as the all-zero case, with the same tail strings.
                    message = new ServerMessage(650);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHPAH");
                    message.AppendStringWithBreak("HHPAH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_move_rotate")
            {

                // Header 651 for this action, with the same slot list logic. When at least one
                // slot is non-zero, the tail also carries the Item2 and Item3 columns.
                DataRow GetInfo = null;

                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                    GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                if (GetInfo != null)
                {
                    // Item666 non-zero: all five slots are written with count 5, then the settings
                    // tail.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(5);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32((int)GetInfo["Item666"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        // The settings block is 2, Item2, 1, Item3 and a fixed string, written
                        // twice. Example: Item2 = 4 and Item3 = 1 give 2, 4, 1, 1, string, then 2,
                        // 4, 1, 1, string.
                        message.AppendInt32(2);
                        // Item2 and Item3 are unboxed with (int) like the slot columns, so they
                        // too must be stored as 32-bit integers for the cast to succeed.
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                        // Count 4 arm. After the slots and ids comes the same doubled Item2/Item3
                        // settings block.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(4);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                        // Count 3 arm, with the doubled settings block after the item id.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(3);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                        // Count 2 arm. Example: Item222 = 20, Item333 = 21, Item2 = 1, Item3 = 2
                        // writes 2, 20, 21, the ids, then 2, 1, 1, 2, string twice.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                        // Count 1 arm: only Item222 among the slots, then the settings block
                        // twice.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item2"]);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item3"]);
                        message.AppendStringWithBreak("PAHH");
                        Session.SendMessage(message);
                    }
                    else
                    {
                        // With no non-zero slot, the settings block is dropped. Item2 and Item3
                        // are not read, and a different fixed string is written twice, so stored
                        // move or rotate values are not sent when no furni is selected.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("JHHHPAHH");
                        message.AppendStringWithBreak("JHHHPAHH");
                        Session.SendMessage(message);
                    }
                }
                else
                {
                    // No row: the same packet as the all-zero arm, with the same fixed string
                    // pair.
                    message = new ServerMessage(651);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("JHHHPAHH");
                    message.AppendStringWithBreak("JHHHPAHH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_teleport_to")
            {

                // Same slot logic as the trigger branches but with header 651. The tail is a fixed
                // string pair, and no settings columns are read.
                DataRow GetInfo = null;
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                    GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                if (GetInfo != null)
                {
                    // Count 5 when Item666 is non-zero; all five slots are written.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(5);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32((int)GetInfo["Item666"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPBHH");
                        message.AppendStringWithBreak("HHPBHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                        // Count 4: the values Item222 to Item555 are written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(4);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPBHH");
                        message.AppendStringWithBreak("HHPBHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                        // Count 3: the values Item222 to Item444 are written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(3);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPBHH");
                        message.AppendStringWithBreak("HHPBHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                        // Count 2: the values Item222 and Item333 are written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPBHH");
                        message.AppendStringWithBreak("HHPBHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                        // Count 1: only Item222 is written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPBHH");
                        message.AppendStringWithBreak("HHPBHH");
                        Session.SendMessage(message);
                    }
                    else
                    {
                        // All slots zero: count 0, then the ids and the same tail pair.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHPBHH");
                        message.AppendStringWithBreak("HHPBHH");
                        Session.SendMessage(message);
                    }

                }
                else
                {
                    // No row: identical to the all-zero arm.
                    message = new ServerMessage(651);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHPBHH");
                    message.AppendStringWithBreak("HHPBHH");
                    Session.SendMessage(message);
                }

            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_show_message")
            {
                // Args1 starts empty, and both arms below assign it again before the packet is
                // built.
                string Args1 = "";
                using (DatabaseClient Adapter = FonixEnvironment.GetDatabase().GetClient())
                {
                    // Row existence is checked with query_assoc before query_string reads msg.
                    // That is two queries on one connection; if no row exists, the message stays
                    // empty.
                    if (Adapter.query_assoc("SELECT msg FROM wired_items WHERE item_id = '" + Item.Id + "' LIMIT 1") != null)
                    {
                        Args1 = Adapter.query_string("SELECT msg FROM wired_items WHERE item_id = '" + Item.Id + "' LIMIT 1");
                    }
                    else
                    {
                        Args1 = "";
                    }
                }

                // Count 0: this action sends no slot list, only the stored text and a fixed
                // string.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // The stored text comes first, then a fixed string. For example, a stored msg of
                // "Welcome" puts "Welcome" right after the item id, followed by that string.
                message.AppendStringWithBreak(Args1);
                message.AppendStringWithBreak("HHSAHH");
                Session.SendMessage(message);
            }

            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_match_to_sshot")
            {

                // Snapshot matching uses the same slot list logic with header 651 and its own
                // fixed tail string pair.
                DataRow GetInfo = null;

                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                     GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                if (GetInfo != null)
                {
                    // Count 5: all five slots are written when Item666 is non-zero.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(5);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32((int)GetInfo["Item666"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHKHH");
                        message.AppendStringWithBreak("HHKHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                        // Count 4: the values Item222 to Item555 are written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(4);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHKHH");
                        message.AppendStringWithBreak("HHKHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                        // Count 3: the values Item222 to Item444 are written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(3);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHKHH");
                        message.AppendStringWithBreak("HHKHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                        // Count 2: the values Item222 and Item333 are written.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHKHH");
                        message.AppendStringWithBreak("HHKHH");
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                        // Count 1. Example: Item222 = 60 gives 0, 5, 1, 60, sprite id, item id and
                        // the tail pair.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHKHH");
                        message.AppendStringWithBreak("HHKHH");
                        Session.SendMessage(message);
                    }
                    else
                    {
                        // All slots zero: count 0 with the usual tail pair.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHKHH");
                        message.AppendStringWithBreak("HHKHH");
                        Session.SendMessage(message);
                    }
                }
                else
                {
                    // No row: the same as the all-zero arm.
                    message = new ServerMessage(651);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHKHH");
                    message.AppendStringWithBreak("HHKHH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_reset_timers")
            {
                // timer is the Item222 column, read on its own with ReadInt32 rather than through
                // the full row.
                int timer = 0;
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                    timer = dbClient.ReadInt32("SELECT Item222 FROM wired_items WHERE item_id = '" + Item.Id + "'");

                // Zero takes the else arm, which writes two copies of the default string. Any
                // non-zero value builds the prefix here and then picks its strings by exact value.
                if (timer != 0)
                {
                    message = new ServerMessage(651);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    // Values 1 to 20 each map to their own fixed string, written twice. Example:
                    // timer = 3 writes that value's string twice, then the default string once
                    // more after the chain, three tail strings in all.
                    if (timer == 1)
                    {
                        message.AppendStringWithBreak("HHIIH");
                        message.AppendStringWithBreak("HHIIH");
                    }
                    else if (timer == 2)
                    {
                        message.AppendStringWithBreak("HHIJH");
                        message.AppendStringWithBreak("HHIJH");
                    }
                    else if (timer == 3)
                    {
                        message.AppendStringWithBreak("HHIKH");
                        message.AppendStringWithBreak("HHIKH");
                    }
                    else if (timer == 4)
                    {
                        message.AppendStringWithBreak("HHIPAH");
                        message.AppendStringWithBreak("HHIPAH");
                    }
                    else if (timer == 5)
                    {
                        message.AppendStringWithBreak("HHIQAH");
                        message.AppendStringWithBreak("HHIQAH");
                    }
                    else if (timer == 6)
                    {
                        message.AppendStringWithBreak("HHIRAH");
                        message.AppendStringWithBreak("HHIRAH");
                    }
                    else if (timer == 7)
                    {
                        message.AppendStringWithBreak("HHISAH");
                        message.AppendStringWithBreak("HHISAH");
                    }
                    else if (timer == 8)
                    {
                        message.AppendStringWithBreak("HHIPBH");
                        message.AppendStringWithBreak("HHIPBH");
                    }
                    else if (timer == 9)
                    {
                        message.AppendStringWithBreak("HHIQBH");
                        message.AppendStringWithBreak("HHIQBH");
                    }
                    else if (timer == 10)
                    {
                        message.AppendStringWithBreak("HHIRBH");
                        message.AppendStringWithBreak("HHIRBH");
                    }
                    else if (timer == 11)
                    {
                        message.AppendStringWithBreak("HHISBH");
                        message.AppendStringWithBreak("HHISBH");
                    }
                    else if (timer == 12)
                    {
                        message.AppendStringWithBreak("HHIPCH");
                        message.AppendStringWithBreak("HHIPCH");
                    }
                    else if (timer == 13)
                    {
                        message.AppendStringWithBreak("HHIQCH");
                        message.AppendStringWithBreak("HHIQCH");
                    }
                    else if (timer == 14)
                    {
                        message.AppendStringWithBreak("HHIRCH");
                        message.AppendStringWithBreak("HHIRCH");
                    }
                    else if (timer == 15)
                    {
                        message.AppendStringWithBreak("HHISCH");
                        message.AppendStringWithBreak("HHISCH");
                    }
                    else if (timer == 16)
                    {
                        message.AppendStringWithBreak("HHIPDH");
                        message.AppendStringWithBreak("HHIPDH");
                    }
                    else if (timer == 17)
                    {
                        message.AppendStringWithBreak("HHIQDH");
                        message.AppendStringWithBreak("HHIQDH");
                    }
                    else if (timer == 18)
                    {
                        // Unlike its neighbours, value 18's string is one character longer. It is
                        // used exactly as written.
                        message.AppendStringWithBreak("HHIRDHH");
                        message.AppendStringWithBreak("HHIRDHH");
                    }
                    else if (timer == 19)
                    {
                        message.AppendStringWithBreak("HHISDH");
                        message.AppendStringWithBreak("HHISDH");
                    }
                    else if (timer == 20)
                    {
                        message.AppendStringWithBreak("HHIPEH");
                        message.AppendStringWithBreak("HHIPEH");
                    }
                    else
                    {
                        // Any non-zero value outside 1 to 20, such as 25 or -1, writes the default
                        // string once here. With the append after the chain that makes two copies,
                        // the same tail as the zero case.
                        message.AppendStringWithBreak("HHIHH");
                    }
                    // Runs after every arm of the value chain. Values 1 to 20 therefore end with
                    // three tail strings, and other non-zero values with two.
                    message.AppendStringWithBreak("HHIHH");
                    Session.SendMessage(message);
                }
                else
                {
                    // timer = 0: count 0, the ids, and the default string twice. No value lookup
                    // is done.
                    message = new ServerMessage(651);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHIHH");
                    message.AppendStringWithBreak("HHIHH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_give_score")
            {
                // Both values are read inside a single using block, so the two queries share one
                // connection.
                int Arg1;
                int Arg2;

                using (DatabaseClient Adapter = FonixEnvironment.GetDatabase().GetClient())
                {
                    // Arg1 is Item2 and Arg2 is Item3, each fetched by its own ReadInt32 query.
                    Arg1 = Adapter.ReadInt32("SELECT Item2 FROM wired_items WHERE item_id = '" + Item.Id + "'");
                    Arg2 = Adapter.ReadInt32("SELECT Item3 FROM wired_items WHERE item_id = '" + Item.Id + "'");
                }

                // Header 651 with count 0, because this action sends no slot list.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                // The tail block is 2, Item2, Item3 and a fixed string, written twice. Example:
                // Item2 = 10 and Item3 = 3 give 2, 10, 3, string, 2, 10, 3, string.
                message.AppendInt32(2);
                message.AppendInt32(Arg1);
                message.AppendInt32(Arg2);
                message.AppendStringWithBreak("HRAHH");
                message.AppendInt32(2);
                message.AppendInt32(Arg1);
                message.AppendInt32(Arg2);
                message.AppendStringWithBreak("HRAHH");
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_act_toggle_state")
            {

                // Same slot logic as the other furni branches. The tail strings are then chosen by
                // searching for a value across Item333 to Item777.
                DataRow GetInfo = null;

                // The whole row is fetched so that all slot columns and Item777 can be read.
                // Item777 is used only for the tail choice and is never written as a slot.
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                    GetInfo = dbClient.query_assoc("SELECT * FROM wired_items WHERE item_id = '" + Item.Id + "'");

                if (GetInfo != null)
                {
                    // Count 5 arm: all five slots are written, then the value search picks the
                    // tail.
                    if ((int)GetInfo["Item666"] != 0)
                    {
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(5);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32((int)GetInfo["Item666"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        // The tests run by value, 1, then 2, up to 20. Each test asks whether any
                        // of Item333, Item444, Item555, Item666 or Item777 holds that value, so
                        // the smallest such value wins whatever column it is in. Example: Item333
                        // = 7 and Item777 = 3 select the value-3 string. Item222 is never tested.
                        if ((int)GetInfo["Item333"] == 1 || (int)GetInfo["Item444"] == 1 || (int)GetInfo["Item555"] == 1 || (int)GetInfo["Item666"] == 1 || (int)GetInfo["Item777"] == 1)
                        {
                            // Each matched value writes its own fixed string twice.
                            message.AppendStringWithBreak("HHHIH");
                            message.AppendStringWithBreak("HHHIH");
                        }
                        else if ((int)GetInfo["Item333"] == 2 || (int)GetInfo["Item444"] == 2 || (int)GetInfo["Item555"] == 2 || (int)GetInfo["Item666"] == 2 || (int)GetInfo["Item777"] == 2)
                        {
                            message.AppendStringWithBreak("HHHJH");
                            message.AppendStringWithBreak("HHHJH");
                        }
                        else if ((int)GetInfo["Item333"] == 3 || (int)GetInfo["Item444"] == 3 || (int)GetInfo["Item555"] == 3 || (int)GetInfo["Item666"] == 3 || (int)GetInfo["Item777"] == 3)
                        {
                            message.AppendStringWithBreak("HHHKH");
                            message.AppendStringWithBreak("HHHKH");
                        }
                        else if ((int)GetInfo["Item333"] == 4 || (int)GetInfo["Item444"] == 4 || (int)GetInfo["Item555"] == 4 || (int)GetInfo["Item666"] == 4 || (int)GetInfo["Item777"] == 4)
                        {
                            message.AppendStringWithBreak("HHHPAH");
                            message.AppendStringWithBreak("HHHPAH");
                        }
                        else if ((int)GetInfo["Item333"] == 5 || (int)GetInfo["Item444"] == 5 || (int)GetInfo["Item555"] == 5 || (int)GetInfo["Item666"] == 5 || (int)GetInfo["Item777"] == 5)
                        {
                            message.AppendStringWithBreak("HHHQAH");
                            message.AppendStringWithBreak("HHHQAH");
                        }
                        else if ((int)GetInfo["Item333"] == 6 || (int)GetInfo["Item444"] == 6 || (int)GetInfo["Item555"] == 6 || (int)GetInfo["Item666"] == 6 || (int)GetInfo["Item777"] == 6)
                        {
                            message.AppendStringWithBreak("HHHRAH");
                            message.AppendStringWithBreak("HHHRAH");
                        }
                        else if ((int)GetInfo["Item333"] == 7 || (int)GetInfo["Item444"] == 7 || (int)GetInfo["Item555"] == 7 || (int)GetInfo["Item666"] == 7 || (int)GetInfo["Item777"] == 7)
                        {
                            message.AppendStringWithBreak("HHHSAH");
                            message.AppendStringWithBreak("HHHSAH");
                        }
                        else if ((int)GetInfo["Item333"] == 8 || (int)GetInfo["Item444"] == 8 || (int)GetInfo["Item555"] == 8 || (int)GetInfo["Item666"] == 8 || (int)GetInfo["Item777"] == 8)
                        {
                            message.AppendStringWithBreak("HHHPBH");
                            message.AppendStringWithBreak("HHHPBH");
                        }
                        else if ((int)GetInfo["Item333"] == 9 || (int)GetInfo["Item444"] == 9 || (int)GetInfo["Item555"] == 9 || (int)GetInfo["Item666"] == 9 || (int)GetInfo["Item777"] == 9)
                        {
                            message.AppendStringWithBreak("HHHQBH");
                            message.AppendStringWithBreak("HHHQBH");
                        }
                        else if ((int)GetInfo["Item333"] == 10 || (int)GetInfo["Item444"] == 10 || (int)GetInfo["Item555"] == 10 || (int)GetInfo["Item666"] == 10 || (int)GetInfo["Item777"] == 10)
                        {
                            message.AppendStringWithBreak("HHHRBH");
                            message.AppendStringWithBreak("HHHRBH");
                        }
                        else if ((int)GetInfo["Item333"] == 11 || (int)GetInfo["Item444"] == 11 || (int)GetInfo["Item555"] == 11 || (int)GetInfo["Item666"] == 11 || (int)GetInfo["Item777"] == 11)
                        {
                            message.AppendStringWithBreak("HHHSBH");
                            message.AppendStringWithBreak("HHHSBH");
                        }
                        else if ((int)GetInfo["Item333"] == 12 || (int)GetInfo["Item444"] == 12 || (int)GetInfo["Item555"] == 12 || (int)GetInfo["Item666"] == 12 || (int)GetInfo["Item777"] == 12)
                        {
                            message.AppendStringWithBreak("HHHPCH");
                            message.AppendStringWithBreak("HHHPCH");
                        }
                        else if ((int)GetInfo["Item333"] == 13 || (int)GetInfo["Item444"] == 13 || (int)GetInfo["Item555"] == 13 || (int)GetInfo["Item666"] == 13 || (int)GetInfo["Item777"] == 13)
                        {
                            message.AppendStringWithBreak("HHHQCH");
                            message.AppendStringWithBreak("HHHQCH");
                        }
                        else if ((int)GetInfo["Item333"] == 14 || (int)GetInfo["Item444"] == 14 || (int)GetInfo["Item555"] == 14 || (int)GetInfo["Item666"] == 14 || (int)GetInfo["Item777"] == 14)
                        {
                            message.AppendStringWithBreak("HHHRCH");
                            message.AppendStringWithBreak("HHHRCH");
                        }
                        else if ((int)GetInfo["Item333"] == 15 || (int)GetInfo["Item444"] == 15 || (int)GetInfo["Item555"] == 15 || (int)GetInfo["Item666"] == 15 || (int)GetInfo["Item777"] == 15)
                        {
                            message.AppendStringWithBreak("HHHSCH");
                            message.AppendStringWithBreak("HHHSCH");
                        }
                        else if ((int)GetInfo["Item333"] == 16 || (int)GetInfo["Item444"] == 16 || (int)GetInfo["Item555"] == 16 || (int)GetInfo["Item666"] == 16 || (int)GetInfo["Item777"] == 16)
                        {
                            message.AppendStringWithBreak("HHHPDH");
                            message.AppendStringWithBreak("HHHPDH");
                        }
                        else if ((int)GetInfo["Item333"] == 17 || (int)GetInfo["Item444"] == 17 || (int)GetInfo["Item555"] == 17 || (int)GetInfo["Item666"] == 17 || (int)GetInfo["Item777"] == 17)
                        {
                            message.AppendStringWithBreak("HHHQDH");
                            message.AppendStringWithBreak("HHHQDH");
                        }
                        else if ((int)GetInfo["Item333"] == 18 || (int)GetInfo["Item444"] == 18 || (int)GetInfo["Item555"] == 18 || (int)GetInfo["Item666"] == 18 || (int)GetInfo["Item777"] == 18)
                        {
                            // Value 18's string is one character longer than the others and is
                            // sent as written.
                            message.AppendStringWithBreak("HHHRDHH");
                            message.AppendStringWithBreak("HHHRDHH");
                        }
                        else if ((int)GetInfo["Item333"] == 19 || (int)GetInfo["Item444"] == 19 || (int)GetInfo["Item555"] == 19 || (int)GetInfo["Item666"] == 19 || (int)GetInfo["Item777"] == 19)
                        {
                            message.AppendStringWithBreak("HHHSDH");
                            message.AppendStringWithBreak("HHHSDH");
                        }
                        else if ((int)GetInfo["Item333"] == 20 || (int)GetInfo["Item444"] == 20 || (int)GetInfo["Item555"] == 20 || (int)GetInfo["Item666"] == 20 || (int)GetInfo["Item777"] == 20)
                        {
                            message.AppendStringWithBreak("HHHPEH");
                            message.AppendStringWithBreak("HHHPEH");
                        }
                        else
                        {
                            // No searched column holds a value from 1 to 20, for example Item666 =
                            // 40 with the rest zero. A default string pair is sent instead.
                            message.AppendStringWithBreak("HHHHH");
                            message.AppendStringWithBreak("HHHHH");
                        }
                        // Sent once after the value chain, so this arm always ends with exactly
                        // two tail strings.
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item555"] != 0)
                    {
                        // Count 4 arm. Item666 is zero here, but the value search still reads it
                        // and Item777.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(4);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32((int)GetInfo["Item555"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        // Example: Item222 = 12, Item333 = 2, Item444 = 0 and Item555 = 30 gives
                        // count 4 and the values 12, 2, 0, 30. Value 2 is found in Item333, so the
                        // value-2 string is sent twice.
                        if ((int)GetInfo["Item333"] == 1 || (int)GetInfo["Item444"] == 1 || (int)GetInfo["Item555"] == 1 || (int)GetInfo["Item666"] == 1 || (int)GetInfo["Item777"] == 1)
                        {
                            message.AppendStringWithBreak("HHHIH");
                            message.AppendStringWithBreak("HHHIH");
                        }
                        else if ((int)GetInfo["Item333"] == 2 || (int)GetInfo["Item444"] == 2 || (int)GetInfo["Item555"] == 2 || (int)GetInfo["Item666"] == 2 || (int)GetInfo["Item777"] == 2)
                        {
                            message.AppendStringWithBreak("HHHJH");
                            message.AppendStringWithBreak("HHHJH");
                        }
                        else if ((int)GetInfo["Item333"] == 3 || (int)GetInfo["Item444"] == 3 || (int)GetInfo["Item555"] == 3 || (int)GetInfo["Item666"] == 3 || (int)GetInfo["Item777"] == 3)
                        {
                            message.AppendStringWithBreak("HHHKH");
                            message.AppendStringWithBreak("HHHKH");
                        }
                        else if ((int)GetInfo["Item333"] == 4 || (int)GetInfo["Item444"] == 4 || (int)GetInfo["Item555"] == 4 || (int)GetInfo["Item666"] == 4 || (int)GetInfo["Item777"] == 4)
                        {
                            message.AppendStringWithBreak("HHHPAH");
                            message.AppendStringWithBreak("HHHPAH");
                        }
                        else if ((int)GetInfo["Item333"] == 5 || (int)GetInfo["Item444"] == 5 || (int)GetInfo["Item555"] == 5 || (int)GetInfo["Item666"] == 5 || (int)GetInfo["Item777"] == 5)
                        {
                            message.AppendStringWithBreak("HHHQAH");
                            message.AppendStringWithBreak("HHHQAH");
                        }
                        else if ((int)GetInfo["Item333"] == 6 || (int)GetInfo["Item444"] == 6 || (int)GetInfo["Item555"] == 6 || (int)GetInfo["Item666"] == 6 || (int)GetInfo["Item777"] == 6)
                        {
                            message.AppendStringWithBreak("HHHRAH");
                            message.AppendStringWithBreak("HHHRAH");
                        }
                        else if ((int)GetInfo["Item333"] == 7 || (int)GetInfo["Item444"] == 7 || (int)GetInfo["Item555"] == 7 || (int)GetInfo["Item666"] == 7 || (int)GetInfo["Item777"] == 7)
                        {
                            message.AppendStringWithBreak("HHHSAH");
                            message.AppendStringWithBreak("HHHSAH");
                        }
                        else if ((int)GetInfo["Item333"] == 8 || (int)GetInfo["Item444"] == 8 || (int)GetInfo["Item555"] == 8 || (int)GetInfo["Item666"] == 8 || (int)GetInfo["Item777"] == 8)
                        {
                            message.AppendStringWithBreak("HHHPBH");
                            message.AppendStringWithBreak("HHHPBH");
                        }
                        else if ((int)GetInfo["Item333"] == 9 || (int)GetInfo["Item444"] == 9 || (int)GetInfo["Item555"] == 9 || (int)GetInfo["Item666"] == 9 || (int)GetInfo["Item777"] == 9)
                        {
                            message.AppendStringWithBreak("HHHQBH");
                            message.AppendStringWithBreak("HHHQBH");
                        }
                        else if ((int)GetInfo["Item333"] == 10 || (int)GetInfo["Item444"] == 10 || (int)GetInfo["Item555"] == 10 || (int)GetInfo["Item666"] == 10 || (int)GetInfo["Item777"] == 10)
                        {
                            message.AppendStringWithBreak("HHHRBH");
                            message.AppendStringWithBreak("HHHRBH");
                        }
                        else if ((int)GetInfo["Item333"] == 11 || (int)GetInfo["Item444"] == 11 || (int)GetInfo["Item555"] == 11 || (int)GetInfo["Item666"] == 11 || (int)GetInfo["Item777"] == 11)
                        {
                            message.AppendStringWithBreak("HHHSBH");
                            message.AppendStringWithBreak("HHHSBH");
                        }
                        else if ((int)GetInfo["Item333"] == 12 || (int)GetInfo["Item444"] == 12 || (int)GetInfo["Item555"] == 12 || (int)GetInfo["Item666"] == 12 || (int)GetInfo["Item777"] == 12)
                        {
                            message.AppendStringWithBreak("HHHPCH");
                            message.AppendStringWithBreak("HHHPCH");
                        }
                        else if ((int)GetInfo["Item333"] == 13 || (int)GetInfo["Item444"] == 13 || (int)GetInfo["Item555"] == 13 || (int)GetInfo["Item666"] == 13 || (int)GetInfo["Item777"] == 13)
                        {
                            message.AppendStringWithBreak("HHHQCH");
                            message.AppendStringWithBreak("HHHQCH");
                        }
                        else if ((int)GetInfo["Item333"] == 14 || (int)GetInfo["Item444"] == 14 || (int)GetInfo["Item555"] == 14 || (int)GetInfo["Item666"] == 14 || (int)GetInfo["Item777"] == 14)
                        {
                            message.AppendStringWithBreak("HHHRCH");
                            message.AppendStringWithBreak("HHHRCH");
                        }
                        else if ((int)GetInfo["Item333"] == 15 || (int)GetInfo["Item444"] == 15 || (int)GetInfo["Item555"] == 15 || (int)GetInfo["Item666"] == 15 || (int)GetInfo["Item777"] == 15)
                        {
                            message.AppendStringWithBreak("HHHSCH");
                            message.AppendStringWithBreak("HHHSCH");
                        }
                        else if ((int)GetInfo["Item333"] == 16 || (int)GetInfo["Item444"] == 16 || (int)GetInfo["Item555"] == 16 || (int)GetInfo["Item666"] == 16 || (int)GetInfo["Item777"] == 16)
                        {
                            message.AppendStringWithBreak("HHHPDH");
                            message.AppendStringWithBreak("HHHPDH");
                        }
                        else if ((int)GetInfo["Item333"] == 17 || (int)GetInfo["Item444"] == 17 || (int)GetInfo["Item555"] == 17 || (int)GetInfo["Item666"] == 17 || (int)GetInfo["Item777"] == 17)
                        {
                            message.AppendStringWithBreak("HHHQDH");
                            message.AppendStringWithBreak("HHHQDH");
                        }
                        else if ((int)GetInfo["Item333"] == 18 || (int)GetInfo["Item444"] == 18 || (int)GetInfo["Item555"] == 18 || (int)GetInfo["Item666"] == 18 || (int)GetInfo["Item777"] == 18)
                        {
                            message.AppendStringWithBreak("HHHRDHH");
                            message.AppendStringWithBreak("HHHRDHH");
                        }
                        else if ((int)GetInfo["Item333"] == 19 || (int)GetInfo["Item444"] == 19 || (int)GetInfo["Item555"] == 19 || (int)GetInfo["Item666"] == 19 || (int)GetInfo["Item777"] == 19)
                        {
                            message.AppendStringWithBreak("HHHSDH");
                            message.AppendStringWithBreak("HHHSDH");
                        }
                        else if ((int)GetInfo["Item333"] == 20 || (int)GetInfo["Item444"] == 20 || (int)GetInfo["Item555"] == 20 || (int)GetInfo["Item666"] == 20 || (int)GetInfo["Item777"] == 20)
                        {
                            message.AppendStringWithBreak("HHHPEH");
                            message.AppendStringWithBreak("HHHPEH");
                        }
                        else
                        {
                            // No searched column holds 1 to 20, so the default pair is sent.
                            message.AppendStringWithBreak("HHHHH");
                            message.AppendStringWithBreak("HHHHH");
                        }
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item444"] != 0)
                    {
                        // Count 3 arm: Item555 and Item666 are zero, so only Item333, Item444 and
                        // Item777 can match a value.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(3);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32((int)GetInfo["Item444"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        // Example: Item333 = 0, Item444 = 15 and Item777 = 0 selects the value-15
                        // string, because zero is never tested as a value.
                        if ((int)GetInfo["Item333"] == 1 || (int)GetInfo["Item444"] == 1 || (int)GetInfo["Item555"] == 1 || (int)GetInfo["Item666"] == 1 || (int)GetInfo["Item777"] == 1)
                        {
                            message.AppendStringWithBreak("HHHIH");
                            message.AppendStringWithBreak("HHHIH");
                        }
                        else if ((int)GetInfo["Item333"] == 2 || (int)GetInfo["Item444"] == 2 || (int)GetInfo["Item555"] == 2 || (int)GetInfo["Item666"] == 2 || (int)GetInfo["Item777"] == 2)
                        {
                            message.AppendStringWithBreak("HHHJH");
                            message.AppendStringWithBreak("HHHJH");
                        }
                        else if ((int)GetInfo["Item333"] == 3 || (int)GetInfo["Item444"] == 3 || (int)GetInfo["Item555"] == 3 || (int)GetInfo["Item666"] == 3 || (int)GetInfo["Item777"] == 3)
                        {
                            message.AppendStringWithBreak("HHHKH");
                            message.AppendStringWithBreak("HHHKH");
                        }
                        else if ((int)GetInfo["Item333"] == 4 || (int)GetInfo["Item444"] == 4 || (int)GetInfo["Item555"] == 4 || (int)GetInfo["Item666"] == 4 || (int)GetInfo["Item777"] == 4)
                        {
                            message.AppendStringWithBreak("HHHPAH");
                            message.AppendStringWithBreak("HHHPAH");
                        }
                        else if ((int)GetInfo["Item333"] == 5 || (int)GetInfo["Item444"] == 5 || (int)GetInfo["Item555"] == 5 || (int)GetInfo["Item666"] == 5 || (int)GetInfo["Item777"] == 5)
                        {
                            message.AppendStringWithBreak("HHHQAH");
                            message.AppendStringWithBreak("HHHQAH");
                        }
                        else if ((int)GetInfo["Item333"] == 6 || (int)GetInfo["Item444"] == 6 || (int)GetInfo["Item555"] == 6 || (int)GetInfo["Item666"] == 6 || (int)GetInfo["Item777"] == 6)
                        {
                            message.AppendStringWithBreak("HHHRAH");
                            message.AppendStringWithBreak("HHHRAH");
                        }
                        else if ((int)GetInfo["Item333"] == 7 || (int)GetInfo["Item444"] == 7 || (int)GetInfo["Item555"] == 7 || (int)GetInfo["Item666"] == 7 || (int)GetInfo["Item777"] == 7)
                        {
                            message.AppendStringWithBreak("HHHSAH");
                            message.AppendStringWithBreak("HHHSAH");
                        }
                        else if ((int)GetInfo["Item333"] == 8 || (int)GetInfo["Item444"] == 8 || (int)GetInfo["Item555"] == 8 || (int)GetInfo["Item666"] == 8 || (int)GetInfo["Item777"] == 8)
                        {
                            message.AppendStringWithBreak("HHHPBH");
                            message.AppendStringWithBreak("HHHPBH");
                        }
                        else if ((int)GetInfo["Item333"] == 9 || (int)GetInfo["Item444"] == 9 || (int)GetInfo["Item555"] == 9 || (int)GetInfo["Item666"] == 9 || (int)GetInfo["Item777"] == 9)
                        {
                            message.AppendStringWithBreak("HHHQBH");
                            message.AppendStringWithBreak("HHHQBH");
                        }
                        else if ((int)GetInfo["Item333"] == 10 || (int)GetInfo["Item444"] == 10 || (int)GetInfo["Item555"] == 10 || (int)GetInfo["Item666"] == 10 || (int)GetInfo["Item777"] == 10)
                        {
                            message.AppendStringWithBreak("HHHRBH");
                            message.AppendStringWithBreak("HHHRBH");
                        }
                        else if ((int)GetInfo["Item333"] == 11 || (int)GetInfo["Item444"] == 11 || (int)GetInfo["Item555"] == 11 || (int)GetInfo["Item666"] == 11 || (int)GetInfo["Item777"] == 11)
                        {
                            message.AppendStringWithBreak("HHHSBH");
                            message.AppendStringWithBreak("HHHSBH");
                        }
                        else if ((int)GetInfo["Item333"] == 12 || (int)GetInfo["Item444"] == 12 || (int)GetInfo["Item555"] == 12 || (int)GetInfo["Item666"] == 12 || (int)GetInfo["Item777"] == 12)
                        {
                            message.AppendStringWithBreak("HHHPCH");
                            message.AppendStringWithBreak("HHHPCH");
                        }
                        else if ((int)GetInfo["Item333"] == 13 || (int)GetInfo["Item444"] == 13 || (int)GetInfo["Item555"] == 13 || (int)GetInfo["Item666"] == 13 || (int)GetInfo["Item777"] == 13)
                        {
                            message.AppendStringWithBreak("HHHQCH");
                            message.AppendStringWithBreak("HHHQCH");
                        }
                        else if ((int)GetInfo["Item333"] == 14 || (int)GetInfo["Item444"] == 14 || (int)GetInfo["Item555"] == 14 || (int)GetInfo["Item666"] == 14 || (int)GetInfo["Item777"] == 14)
                        {
                            message.AppendStringWithBreak("HHHRCH");
                            message.AppendStringWithBreak("HHHRCH");
                        }
                        else if ((int)GetInfo["Item333"] == 15 || (int)GetInfo["Item444"] == 15 || (int)GetInfo["Item555"] == 15 || (int)GetInfo["Item666"] == 15 || (int)GetInfo["Item777"] == 15)
                        {
                            message.AppendStringWithBreak("HHHSCH");
                            message.AppendStringWithBreak("HHHSCH");
                        }
                        else if ((int)GetInfo["Item333"] == 16 || (int)GetInfo["Item444"] == 16 || (int)GetInfo["Item555"] == 16 || (int)GetInfo["Item666"] == 16 || (int)GetInfo["Item777"] == 16)
                        {
                            message.AppendStringWithBreak("HHHPDH");
                            message.AppendStringWithBreak("HHHPDH");
                        }
                        else if ((int)GetInfo["Item333"] == 17 || (int)GetInfo["Item444"] == 17 || (int)GetInfo["Item555"] == 17 || (int)GetInfo["Item666"] == 17 || (int)GetInfo["Item777"] == 17)
                        {
                            message.AppendStringWithBreak("HHHQDH");
                            message.AppendStringWithBreak("HHHQDH");
                        }
                        else if ((int)GetInfo["Item333"] == 18 || (int)GetInfo["Item444"] == 18 || (int)GetInfo["Item555"] == 18 || (int)GetInfo["Item666"] == 18 || (int)GetInfo["Item777"] == 18)
                        {
                            message.AppendStringWithBreak("HHHRDHH");
                            message.AppendStringWithBreak("HHHRDHH");
                        }
                        else if ((int)GetInfo["Item333"] == 19 || (int)GetInfo["Item444"] == 19 || (int)GetInfo["Item555"] == 19 || (int)GetInfo["Item666"] == 19 || (int)GetInfo["Item777"] == 19)
                        {
                            message.AppendStringWithBreak("HHHSDH");
                            message.AppendStringWithBreak("HHHSDH");
                        }
                        else if ((int)GetInfo["Item333"] == 20 || (int)GetInfo["Item444"] == 20 || (int)GetInfo["Item555"] == 20 || (int)GetInfo["Item666"] == 20 || (int)GetInfo["Item777"] == 20)
                        {
                            message.AppendStringWithBreak("HHHPEH");
                            message.AppendStringWithBreak("HHHPEH");
                        }
                        else
                        {
                            // The default pair is sent when none of the searched columns holds 1
                            // to 20.
                            message.AppendStringWithBreak("HHHHH");
                            message.AppendStringWithBreak("HHHHH");
                        }
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item333"] != 0)
                    {
                        // Count 2 arm: Item444, Item555 and Item666 are zero, so only Item333 and
                        // Item777 can select a value string.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(2);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32((int)GetInfo["Item333"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        // Example: Item333 = 5 selects the value-5 string. Item333 = 25 with
                        // Item777 = 0 falls through to the default pair.
                        if ((int)GetInfo["Item333"] == 1 || (int)GetInfo["Item444"] == 1 || (int)GetInfo["Item555"] == 1 || (int)GetInfo["Item666"] == 1 || (int)GetInfo["Item777"] == 1)
                        {
                            message.AppendStringWithBreak("HHHIH");
                            message.AppendStringWithBreak("HHHIH");
                        }
                        else if ((int)GetInfo["Item333"] == 2 || (int)GetInfo["Item444"] == 2 || (int)GetInfo["Item555"] == 2 || (int)GetInfo["Item666"] == 2 || (int)GetInfo["Item777"] == 2)
                        {
                            message.AppendStringWithBreak("HHHJH");
                            message.AppendStringWithBreak("HHHJH");
                        }
                        else if ((int)GetInfo["Item333"] == 3 || (int)GetInfo["Item444"] == 3 || (int)GetInfo["Item555"] == 3 || (int)GetInfo["Item666"] == 3 || (int)GetInfo["Item777"] == 3)
                        {
                            message.AppendStringWithBreak("HHHKH");
                            message.AppendStringWithBreak("HHHKH");
                        }
                        else if ((int)GetInfo["Item333"] == 4 || (int)GetInfo["Item444"] == 4 || (int)GetInfo["Item555"] == 4 || (int)GetInfo["Item666"] == 4 || (int)GetInfo["Item777"] == 4)
                        {
                            message.AppendStringWithBreak("HHHPAH");
                            message.AppendStringWithBreak("HHHPAH");
                        }
                        else if ((int)GetInfo["Item333"] == 5 || (int)GetInfo["Item444"] == 5 || (int)GetInfo["Item555"] == 5 || (int)GetInfo["Item666"] == 5 || (int)GetInfo["Item777"] == 5)
                        {
                            message.AppendStringWithBreak("HHHQAH");
                            message.AppendStringWithBreak("HHHQAH");
                        }
                        else if ((int)GetInfo["Item333"] == 6 || (int)GetInfo["Item444"] == 6 || (int)GetInfo["Item555"] == 6 || (int)GetInfo["Item666"] == 6 || (int)GetInfo["Item777"] == 6)
                        {
                            message.AppendStringWithBreak("HHHRAH");
                            message.AppendStringWithBreak("HHHRAH");
                        }
                        else if ((int)GetInfo["Item333"] == 7 || (int)GetInfo["Item444"] == 7 || (int)GetInfo["Item555"] == 7 || (int)GetInfo["Item666"] == 7 || (int)GetInfo["Item777"] == 7)
                        {
                            message.AppendStringWithBreak("HHHSAH");
                            message.AppendStringWithBreak("HHHSAH");
                        }
                        else if ((int)GetInfo["Item333"] == 8 || (int)GetInfo["Item444"] == 8 || (int)GetInfo["Item555"] == 8 || (int)GetInfo["Item666"] == 8 || (int)GetInfo["Item777"] == 8)
                        {
                            message.AppendStringWithBreak("HHHPBH");
                            message.AppendStringWithBreak("HHHPBH");
                        }
                        else if ((int)GetInfo["Item333"] == 9 || (int)GetInfo["Item444"] == 9 || (int)GetInfo["Item555"] == 9 || (int)GetInfo["Item666"] == 9 || (int)GetInfo["Item777"] == 9)
                        {
                            message.AppendStringWithBreak("HHHQBH");
                            message.AppendStringWithBreak("HHHQBH");
                        }
                        else if ((int)GetInfo["Item333"] == 10 || (int)GetInfo["Item444"] == 10 || (int)GetInfo["Item555"] == 10 || (int)GetInfo["Item666"] == 10 || (int)GetInfo["Item777"] == 10)
                        {
                            message.AppendStringWithBreak("HHHRBH");
                            message.AppendStringWithBreak("HHHRBH");
                        }
                        else if ((int)GetInfo["Item333"] == 11 || (int)GetInfo["Item444"] == 11 || (int)GetInfo["Item555"] == 11 || (int)GetInfo["Item666"] == 11 || (int)GetInfo["Item777"] == 11)
                        {
                            message.AppendStringWithBreak("HHHSBH");
                            message.AppendStringWithBreak("HHHSBH");
                        }
                        else if ((int)GetInfo["Item333"] == 12 || (int)GetInfo["Item444"] == 12 || (int)GetInfo["Item555"] == 12 || (int)GetInfo["Item666"] == 12 || (int)GetInfo["Item777"] == 12)
                        {
                            message.AppendStringWithBreak("HHHPCH");
                            message.AppendStringWithBreak("HHHPCH");
                        }
                        else if ((int)GetInfo["Item333"] == 13 || (int)GetInfo["Item444"] == 13 || (int)GetInfo["Item555"] == 13 || (int)GetInfo["Item666"] == 13 || (int)GetInfo["Item777"] == 13)
                        {
                            message.AppendStringWithBreak("HHHQCH");
                            message.AppendStringWithBreak("HHHQCH");
                        }
                        else if ((int)GetInfo["Item333"] == 14 || (int)GetInfo["Item444"] == 14 || (int)GetInfo["Item555"] == 14 || (int)GetInfo["Item666"] == 14 || (int)GetInfo["Item777"] == 14)
                        {
                            message.AppendStringWithBreak("HHHRCH");
                            message.AppendStringWithBreak("HHHRCH");
                        }
                        else if ((int)GetInfo["Item333"] == 15 || (int)GetInfo["Item444"] == 15 || (int)GetInfo["Item555"] == 15 || (int)GetInfo["Item666"] == 15 || (int)GetInfo["Item777"] == 15)
                        {
                            message.AppendStringWithBreak("HHHSCH");
                            message.AppendStringWithBreak("HHHSCH");
                        }
                        else if ((int)GetInfo["Item333"] == 16 || (int)GetInfo["Item444"] == 16 || (int)GetInfo["Item555"] == 16 || (int)GetInfo["Item666"] == 16 || (int)GetInfo["Item777"] == 16)
                        {
                            message.AppendStringWithBreak("HHHPDH");
                            message.AppendStringWithBreak("HHHPDH");
                        }
                        else if ((int)GetInfo["Item333"] == 17 || (int)GetInfo["Item444"] == 17 || (int)GetInfo["Item555"] == 17 || (int)GetInfo["Item666"] == 17 || (int)GetInfo["Item777"] == 17)
                        {
                            message.AppendStringWithBreak("HHHQDH");
                            message.AppendStringWithBreak("HHHQDH");
                        }
                        else if ((int)GetInfo["Item333"] == 18 || (int)GetInfo["Item444"] == 18 || (int)GetInfo["Item555"] == 18 || (int)GetInfo["Item666"] == 18 || (int)GetInfo["Item777"] == 18)
                        {
                            message.AppendStringWithBreak("HHHRDHH");
                            message.AppendStringWithBreak("HHHRDHH");
                        }
                        else if ((int)GetInfo["Item333"] == 19 || (int)GetInfo["Item444"] == 19 || (int)GetInfo["Item555"] == 19 || (int)GetInfo["Item666"] == 19 || (int)GetInfo["Item777"] == 19)
                        {
                            message.AppendStringWithBreak("HHHSDH");
                            message.AppendStringWithBreak("HHHSDH");
                        }
                        else if ((int)GetInfo["Item333"] == 20 || (int)GetInfo["Item444"] == 20 || (int)GetInfo["Item555"] == 20 || (int)GetInfo["Item666"] == 20 || (int)GetInfo["Item777"] == 20)
                        {
                            message.AppendStringWithBreak("HHHPEH");
                            message.AppendStringWithBreak("HHHPEH");
                        }
                        else
                        {
                            message.AppendStringWithBreak("HHHHH");
                            message.AppendStringWithBreak("HHHHH");
                        }
                        Session.SendMessage(message);
                    }
                    else if ((int)GetInfo["Item222"] != 0)
                    {
                        // Count 1 arm: Item333 to Item666 are all zero, so only Item777 decides
                        // the tail, although every value from 1 to 20 is still tested.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(1);
                        message.AppendInt32((int)GetInfo["Item222"]);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        // Example: Item777 = 9 with Item222 = 4 gives count 1, the value 4, the
                        // ids, and the value-9 string twice.
                        if ((int)GetInfo["Item333"] == 1 || (int)GetInfo["Item444"] == 1 || (int)GetInfo["Item555"] == 1 || (int)GetInfo["Item666"] == 1 || (int)GetInfo["Item777"] == 1)
                        {
                            message.AppendStringWithBreak("HHHIH");
                            message.AppendStringWithBreak("HHHIH");
                        }
                        else if ((int)GetInfo["Item333"] == 2 || (int)GetInfo["Item444"] == 2 || (int)GetInfo["Item555"] == 2 || (int)GetInfo["Item666"] == 2 || (int)GetInfo["Item777"] == 2)
                        {
                            message.AppendStringWithBreak("HHHJH");
                            message.AppendStringWithBreak("HHHJH");
                        }
                        else if ((int)GetInfo["Item333"] == 3 || (int)GetInfo["Item444"] == 3 || (int)GetInfo["Item555"] == 3 || (int)GetInfo["Item666"] == 3 || (int)GetInfo["Item777"] == 3)
                        {
                            message.AppendStringWithBreak("HHHKH");
                            message.AppendStringWithBreak("HHHKH");
                        }
                        else if ((int)GetInfo["Item333"] == 4 || (int)GetInfo["Item444"] == 4 || (int)GetInfo["Item555"] == 4 || (int)GetInfo["Item666"] == 4 || (int)GetInfo["Item777"] == 4)
                        {
                            message.AppendStringWithBreak("HHHPAH");
                            message.AppendStringWithBreak("HHHPAH");
                        }
                        else if ((int)GetInfo["Item333"] == 5 || (int)GetInfo["Item444"] == 5 || (int)GetInfo["Item555"] == 5 || (int)GetInfo["Item666"] == 5 || (int)GetInfo["Item777"] == 5)
                        {
                            message.AppendStringWithBreak("HHHQAH");
                            message.AppendStringWithBreak("HHHQAH");
                        }
                        else if ((int)GetInfo["Item333"] == 6 || (int)GetInfo["Item444"] == 6 || (int)GetInfo["Item555"] == 6 || (int)GetInfo["Item666"] == 6 || (int)GetInfo["Item777"] == 6)
                        {
                            message.AppendStringWithBreak("HHHRAH");
                            message.AppendStringWithBreak("HHHRAH");
                        }
                        else if ((int)GetInfo["Item333"] == 7 || (int)GetInfo["Item444"] == 7 || (int)GetInfo["Item555"] == 7 || (int)GetInfo["Item666"] == 7 || (int)GetInfo["Item777"] == 7)
                        {
                            message.AppendStringWithBreak("HHHSAH");
                            message.AppendStringWithBreak("HHHSAH");
                        }
                        else if ((int)GetInfo["Item333"] == 8 || (int)GetInfo["Item444"] == 8 || (int)GetInfo["Item555"] == 8 || (int)GetInfo["Item666"] == 8 || (int)GetInfo["Item777"] == 8)
                        {
                            message.AppendStringWithBreak("HHHPBH");
                            message.AppendStringWithBreak("HHHPBH");
                        }
                        else if ((int)GetInfo["Item333"] == 9 || (int)GetInfo["Item444"] == 9 || (int)GetInfo["Item555"] == 9 || (int)GetInfo["Item666"] == 9 || (int)GetInfo["Item777"] == 9)
                        {
                            message.AppendStringWithBreak("HHHQBH");
                            message.AppendStringWithBreak("HHHQBH");
                        }
                        else if ((int)GetInfo["Item333"] == 10 || (int)GetInfo["Item444"] == 10 || (int)GetInfo["Item555"] == 10 || (int)GetInfo["Item666"] == 10 || (int)GetInfo["Item777"] == 10)
                        {
                            message.AppendStringWithBreak("HHHRBH");
                            message.AppendStringWithBreak("HHHRBH");
                        }
                        else if ((int)GetInfo["Item333"] == 11 || (int)GetInfo["Item444"] == 11 || (int)GetInfo["Item555"] == 11 || (int)GetInfo["Item666"] == 11 || (int)GetInfo["Item777"] == 11)
                        {
                            message.AppendStringWithBreak("HHHSBH");
                            message.AppendStringWithBreak("HHHSBH");
                        }
                        else if ((int)GetInfo["Item333"] == 12 || (int)GetInfo["Item444"] == 12 || (int)GetInfo["Item555"] == 12 || (int)GetInfo["Item666"] == 12 || (int)GetInfo["Item777"] == 12)
                        {
                            message.AppendStringWithBreak("HHHPCH");
                            message.AppendStringWithBreak("HHHPCH");
                        }
                        else if ((int)GetInfo["Item333"] == 13 || (int)GetInfo["Item444"] == 13 || (int)GetInfo["Item555"] == 13 || (int)GetInfo["Item666"] == 13 || (int)GetInfo["Item777"] == 13)
                        {
                            message.AppendStringWithBreak("HHHQCH");
                            message.AppendStringWithBreak("HHHQCH");
                        }
                        else if ((int)GetInfo["Item333"] == 14 || (int)GetInfo["Item444"] == 14 || (int)GetInfo["Item555"] == 14 || (int)GetInfo["Item666"] == 14 || (int)GetInfo["Item777"] == 14)
                        {
                            message.AppendStringWithBreak("HHHRCH");
                            message.AppendStringWithBreak("HHHRCH");
                        }
                        else if ((int)GetInfo["Item333"] == 15 || (int)GetInfo["Item444"] == 15 || (int)GetInfo["Item555"] == 15 || (int)GetInfo["Item666"] == 15 || (int)GetInfo["Item777"] == 15)
                        {
                            message.AppendStringWithBreak("HHHSCH");
                            message.AppendStringWithBreak("HHHSCH");
                        }
                        else if ((int)GetInfo["Item333"] == 16 || (int)GetInfo["Item444"] == 16 || (int)GetInfo["Item555"] == 16 || (int)GetInfo["Item666"] == 16 || (int)GetInfo["Item777"] == 16)
                        {
                            message.AppendStringWithBreak("HHHPDH");
                            message.AppendStringWithBreak("HHHPDH");
                        }
                        else if ((int)GetInfo["Item333"] == 17 || (int)GetInfo["Item444"] == 17 || (int)GetInfo["Item555"] == 17 || (int)GetInfo["Item666"] == 17 || (int)GetInfo["Item777"] == 17)
                        {
                            message.AppendStringWithBreak("HHHQDH");
                            message.AppendStringWithBreak("HHHQDH");
                        }
                        else if ((int)GetInfo["Item333"] == 18 || (int)GetInfo["Item444"] == 18 || (int)GetInfo["Item555"] == 18 || (int)GetInfo["Item666"] == 18 || (int)GetInfo["Item777"] == 18)
                        {
                            message.AppendStringWithBreak("HHHRDHH");
                            message.AppendStringWithBreak("HHHRDHH");
                        }
                        else if ((int)GetInfo["Item333"] == 19 || (int)GetInfo["Item444"] == 19 || (int)GetInfo["Item555"] == 19 || (int)GetInfo["Item666"] == 19 || (int)GetInfo["Item777"] == 19)
                        {
                            message.AppendStringWithBreak("HHHSDH");
                            message.AppendStringWithBreak("HHHSDH");
                        }
                        else if ((int)GetInfo["Item333"] == 20 || (int)GetInfo["Item444"] == 20 || (int)GetInfo["Item555"] == 20 || (int)GetInfo["Item666"] == 20 || (int)GetInfo["Item777"] == 20)
                        {
                            message.AppendStringWithBreak("HHHPEH");
                            message.AppendStringWithBreak("HHHPEH");
                        }
                        else
                        {
                            // Item777 is outside 1 to 20, so the default pair is sent.
                            message.AppendStringWithBreak("HHHHH");
                            message.AppendStringWithBreak("HHHHH");
                        }
                        Session.SendMessage(message);
                    }
                    else
                    {
                        // All slots are zero: no value search runs, and a single fixed string is
                        // sent, one fewer than in the other toggle arms.
                        message = new ServerMessage(651);
                        message.AppendInt32(0);
                        message.AppendInt32(5);
                        message.AppendInt32(0);
                        message.AppendInt32(Item.GetBaseItem().SpriteId);
                        message.AppendInt32((int)Item.Id);
                        message.AppendStringWithBreak("HHHIH");
                        Session.SendMessage(message);
                    }
                }
                else
                {
                    // No row: the same single-string packet as the all-zero arm.
                    message = new ServerMessage(651);
                    message.AppendInt32(0);
                    message.AppendInt32(5);
                    message.AppendInt32(0);
                    message.AppendInt32(Item.GetBaseItem().SpriteId);
                    message.AppendInt32((int)Item.Id);
                    message.AppendStringWithBreak("HHHIH");
                    Session.SendMessage(message);
                }
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_cnd_time_less_than")
            {
                // The condition branches make no database read. Each sends header 651, 0, 5, a
                // count of 0, the sprite id and the item id, with no tail.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_cnd_match_snapshot")
            {
                // Same header-only packet as the branch above; only the name test differs.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_cnd_trggrer_on_frn")
            {
                // The name is matched exactly as spelled in this string after lower-casing, so
                // other spellings reach none of these branches.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_cnd_furnis_hv_avtrs")
            {
                // Header-only packet with no stored settings.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_cnd_time_more_than")
            {
                // Header-only packet, identical in layout to the less-than condition.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_xtra_unseen")
            {
                // The two wf_xtra_ branches also send header 651 with no slot list and no tail.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
            else if (Item.GetBaseItem().Name.ToLower() == "wf_xtra_random")
            {
                // This is the last branch. A name that matches none of the tests leaves the chain
                // with no packet sent, but ExtraData and UpdateState have already been applied.
                message = new ServerMessage(651);
                message.AppendInt32(0);
                message.AppendInt32(5);
                message.AppendInt32(0);
                message.AppendInt32(Item.GetBaseItem().SpriteId);
                message.AppendInt32((int)Item.Id);
                Session.SendMessage(message);
            }
        }
    }
}
