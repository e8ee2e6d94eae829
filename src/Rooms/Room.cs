/*
 * Holds one loaded room: its floor items, the users and bots present, and a walkability map built
 * from the model and the items. A timer calls OnCycle every 500 ms until Destroy; each tick moves
 * walkers one step, carries idle users along rollers and broadcasts the statuses that changed.
 * Users has its own lock, and most readers loop over array copies from Present, so joins and
 * leaves during a loop do not disturb it. Chat commands instead see a fixed per-thread snapshot
 * that ParseCommand sets up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Items;
using Dallatro.HabboHotel.Misc;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Rooms
{
    internal class Room
    {
        internal readonly uint RoomId;
        internal readonly string Name;
        internal readonly string Owner;
        internal readonly int UsersMax;
        internal readonly RoomModel Model;
        internal readonly Dictionary<uint, RoomItem> FloorItems = new Dictionary<uint, RoomItem>();
        internal bool DiagonalEnabled = true;
        internal bool RoomMuted;
        internal bool frzTimer;

        private readonly List<RoomUser> Users = new List<RoomUser>();
        /// <summary>
        /// One byte per tile, indexed [x, y], where 1 is walkable and 0 is blocked; GenerateMaps
        /// replaces the whole array at once.
        /// </summary>
        private byte[,] GameMap;
        /// <summary>
        /// Only ever incremented, so a leaving user's virtual id is not handed out again; bots take
        /// the first values.
        /// </summary>
        private int NextVirtualId;
        /// <summary>
        /// Ticks between roller moves. At 4, with the 500 ms timer, rollers move every 2 seconds; 0
        /// or below turns them off.
        /// </summary>
        private int RollerSpeed = 4;
        private int RollerCycles;
        private readonly Timer CycleTimer;
        /// <summary>
        /// Set to 1 while OnCycle runs and used as an Interlocked flag, so overlapping ticks are
        /// skipped.
        /// </summary>
        private int CycleRunning;

        internal Room(DataRow Row, RoomModel Model, DatabaseClient dbClient)
        {
            RoomId = Convert.ToUInt32(Row["id"]);
            Name = (string)Row["caption"];
            Owner = (string)Row["owner"];
            UsersMax = Convert.ToInt32(Row["users_max"]);
            this.Model = Model;

            dbClient.AddParamWithValue("room_id", RoomId);

            foreach (DataRow ItemRow in dbClient.query_read("SELECT * FROM room_items WHERE room_id = @room_id").Rows)
            {
                RoomItem Item = new RoomItem(Convert.ToUInt32(ItemRow["id"]), Convert.ToUInt32(ItemRow["base_item"]), (string)ItemRow["extra_data"], (int)ItemRow["x"], (int)ItemRow["y"], Convert.ToDouble(ItemRow["z"]), Convert.ToInt32(ItemRow["rot"]), this);
                FloorItems[Item.Id] = Item;
            }

            foreach (DataRow BotRow in FonixEnvironment.GetGame().GetBotManager().GetBotsForRoom(RoomId))
            {
                // Each bot gets the next virtual id and its list index at insertion; with no
                // client, bots are skipped by message sends and are never spectators.
                RoomUser Bot = new RoomUser(Convert.ToUInt32(BotRow["id"]), this, null, NextVirtualId++, Users.Count);
                Bot.IsBot = true;
                Bot.BotName = (string)BotRow["name"];
                Bot.BotMotto = (string)BotRow["motto"];
                Bot.BotLook = (string)BotRow["look"];
                Bot.X = Convert.ToInt32(BotRow["x"]);
                Bot.Y = Convert.ToInt32(BotRow["y"]);
                Bot.RotBody = Convert.ToInt32(BotRow["rotation"]);
                Users.Add(Bot);
            }

            // Runs after the item rows are loaded, so non-walkable furniture already blocks its
            // tiles.
            GenerateMaps();

            foreach (RoomUser Bot in Users)
                Bot.Z = TileHeight(Bot.X, Bot.Y);

            // Started last, so the first tick, 500 ms later, sees a fully built room.
            CycleTimer = new Timer(OnCycle, null, 500, 500);
        }

        [ThreadStatic] private static Room CommandRoom;
        [ThreadStatic] private static RoomUser[] CommandUsers;

        // Who is present. While a chat command runs, it sees the room's users as they were when it began, so
        // its loops by index (":roomkick" removing users as it goes) skip no one; the room itself uses Present.
        internal RoomUser[] UserList
        {
            get { return CommandRoom == this ? CommandUsers : Present; }
        }

        private RoomUser[] Present
        {
            get
            {
                lock (Users)
                {
                    // Copies the list under the lock; callers iterate the copy, so a concurrent
                    // Add or Remove cannot break their foreach.
                    return Users.ToArray();
                }
            }
        }

        internal bool ParseCommand(GameClient Session, string Input)
        {
            // Saves the caller's view so that a command triggering another command, on this room
            // or another one, gets its outer snapshot back when it ends.
            Room OuterRoom = CommandRoom;
            RoomUser[] OuterUsers = CommandUsers;
            // Taken once, so users added or removed while the command runs change Users but not
            // what UserList returns.
            CommandUsers = Present;
            CommandRoom = this;

            try
            {
                return ChatCommandHandler.Parse(Session, Input);
            }
            finally
            {
                // Restored in finally, so a command that throws does not leave this thread pinned
                // to a stale snapshot.
                CommandRoom = OuterRoom;
                CommandUsers = OuterUsers;
            }
        }

        internal int UserCount
        {
            get
            {
                // Bots are not counted; three players and two bots give 3.
                int Count = 0;

                foreach (RoomUser User in Present)
                {
                    if (!User.IsBot)
                        Count++;
                }

                return Count;
            }
        }

        internal byte[,] GetGameMap
        {
            get { return GameMap; }
        }

        internal bool CheckRights(GameClient Session, bool RequireOwnership)
        {
            return string.Equals(Session.GetHabbo().Username, Owner, StringComparison.OrdinalIgnoreCase) || Session.GetHabbo().HasFuse("fuse_admin");
        }

        internal RoomUser GetRoomUserByHabbo(uint HabboId)
        {
            foreach (RoomUser User in Present)
            {
                if (!User.IsBot && User.HabboId == HabboId)
                    return User;
            }

            return null;
        }

        internal RoomUser GetRoomUserByHabbo(string Username)
        {
            foreach (RoomUser User in Present)
            {
                // Bots and users without a client are skipped before the name is read, and the
                // name match ignores case.
                if (!User.IsBot && User.GetClient() != null && string.Equals(User.GetClient().GetHabbo().Username, Username, StringComparison.OrdinalIgnoreCase))
                    return User;
            }

            return null;
        }

        internal void SendMessage(ServerMessage Message)
        {
            foreach (RoomUser User in Present)
            {
                if (User.GetClient() != null)
                    User.GetClient().SendMessage(Message);
            }
        }

        internal void GenerateMaps()
        {
            // Built in a local array and swapped in at the end, so CanWalkTo never reads a
            // half-built map.
            byte[,] Map = new byte[Model.MapSizeX, Model.MapSizeY];

            for (int x = 0; x < Model.MapSizeX; x++)
            {
                for (int y = 0; y < Model.MapSizeY; y++)
                    Map[x, y] = Model.SqOpen[x, y] ? (byte)1 : (byte)0;
            }

            foreach (RoomItem Item in new List<RoomItem>(FloorItems.Values))
            {
                // ValidTile skips out-of-range and closed tiles; closed tiles are already 0.
                if (!Item.GetBaseItem().Walkable && Model.ValidTile(Item.X, Item.Y))
                    Map[Item.X, Item.Y] = 0;
            }

            GameMap = Map;
        }

        internal bool CanWalkTo(int X, int Y, bool Override)
        {
            // Bounds are checked even with Override, which only skips the map lookup: an
            // item-blocked tile passes with Override, but (-1, 0) never does.
            return X >= 0 && Y >= 0 && X < Model.MapSizeX && Y < Model.MapSizeY && (Override || GameMap[X, Y] == 1);
        }

        internal double TileHeight(int X, int Y)
        {
            // Gives the top of the highest thing on the tile. A floor at 1 with an item at Z 1 and
            // height 0.5 gives 1.5; an item lower than the floor leaves the floor height.
            double Height = Model.ValidTile(X, Y) ? Model.SqFloorHeight[X, Y] : 0;

            foreach (RoomItem Item in ItemsAt(X, Y))
                Height = Math.Max(Height, Item.Z + Item.GetBaseItem().Height);

            return Height;
        }

        internal List<RoomItem> ItemsAt(int X, int Y)
        {
            List<RoomItem> Items = new List<RoomItem>();

            foreach (RoomItem Item in new List<RoomItem>(FloorItems.Values))
            {
                if (Item.X == X && Item.Y == Y)
                    Items.Add(Item);
            }

            return Items;
        }

        internal void SetSpeed(int Speed)
        {
            RollerSpeed = Speed;
        }

        internal void AddUserToRoom(GameClient Session)
        {
            RoomUser User;

            lock (Users)
            {
                // The virtual id and list index are taken under the same lock as the Add, so two
                // joins cannot get the same values.
                User = new RoomUser(Session.GetHabbo().Id, this, Session, NextVirtualId++, Users.Count);
                User.X = Model.DoorX;
                User.Y = Model.DoorY;
                User.Z = Model.DoorZ;
                User.RotBody = Model.DoorDir;
                Users.Add(User);
            }

            Session.GetHabbo().CurrentRoomId = RoomId;

            ServerMessage Everyone = new ServerMessage(28);
            List<RoomUser> Visible = new List<RoomUser>();

            // Lists everyone present, including the newcomer, but leaves out other spectators.
            foreach (RoomUser Other in Present)
            {
                if (Other == User || !Other.IsSpectator())
                    Visible.Add(Other);
            }

            Everyone.AppendInt32(Visible.Count);

            foreach (RoomUser Other in Visible)
                Other.Serialize(Everyone);

            Session.SendMessage(Everyone);

            // A spectator is not announced to others; everyone else receives a one-user list
            // holding the newcomer.
            if (!User.IsSpectator())
            {
                ServerMessage Newcomer = new ServerMessage(28);
                Newcomer.AppendInt32(1);
                User.Serialize(Newcomer);

                foreach (RoomUser Other in Present)
                {
                    // Only clients are sent this, and the newcomer is skipped because it already
                    // appeared in its own full list.
                    if (Other != User && Other.GetClient() != null)
                        Other.GetClient().SendMessage(Newcomer);
                }
            }

            ServerMessage Statuses = new ServerMessage(34);
            Statuses.AppendInt32(Visible.Count);

            foreach (RoomUser Other in Visible)
                Other.SerializeStatus(Statuses);

            Session.SendMessage(Statuses);

            FonixEnvironment.GetGame().GetWiredFunctions().WiredOnEnterRoom(Session, User);

            // Runs the periodic wired hook on a background thread so this method returns at once.
            // Any exception there is dropped, and the thread does not keep the process alive.
            Thread Periodically = new Thread(() =>
            {
                try
                {
                    FonixEnvironment.GetGame().GetWiredFunctions().WiredPeriodically(Session, User);
                }
                catch (Exception) { }
            });
            Periodically.IsBackground = true;
            Periodically.Start();
        }

        internal void RemoveUserFromRoom(GameClient Session, bool NotifyClient, bool NotifyKick)
        {
            // Looked up before anything changes, while the user is still in the list.
            RoomUser User = GetRoomUserByHabbo(Session.GetHabbo().Id);

            if (NotifyClient)
            {
                Session.SendMessage(new ServerMessage(18));

                if (NotifyKick)
                    Session.SendNotif("You have been kicked out of the room.");
            }

            // Reset even when the user is not found in this room.
            Session.GetHabbo().CurrentRoomId = 0;

            if (User == null)
                return;

            lock (Users)
            {
                Users.Remove(User);
            }

            // Sent after the removal, so the leaving client does not receive it.
            ServerMessage Left = new ServerMessage(29);
            Left.AppendInt32(User.VirtualId);
            SendMessage(Left);
        }

        private void OnCycle(object State)
        {
            // If the previous tick is still running, this one is dropped rather than queued.
            if (Interlocked.Exchange(ref CycleRunning, 1) == 1)
                return;

            try
            {
                // With RollerSpeed 4, RollerCycles counts 1, 2, 3, 4, rollers move on the fourth
                // tick, and the counter resets; when the speed is 0 or less, the counter is not
                // advanced.
                bool MoveRollers = RollerSpeed > 0 && ++RollerCycles >= RollerSpeed;

                if (MoveRollers)
                    RollerCycles = 0;

                List<RoomUser> Updated = new List<RoomUser>();

                // Walking comes before rolling, so a user whose walk just ended can be rolled in
                // the same tick.
                foreach (RoomUser User in Present)
                {
                    User.WalkStep();

                    if (MoveRollers)
                        RollUser(User);

                    if (User.UpdateNeeded)
                    {
                        User.UpdateNeeded = false;
                        Updated.Add(User);
                    }
                }

                // Sends one combined status message per tick, and none when nothing changed.
                if (Updated.Count > 0)
                {
                    ServerMessage Statuses = new ServerMessage(34);
                    Statuses.AppendInt32(Updated.Count);

                    foreach (RoomUser User in Updated)
                        User.SerializeStatus(Statuses);

                    SendMessage(Statuses);
                }
            }
            catch (Exception e)
            {
                // An error is logged and ends the tick; finally still clears the flag, so later
                // ticks keep running.
                Core.Logging.LogCriticalException("Room cycle error in room " + RoomId + ": " + e);
            }
            finally
            {
                CycleRunning = 0;
            }
        }

        private void RollUser(RoomUser User)
        {
            // Rollers do not move users who are walking.
            if (User.IsWalking)
                return;

            foreach (RoomItem Item in ItemsAt(User.X, User.Y))
            {
                // Only the first roller on the tile counts; the method returns after it whether or
                // not the user moved.
                if (Item.GetBaseItem().InteractionType != "roller")
                    continue;

                // Rotation 2 moves +X, 6 moves -X, 4 moves +Y and 0 moves -Y, as in RoomUser's
                // step tables; any other rotation gives a zero offset.
                int NextX = User.X + (Item.Rot == 2 ? 1 : Item.Rot == 6 ? -1 : 0);
                int NextY = User.Y + (Item.Rot == 4 ? 1 : Item.Rot == 0 ? -1 : 0);

                // Checked without override, so a blocked target tile keeps the user where they
                // are.
                if (CanWalkTo(NextX, NextY, false))
                {
                    User.X = NextX;
                    User.Y = NextY;
                    User.Z = TileHeight(NextX, NextY);
                    User.UpdateNeeded = true;
                }

                return;
            }
        }

        internal void Destroy()
        {
            // Stops further ticks; users are not removed here.
            CycleTimer.Dispose();
        }
    }
}
