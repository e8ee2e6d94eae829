/*
 * Runs the ball-throwing side of the room's freeze game. OnTrigger accepts a press on a tile from
 * a player who is on a team, is not frozen and stands within one cell, and only while the round is
 * running. On a pool thread it spends one of the player's frzBalls, shows the pressed tile, waits
 * two seconds, then calls ApplyFreeze on that tile and on es_tile items spreading out ring by ring
 * to frzRange cells, in a plus, a diagonal cross or both as frzBall picks. ApplyFreeze marks each
 * target tile and may open an unopened es_box there. When a team player stands on the cell
 * unprotected, it queues a job that lowers their team score, freezes and then shields them, and
 * takes a life. A player out of lives is sent to the es_exit item and reset to team 0, and if a
 * single team is then left, its members are announced and frzTimer is cleared.
 */
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using Dallatro.Messages;
using System.Threading;

namespace Dallatro.HabboHotel.Items.Interactors
{
    class InteractorFreezeTile : FurniInteractor
    {
        /// <summary>
        /// Freezes tile Item2 as part of a blast started from tile Item. It only acts while the
        /// round is running. The player standing on tile Item2 is the one checked for a hit; with
        /// nobody there, User2 (the thrower) is.
        /// </summary>
        public void ApplyFreeze(RoomItem Item, RoomItem Item2, RoomUser User2)
        {
            // Every blast step calls here, so once frzTimer is cleared, by the counter or by a win
            // below, the rest of a blast still spreading does nothing.
            if (Item.GetRoom().frzTimer)
            {
                // The target tile is set to a fixed state; the counter puts tiles back to "0" when
                // the next round starts.
                Item2.ExtraData = "11200";
                Item2.UpdateState(false, true);
                // One draw per call, made before the loop, so every box on this cell gets the same
                // value. Draws up to 4 all give "1000", and 5 to 10 give "2000" to "7000" in
                // order. A draw the switch doesn't list leaves the box's data as it was but still
                // sends its state.
                int Effect = FonixEnvironment.GetRandomNumber(1, 11);
                foreach (RoomItem i in Item.GetRoom().FloorItems.Values)
                {
                    // Only a box on the same cell as Item2 that is still unopened ("0" or null) is
                    // set, so a box opened by an earlier blast keeps its value when later blasts
                    // cross it.
                    if (i.GetBaseItem().Name == "es_box" && Item2.GetX == i.GetX && Item2.GetY == i.GetY && (i.ExtraData == "0" || i.ExtraData == null))
                    {
                        if (Effect <= 4)
                        {
                            i.ExtraData = "1000";
                        }
                        else
                        {
                            switch (Effect)
                            {
                                case 5:
                                    i.ExtraData = "2000";
                                    break;
                                case 6:
                                    i.ExtraData = "3000";
                                    break;
                                case 7:
                                    i.ExtraData = "4000";
                                    break;
                                case 8:
                                    i.ExtraData = "5000";
                                    break;
                                case 9:
                                    i.ExtraData = "6000";
                                    break;
                                case 10:
                                    i.ExtraData = "7000";
                                    break;
                            }
                        }

                        i.UpdateState(false, true);
                    }
                }

                // The hit applies only if the user stands on the frozen cell, is neither frozen
                // nor shielded, the round is still running, and is on a team. Team 0 means a
                // spectator or an eliminated player.
                foreach (RoomUser Victim in Item.GetRoom().UserList)
                    if (!Victim.IsBot && Victim.X == Item2.GetX && Victim.Y == Item2.GetY) User2 = Victim;
                // The loop above replaces User2 with the last non-bot user found on the cell. If
                // nobody stands there, the thrower is kept and passes the position test only when
                // standing on that cell, as can happen for the first call on the pressed tile
                // itself.
                if (User2.X == Item2.GetX && User2.Y == Item2.GetY && !User2.GetClient().GetHabbo().frzFrozen && !User2.GetClient().GetHabbo().frzShield && Item.GetRoom().frzTimer && User2.GetClient().GetHabbo().frzTeam != 0)
                {
                    // A hit sleeps for up to ten seconds, so it runs on its own pool thread. The
                    // blast that called ApplyFreeze keeps spreading meanwhile, and players on
                    // different cells are handled side by side.
                    ThreadPool.QueueUserWorkItem((object x) =>
                    {
                        // Takes 10 from the victim's team score, treating a missing value as "0";
                        // the result isn't clamped, so "0" becomes "-10". Example: a red victim
                        // turns es_score_r from "30" into "20". Boards of other colours are left
                        // alone.
                        foreach (RoomItem i in Item.GetRoom().FloorItems.Values)
                        {
                            if (User2.GetClient().GetHabbo().frzTeam == 1 && i.GetBaseItem().Name == "es_score_r")
                            {
                                if (string.IsNullOrEmpty(i.ExtraData))
                                {
                                    i.ExtraData = "0";
                                }

                                i.ExtraData = (int.Parse(i.ExtraData) - 10).ToString();
                                i.UpdateState(false, true);
                            }

                            if (User2.GetClient().GetHabbo().frzTeam == 2 && i.GetBaseItem().Name == "es_score_g")
                            {
                                if (string.IsNullOrEmpty(i.ExtraData))
                                {
                                    i.ExtraData = "0";
                                }

                                i.ExtraData = (int.Parse(i.ExtraData) - 10).ToString();
                                i.UpdateState(false, true);
                            }

                            if (User2.GetClient().GetHabbo().frzTeam == 3 && i.GetBaseItem().Name == "es_score_b")
                            {
                                if (string.IsNullOrEmpty(i.ExtraData))
                                {
                                    i.ExtraData = "0";
                                }

                                i.ExtraData = (int.Parse(i.ExtraData) - 10).ToString();
                                i.UpdateState(false, true);
                            }

                            if (User2.GetClient().GetHabbo().frzTeam == 4 && i.GetBaseItem().Name == "es_score_y")
                            {
                                if (string.IsNullOrEmpty(i.ExtraData))
                                {
                                    i.ExtraData = "0";
                                }

                                i.ExtraData = (int.Parse(i.ExtraData) - 10).ToString();
                                i.UpdateState(false, true);
                            }
                        }

                        // For teams 1 to 4 the steps are the same and only the effect ids differ.
                        // With 3 or 2 lives the player is frozen (frzFrozen set, walking off,
                        // effect 12) for 5 s, then frzShield is set under a team-specific effect
                        // for 5 s, then a second team-specific effect is shown. With 1 life the
                        // player is frozen for 5 s, then shows effect 59 for 2 s, with no shield
                        // phase. Any other lives value skips these steps and goes straight to the
                        // life loss below.
                        if (User2.GetClient().GetHabbo().frzTeam == 1)
                        {
                            if (User2.GetClient().GetHabbo().frzLives == 3)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                // Counting the frozen phase, this gives ten seconds in which
                                // ApplyFreeze's hit test passes this player over.
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(49);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(40);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 2)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(49);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(40);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 1)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                // Last life: no shield, and effect 59 is also what an eliminated
                                // player shows below.
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(59);
                                Thread.Sleep(2000);
                            }
                        }

                        // Team 2: the same steps, with its own pair of team-specific effects.
                        if (User2.GetClient().GetHabbo().frzTeam == 2)
                        {
                            if (User2.GetClient().GetHabbo().frzLives == 3)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(50);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(41);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 2)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(50);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(41);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 1)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(59);
                                Thread.Sleep(2000);
                            }
                        }

                        // Team 3: the same steps, with its own pair of team-specific effects.
                        if (User2.GetClient().GetHabbo().frzTeam == 3)
                        {
                            if (User2.GetClient().GetHabbo().frzLives == 3)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(51);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(42);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 2)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(51);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(42);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 1)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(59);
                                Thread.Sleep(2000);
                            }
                        }

                        // Team 4: the same steps, with its own pair of team-specific effects.
                        if (User2.GetClient().GetHabbo().frzTeam == 4)
                        {
                            if (User2.GetClient().GetHabbo().frzLives == 3)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(52);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(43);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 2)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().frzShield = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(52);
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzShield = false;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(43);
                            }
                            else if (User2.GetClient().GetHabbo().frzLives == 1)
                            {
                                User2.GetClient().GetHabbo().frzFrozen = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(12);
                                User2.CanWalk = false;
                                Thread.Sleep(5000);
                                User2.GetClient().GetHabbo().frzFrozen = false;
                                User2.CanWalk = true;
                                User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(59);
                                Thread.Sleep(2000);
                            }
                        }

                        // The life comes off only after the timed steps end. Example: 3 lives drop
                        // to 2 after the first hit and to 1 after the second, and the third hit
                        // takes them to 0 and eliminates the player.
                        User2.GetClient().GetHabbo().frzLives--;
                        // Using <= 0 also catches a count that was already 0 or below before the
                        // hit.
                        if (User2.GetClient().GetHabbo().frzLives <= 0)
                        {
                            User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(59);
                            // Moves the player onto an es_exit item's cell by setting X and Y
                            // directly, then sets UpdateNeeded. With several exits the last one
                            // enumerated wins; with none the player stays put.
                            foreach (RoomItem i in Item.GetRoom().FloorItems.Values)
                            {
                                if (i.GetBaseItem().Name == "es_exit")
                                {
                                    User2.X = i.GetX;
                                    User2.Y = i.GetY;
                                    User2.UpdateNeeded = true;
                                }
                            }

                            Thread.Sleep(2000);
                            User2.GetClient().GetHabbo().GetAvatarEffectsInventoryComponent().ShowEffect(0);
                            // Back to team 0 with range 3, 3 lives, 1 ball and ball type 0 (the
                            // plus shape in OnTrigger), so the player counts as out in the tally
                            // below and joins a later round with fresh values.
                            User2.GetClient().GetHabbo().frzTeam = 0;
                            User2.GetClient().GetHabbo().frzRange = 3;
                            User2.GetClient().GetHabbo().frzLives = 3;
                            User2.GetClient().GetHabbo().frzBalls = 1;
                            User2.GetClient().GetHabbo().frzBall = 0;
                            // Counts the players still on each team; bots are skipped before
                            // GetClient is read.
                            int Team1 = 0;
                            int Team2 = 0;
                            int Team3 = 0;
                            int Team4 = 0;
                            foreach (RoomUser user in User2.GetRoom().UserList)
                            {
                                if (user.IsBot) continue;
                                if (user.GetClient().GetHabbo().frzTeam == 1)
                                {
                                    Team1++;
                                }

                                if (user.GetClient().GetHabbo().frzTeam == 2)
                                {
                                    Team2++;
                                }

                                if (user.GetClient().GetHabbo().frzTeam == 3)
                                {
                                    Team3++;
                                }

                                if (user.GetClient().GetHabbo().frzTeam == 4)
                                {
                                    Team4++;
                                }
                            }

                            // The round ends only when exactly one team has players left. If every
                            // team is empty, as when the last player of the only team is
                            // eliminated, no branch runs and frzTimer stays set, leaving the
                            // counter to end the round.
                            if (Team1 > 0 && Team2 == 0 && Team3 == 0 && Team4 == 0)
                            {
                                foreach (RoomUser user in Item.GetRoom().UserList)
                                {
                                    if (user.IsBot) continue;
                                    if (user.GetClient().GetHabbo().frzTeam == 1)
                                    {
                                        // Message 481 goes to the whole room once per member of
                                        // the remaining team, each carrying that member's
                                        // VirtualId.
                                        ServerMessage Message1 = new ServerMessage(481);
                                        Message1.AppendInt32(user.VirtualId);
                                        Item.GetRoom().SendMessage(Message1);
                                    }
                                }

                                // This path clears the flag without calling WiredGameEnds.
                                Item.GetRoom().frzTimer = false;
                            }

                            // Same check and announcement for team 2 alone.
                            if (Team1 == 0 && Team2 > 0 && Team3 == 0 && Team4 == 0)
                            {
                                foreach (RoomUser user in Item.GetRoom().UserList)
                                {
                                    if (user.IsBot) continue;
                                    if (user.GetClient().GetHabbo().frzTeam == 2)
                                    {
                                        ServerMessage Message1 = new ServerMessage(481);
                                        Message1.AppendInt32(user.VirtualId);
                                        Item.GetRoom().SendMessage(Message1);
                                    }
                                }

                                Item.GetRoom().frzTimer = false;
                            }

                            // Same check and announcement for team 3 alone.
                            if (Team1 == 0 && Team2 == 0 && Team3 > 0 && Team4 == 0)
                            {
                                foreach (RoomUser user in Item.GetRoom().UserList)
                                {
                                    if (user.IsBot) continue;
                                    if (user.GetClient().GetHabbo().frzTeam == 3)
                                    {
                                        ServerMessage Message1 = new ServerMessage(481);
                                        Message1.AppendInt32(user.VirtualId);
                                        Item.GetRoom().SendMessage(Message1);
                                    }
                                }

                                Item.GetRoom().frzTimer = false;
                            }

                            // Same check and announcement for team 4 alone.
                            if (Team1 == 0 && Team2 == 0 && Team3 == 0 && Team4 > 0)
                            {
                                foreach (RoomUser user in Item.GetRoom().UserList)
                                {
                                    if (user.IsBot) continue;
                                    if (user.GetClient().GetHabbo().frzTeam == 4)
                                    {
                                        ServerMessage Message1 = new ServerMessage(481);
                                        Message1.AppendInt32(user.VirtualId);
                                        Item.GetRoom().SendMessage(Message1);
                                    }
                                }

                                Item.GetRoom().frzTimer = false;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Placing a tile leaves its ExtraData alone; the counter resets tiles to "0" at round
        /// start.
        /// </summary>
        internal override void OnPlace(GameClient Session, RoomItem Item)
        {
        }

        internal override void OnRemove(GameClient Session, RoomItem Item)
        {
        }

        /// <summary>
        /// The presser is looked up by the session's username. UserHasRights, Request and the User2
        /// argument aren't read, so any player who meets the checks below can throw.
        /// </summary>
        internal override void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User2)
        {
            RoomUser User = Item.GetRoom().GetRoomUserByHabbo(Session.GetHabbo().Username);
            // Accepts a press only from inside the 3×3 block around the tile. Example: a tile at
            // (5,5) accepts users with x and y each from 4 to 6, so diagonal neighbours count and
            // (7,5) does not.
            if (!User.GetClient().GetHabbo().frzFrozen && User.GetClient().GetHabbo().frzTeam != 0 && Item.GetRoom().frzTimer && (Item.GetX == User.X || Item.GetX - 1 == User.X || Item.GetX + 1 == User.X) && (Item.GetY == User.Y || Item.GetY - 1 == User.Y || Item.GetY + 1 == User.Y))
            {
                // The throw sleeps 2 s for the fuse and 200 ms per ring, so it runs on a pool
                // thread and the press returns at once.
                ThreadPool.QueueUserWorkItem((object x) =>
                {
                    // frzBalls limits throws in flight. It is taken here and given back only after
                    // the whole blast, so with the default of 1 a second press during a blast
                    // finds 0 and does nothing.
                    if (Session.GetHabbo().frzBalls > 0)
                    {
                        Session.GetHabbo().frzBalls--;
                        // The pressed tile shows state "1000" for the 2 s fuse. The first
                        // ApplyFreeze call then freezes the pressed tile itself, passing Item as
                        // both origin and target.
                        Item.ExtraData = "1000";
                        Item.UpdateState(false, true);
                        Thread.Sleep(2000);
                        ApplyFreeze(Item, Item, User);
                        // frzBall chooses the shape: 0 is a plus along the row and column, 1 the
                        // four diagonals, 2 both. The checks aren't else-if, but branches 1 and 2
                        // reset frzBall to 0 and sit below branch 0, so at most one shape runs per
                        // throw, and types 1 and 2 last for a single throw.
                        if (User.GetClient().GetHabbo().frzBall == 0)
                        {
                            // Ring i covers the cells i steps out. The loop stops at 19 whatever
                            // frzRange is, and rings past frzRange are skipped without the 200 ms
                            // wait. Example: frzRange 3 on a tile at (5,5) freezes (5,6), (5,4),
                            // (6,5) and (4,5), then the cells two away, then three, 200 ms apart.
                            for (int i = 1; i < 20; i++)
                            {
                                if (User.GetClient().GetHabbo().frzRange >= i)
                                {
                                    Thread.Sleep(200);
                                    foreach (RoomItem Tile in Item.GetRoom().FloorItems.Values)
                                    {
                                        // Only es_tile items are hit. A cell with no tile is
                                        // skipped but doesn't stop its line, so the next ring
                                        // still reaches beyond it.
                                        if (Tile.GetBaseItem().Name == "es_tile" && (Tile.GetX == Item.GetX && Tile.GetY == Item.GetY + i || Tile.GetX == Item.GetX && Tile.GetY == Item.GetY - i || Tile.GetX == Item.GetX + i && Tile.GetY == Item.GetY || Tile.GetX == Item.GetX - i && Tile.GetY == Item.GetY))
                                        {
                                            ApplyFreeze(Item, Tile, User);
                                        }
                                    }
                                }                                
                            }
                        }

                        if (User.GetClient().GetHabbo().frzBall == 1)
                        {
                            for (int i = 1; i < 20; i++)
                            {
                                if (User.GetClient().GetHabbo().frzRange >= i)
                                {
                                    Thread.Sleep(200);
                                    foreach (RoomItem Tile in Item.GetRoom().FloorItems.Values)
                                    {
                                        // Diagonal ring i is the four cells offset by i on both
                                        // axes, e.g. (6,6), (6,4), (4,6) and (4,4) for i = 1
                                        // around (5,5).
                                        if (Tile.GetBaseItem().Name == "es_tile" && (Tile.GetX == Item.GetX + i && Tile.GetY == Item.GetY + i || Tile.GetX == Item.GetX + i && Tile.GetY == Item.GetY - i || Tile.GetX == Item.GetX - i && Tile.GetY == Item.GetY + i || Tile.GetX == Item.GetX - i && Tile.GetY == Item.GetY - i))
                                        {
                                            ApplyFreeze(Item, Tile, User);
                                        }
                                    }
                                }
                            }

                            User.GetClient().GetHabbo().frzBall = 0;
                        }

                        if (User.GetClient().GetHabbo().frzBall == 2)
                        {
                            for (int i = 1; i < 20; i++)
                            {
                                if (User.GetClient().GetHabbo().frzRange >= i)
                                {
                                    Thread.Sleep(200);
                                    foreach (RoomItem Tile in Item.GetRoom().FloorItems.Values)
                                    {
                                        if (Tile.GetBaseItem().Name == "es_tile" && (Tile.GetX == Item.GetX + i && Tile.GetY == Item.GetY + i || Tile.GetX == Item.GetX + i && Tile.GetY == Item.GetY - i || Tile.GetX == Item.GetX - i && Tile.GetY == Item.GetY + i || Tile.GetX == Item.GetX - i && Tile.GetY == Item.GetY - i))
                                        {
                                            ApplyFreeze(Item, Tile, User);
                                        }

                                        // A tile can't match both tests in one ring, since a
                                        // diagonal cell is off by i on both axes and a straight
                                        // one by 0 on one axis, so each tile is frozen at most
                                        // once per ring.
                                        if (Tile.GetBaseItem().Name == "es_tile" && (Tile.GetX == Item.GetX && Tile.GetY == Item.GetY + i || Tile.GetX == Item.GetX && Tile.GetY == Item.GetY - i || Tile.GetX == Item.GetX + i && Tile.GetY == Item.GetY || Tile.GetX == Item.GetX - i && Tile.GetY == Item.GetY))
                                        {
                                            ApplyFreeze(Item, Tile, User);
                                        }
                                    }
                                }
                            }

                            User.GetClient().GetHabbo().frzBall = 0;
                        }

                        // Returns the ball taken at the start, whether or not any shape ran.
                        Session.GetHabbo().frzBalls++;
                    }
                });
            }
        }
    }
}
