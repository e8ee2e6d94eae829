/*
 * Tracks one person or bot in a room: position, facing, walking goal and the flags the room's
 * cycle reads. MoveTo only sets a goal; on each tick WalkStep takes one greedy step and raises
 * UpdateNeeded, and the room batches these into one status message. Bots have no client and take
 * their name, motto and look from fields the room fills in.
 */
using System;
using System.Globalization;
using Dallatro.HabboHotel.GameClients;
using Dallatro.Messages;

namespace Dallatro.HabboHotel.Rooms
{
    internal class RoomUser
    {
        /// <summary>
        /// Offsets by rotation 0 to 7: 0 is -Y, 2 is +X, 4 is +Y, 6 is -X, and the odd values are
        /// diagonals.
        /// </summary>
        private static readonly int[] StepX = { 0, 1, 1, 1, 0, -1, -1, -1 };
        private static readonly int[] StepY = { -1, -1, 0, 1, 1, 1, 0, -1 };

        internal readonly uint HabboId;
        internal readonly int VirtualId;
        /// <summary>
        /// The list index at the moment of joining; it is not updated when earlier users leave.
        /// </summary>
        internal readonly int InternalRoomID;
        private readonly GameClient Client;
        private readonly Room Room;

        internal int X;
        internal int Y;
        internal double Z;
        internal int RotBody;
        internal bool IsBot;
        internal string BotName;
        internal string BotMotto;
        internal string BotLook;
        internal bool CanWalk = true;
        internal bool Freezed;
        internal bool AllowOverride;
        internal bool UpdateNeeded;
        internal bool IsWalking;
        internal int GoalX;
        internal int GoalY;

        internal RoomUser(uint HabboId, Room Room, GameClient Client, int VirtualId, int InternalRoomID)
        {
            this.HabboId = HabboId;
            this.Room = Room;
            this.Client = Client;
            this.VirtualId = VirtualId;
            this.InternalRoomID = InternalRoomID;
        }

        internal GameClient GetClient()
        {
            return Client;
        }

        internal Room GetRoom()
        {
            return Room;
        }

        internal bool IsSpectator()
        {
            // Bots have no client and so are never spectators.
            return Client != null && Client.GetHabbo().SpectatorMode;
        }

        internal void MoveTo(int X, int Y)
        {
            GoalX = X;
            GoalY = Y;
            IsWalking = true;
        }

        internal void WalkStep()
        {
            if (!IsWalking || !CanWalk || Freezed)
                return;

            // Only a neighbour strictly closer to the goal, by squared distance, is taken, and
            // ties keep the lower rotation. From (0,0) to (2,1) the distance is 5; rotation 2
            // reaches (1,0) at 2 and rotation 3 reaches (1,1) at 1, so 3 wins.
            int BestRotation = -1;
            int BestDistance = (GoalX - X) * (GoalX - X) + (GoalY - Y) * (GoalY - Y);

            for (int Rotation = 0; Rotation < 8; Rotation++)
            {
                if (Rotation % 2 == 1 && !Room.DiagonalEnabled)
                    continue;

                int NextX = X + StepX[Rotation];
                int NextY = Y + StepY[Rotation];
                int Distance = (GoalX - NextX) * (GoalX - NextX) + (GoalY - NextY) * (GoalY - NextY);

                if (Distance < BestDistance && Room.CanWalkTo(NextX, NextY, AllowOverride))
                {
                    BestDistance = Distance;
                    BestRotation = Rotation;
                }
            }

            // When no walkable neighbour is closer, which includes arriving, the walk ends and the
            // final status is reported.
            if (BestRotation < 0)
            {
                IsWalking = false;
                UpdateNeeded = true;
                return;
            }

            if (Client != null)
                FonixEnvironment.GetGame().GetWiredFunctions().WiredOffFurni(Client, this);

            // The wired hook can stop the walk, and then the step is not taken.
            if (!IsWalking)
                return;

            X += StepX[BestRotation];
            Y += StepY[BestRotation];
            // Height and facing follow the tile just entered.
            Z = Room.TileHeight(X, Y);
            RotBody = BestRotation;
            UpdateNeeded = true;

            if (Client != null)
                FonixEnvironment.GetGame().GetWiredFunctions().WiredOnFurni(Client, this);
        }

        internal void Chat(GameClient Session, string Message, bool Shout)
        {
            // A message starting with ':' that ParseCommand does not handle falls through and is
            // sent as normal chat.
            if (Message.StartsWith(":") && Room.ParseCommand(Session, Message.Substring(1)))
                return;

            if (Session.GetHabbo().Muted)
            {
                Session.SendNotif("You are muted.");
                return;
            }

            // A room mute drops chat silently for users without rights, while a personal mute gets
            // a notice instead.
            if (Room.RoomMuted && !Room.CheckRights(Session, true))
                return;

            ServerMessage Chat = new ServerMessage(Shout ? 26u : 24u);
            Chat.AppendInt32(VirtualId);
            Chat.AppendStringWithBreak(Message);
            Room.SendMessage(Chat);
            FonixEnvironment.GetGame().GetWiredFunctions().WiredSayKeyword(Session, this, Message);
        }

        internal void CarryItem(int Item)
        {
            ServerMessage Carry = new ServerMessage(482);
            Carry.AppendInt32(VirtualId);
            Carry.AppendInt32(Item);
            Room.SendMessage(Carry);
        }

        internal void Serialize(ServerMessage Message)
        {
            Message.AppendUInt(HabboId);
            Message.AppendStringWithBreak(IsBot ? BotName : Client.GetHabbo().Username);
            Message.AppendStringWithBreak(IsBot ? BotMotto : Client.GetHabbo().Motto);
            Message.AppendStringWithBreak(IsBot ? BotLook : Client.GetHabbo().Look);
            Message.AppendInt32(VirtualId);
            Message.AppendInt32(X);
            Message.AppendInt32(Y);
            // Invariant culture keeps '.' as the decimal separator whatever the server locale.
            Message.AppendStringWithBreak(Z.ToString(CultureInfo.InvariantCulture));
            Message.AppendInt32(RotBody);
            Message.AppendInt32(IsBot ? 3 : 1);
            Message.AppendStringWithBreak(IsBot ? "m" : Client.GetHabbo().Gender.ToLower());
        }

        internal void SerializeStatus(ServerMessage Message)
        {
            Message.AppendInt32(VirtualId);
            Message.AppendInt32(X);
            Message.AppendInt32(Y);
            Message.AppendStringWithBreak(Z.ToString(CultureInfo.InvariantCulture));
            Message.AppendInt32(RotBody);
            // A walking user at (3,4) with Z 1.5 gives "/mv 3,4,1.5/"; anyone else gives "//".
            Message.AppendStringWithBreak(IsWalking ? "/mv " + X + "," + Y + "," + Z.ToString(CultureInfo.InvariantCulture) + "/" : "//");
        }
    }
}
