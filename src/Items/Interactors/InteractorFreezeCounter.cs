/*
 * Runs a room's freeze-game clock. The counter keeps a round length in seconds in its ExtraData. A
 * user with rights cycles that length with request 2 and starts or stops a round with request 1.
 * Starting a round raises the wired game-start trigger, sets the room's frzTimer flag, bumps Round
 * and queues a thread-pool job. That job resets score, box and tile items, credits the starter's
 * team score, then ticks ExtraData down once a second through DowngradeItemCount. The loop stops
 * when the count reaches zero, when frzTimer is cleared or when Round moves on, and
 * DowngradeItemCount fires the wired game-end trigger on the step to zero.
 */
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using System;
using System.Threading;

namespace Dallatro.HabboHotel.Items.Interactors
{
    class InteractorFreezeCounter : FurniInteractor
    {
        /// <summary>
        /// Incremented each time a round starts; every countdown job keeps the value it started
        /// with and stops once the two differ. Example: a stop and restart within one second leaves
        /// the old job waking to find frzTimer set again but Round moved from 4 to 5, so it leaves
        /// the count to the new job instead of ticking it twice.
        /// </summary>
        private int Round;

        /// <summary>
        /// Takes one second off the count. ExtraData must hold an integer, since int.Parse throws
        /// otherwise. Example: "1" becomes "0", which also calls the wired game-end trigger with
        /// User2 and User2's client. It doesn't clear frzTimer; the countdown loop does that on its
        /// next pass when it reads 0.
        /// </summary>
        public void DowngradeItemCount(RoomItem Item, RoomUser User2)
        {
            int newItemCount = int.Parse(Item.ExtraData) - 1;
            Item.ExtraData = newItemCount.ToString();
            Item.UpdateState(true, true);
            if (newItemCount == 0)
            {
                FonixEnvironment.GetGame().GetWiredFunctions().WiredGameEnds(User2.GetClient(), User2);
            }
        }

        /// <summary>
        /// A new counter starts at "0". Starting a round from 0 sets frzTimer, but the first loop
        /// pass finds nothing to count and clears the flag again without calling
        /// DowngradeItemCount, so the clock raises no wired game-end trigger.
        /// </summary>
        internal override void OnPlace(GameClient Session, RoomItem Item)
        {
            Item.ExtraData = "0";
        }

        internal override void OnRemove(GameClient Session, RoomItem Item)
        {
        }

        internal override void OnTrigger(GameClient Session, RoomItem Item, int Request, bool UserHasRights, RoomUser User2)
        {
            // Both requests need rights; without them a press does nothing.
            if (UserHasRights)
            {
                // Request 2 steps the length 0 → 30 → 60 → 120 → 180 → 240 → 300 → 600 → 0. Any
                // value not in that list, such as "57" left by a countdown in progress, also goes
                // back to "0". The running loop reads ExtraData on each pass, so setting "0"
                // mid-round ends the round at its next check.
                if (Request == 2)
                {
                    if (Item.ExtraData == "0")
                    {
                        Item.ExtraData = "30";
                        Item.UpdateState(false, true);
                    }
                    else if (Item.ExtraData == "30")
                    {
                        Item.ExtraData = "60";
                        Item.UpdateState(false, true);
                    }
                    else if (Item.ExtraData == "60")
                    {
                        Item.ExtraData = "120";
                        Item.UpdateState(false, true);
                    }
                    else if (Item.ExtraData == "120")
                    {
                        Item.ExtraData = "180";
                        Item.UpdateState(false, true);
                    }
                    else if (Item.ExtraData == "180")
                    {
                        Item.ExtraData = "240";
                        Item.UpdateState(false, true);
                    }
                    else if (Item.ExtraData == "240")
                    {
                        Item.ExtraData = "300";
                        Item.UpdateState(false, true);
                    }
                    else if (Item.ExtraData == "300")
                    {
                        Item.ExtraData = "600";
                        Item.UpdateState(false, true);
                    }
                    else
                    {
                        Item.ExtraData = "0";
                        Item.UpdateState(false, true);
                    }
                }
                else if (Request == 1)
                {
                    // A press fires the wired "game ends" trigger when a round is running and
                    // "game starts" when it starts one.
                    // frzTimer is the room-wide "round running" flag. Tiles, blasts and this loop
                    // all read it. Clearing it here stops the countdown loop; a tick still asleep
                    // takes nothing off.
                    if (Item.GetRoom().frzTimer)
                    {
                        FonixEnvironment.GetGame().GetWiredFunctions().WiredGameEnds(Session, User2);
                        Item.GetRoom().frzTimer = false;
                    }
                    else
                    {
                        FonixEnvironment.GetGame().GetWiredFunctions().WiredGameStarts(Session, User2);
                        Item.GetRoom().frzTimer = true;
                        // Captured before queueing so the job compares against the round it
                        // belongs to, not whatever Round holds when it runs.
                        int ThisRound = ++Round;
                        // The job sleeps a second per tick, so it runs on a pool thread rather
                        // than holding up the trigger call for the whole round.
                        ThreadPool.QueueUserWorkItem((object x) =>
                        {
                            // Zeroes every score board, box and tile before scoring, so nothing
                            // from an earlier round carries over. These name checks are exact and
                            // case-sensitive.
                            foreach (RoomItem i in Item.GetRoom().FloorItems.Values)
                            {
                                if (i.GetBaseItem().Name == "es_score_r")
                                {
                                    i.ExtraData = "0";
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_score_g")
                                {
                                    i.ExtraData = "0";
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_score_b")
                                {
                                    i.ExtraData = "0";
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_score_y")
                                {
                                    i.ExtraData = "0";
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_box")
                                {
                                    i.ExtraData = "0";
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_tile")
                                {
                                    i.ExtraData = "0";
                                    i.UpdateState(false, true);
                                }
                            }

                            // Credits only the starter's team, with 10 points per life the starter
                            // holds; other boards stay at 0, and team 0 matches nothing. Example:
                            // a green-team starter with 3 lives turns es_score_g from "0" into
                            // "30". An empty ExtraData is set to "0" first so int.Parse doesn't
                            // throw. Red and green names are lowercased before comparing; blue and
                            // yellow aren't.
                            foreach (RoomItem i in Item.GetRoom().FloorItems.Values)
                            {
                                if (i.GetBaseItem().Name.ToLower() == "es_score_r" && User2.GetClient().GetHabbo().frzTeam == 1)
                                {
                                    if (i.ExtraData == "")
                                    {
                                        i.ExtraData = "0";
                                    }

                                    i.ExtraData = (int.Parse(i.ExtraData) + 10 * User2.GetClient().GetHabbo().frzLives).ToString();
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name.ToLower() == "es_score_g" && User2.GetClient().GetHabbo().frzTeam == 2)
                                {
                                    if (i.ExtraData == "")
                                    {
                                        i.ExtraData = "0";
                                    }

                                    i.ExtraData = (int.Parse(i.ExtraData) + 10 * User2.GetClient().GetHabbo().frzLives).ToString();
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_score_b" && User2.GetClient().GetHabbo().frzTeam == 3)
                                {
                                    if (i.ExtraData == "")
                                    {
                                        i.ExtraData = "0";
                                    }

                                    i.ExtraData = (int.Parse(i.ExtraData) + 10 * User2.GetClient().GetHabbo().frzLives).ToString();
                                    i.UpdateState(false, true);
                                }

                                if (i.GetBaseItem().Name == "es_score_y" && User2.GetClient().GetHabbo().frzTeam == 4)
                                {
                                    if (i.ExtraData == "")
                                    {
                                        i.ExtraData = "0";
                                    }

                                    i.ExtraData = (int.Parse(i.ExtraData) + 10 * User2.GetClient().GetHabbo().frzLives).ToString();
                                    i.UpdateState(false, true);
                                }
                            }

                            // Each pass waits one second, then decrements. The loop exits either
                            // when the counter hits 0, which clears frzTimer, or when the flag is
                            // cleared elsewhere: by a second press, or by a win in ApplyFreeze,
                            // or when a later press has started a newer round.
                            while (Item.GetRoom().frzTimer && ThisRound == Round)
                            {
                                // A count of 0 or below ends the round at once.
                                if (int.Parse(Item.ExtraData) > 0)
                                {
                                    Thread.Sleep(1000);
                                    if (Item.GetRoom().frzTimer && ThisRound == Round)
                                        DowngradeItemCount(Item, User2);
                                }
                                else
                                {
                                    // This path raises no wired trigger; the game-end trigger
                                    // comes only from DowngradeItemCount reaching 0 on the
                                    // previous tick.
                                    Item.GetRoom().frzTimer = false;
                                }
                            }
                        });
                    }
                }
            }
        }
    }
}
