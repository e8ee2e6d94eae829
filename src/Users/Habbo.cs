/*
 * Holds one user's account values, read from a users row, along with the session's room and
 * freeze-game state. It creates the inventory, badge and effect components on first request and
 * keeps them for the object's lifetime. The client and current room are looked up again by Id and
 * CurrentRoomId on every call, so they are null once the user is offline or the room is not
 * loaded. Balance updates write the field to the users table first (optional for pixels) and then
 * push the new value to the client, if one is connected. Rank checks go to the game's rights
 * lookup with the stored Rank.
 */
using System;
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using Dallatro.HabboHotel.Users.Badges;
using Dallatro.HabboHotel.Users.Inventory;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Users
{
    internal class Habbo
    {
        internal uint Id;
        internal string Username;
        internal uint Rank;
        internal int Credits;
        internal int ActivityPoints;
        internal int Respect;
        internal string Look;
        internal string Gender;
        internal string Motto;
        internal uint HomeRoom;
        internal bool Muted;
        internal uint CurrentRoomId;
        internal bool SpectatorMode;
        internal string Xapp;
        /// <summary>
        /// Freeze-game state starts at three lives, range three and one ball; nothing in this file
        /// changes these values afterwards.
        /// </summary>
        internal int frzTeam;
        internal int frzLives = 3;
        internal int frzRange = 3;
        internal int frzBalls = 1;
        internal int frzBall;
        internal bool frzShield;
        internal bool frzFrozen;
        private BadgeComponent BadgeComponent;
        private InventoryComponent InventoryComponent;
        private AvatarEffectsInventoryComponent AvatarEffectsInventoryComponent;

        /// <summary>
        /// The row must hold every column read here: a NULL in a text column makes the string cast
        /// throw, and a NULL in a numeric column makes Convert throw. CurrentRoomId, Muted and the
        /// other session fields keep their defaults.
        /// </summary>
        internal Habbo(DataRow Row)
        {
            Id = Convert.ToUInt32(Row["id"]);
            Username = (string)Row["username"];
            Rank = Convert.ToUInt32(Row["rank"]);
            Credits = Convert.ToInt32(Row["credits"]);
            ActivityPoints = Convert.ToInt32(Row["activity_points"]);
            Respect = Convert.ToInt32(Row["respect"]);
            Look = (string)Row["look"];
            Gender = (string)Row["gender"];
            Motto = (string)Row["motto"];
            HomeRoom = Convert.ToUInt32(Row["home_room"]);
        }

        internal GameClient GetClient()
        {
            return FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(Id);
        }

        /// <summary>
        /// Resolved on each access rather than cached, so it follows whatever the room manager
        /// currently holds for CurrentRoomId.
        /// </summary>
        internal Room CurrentRoom
        {
            get { return FonixEnvironment.GetGame().GetRoomManager().GetRoom(CurrentRoomId); }
        }

        internal bool InRoom
        {
            get { return CurrentRoom != null; }
        }

        /// <summary>
        /// The first call builds the component, which loads the user's items from the database;
        /// later calls return that same cached copy.
        /// </summary>
        internal InventoryComponent GetInventoryComponent()
        {
            if (InventoryComponent == null)
                InventoryComponent = new InventoryComponent(Id);

            return InventoryComponent;
        }

        internal BadgeComponent GetBadgeComponent()
        {
            if (BadgeComponent == null)
                BadgeComponent = new BadgeComponent(this);

            return BadgeComponent;
        }

        /// <summary>
        /// The database row is updated before the client is told. A balance of 125 goes out as
        /// packet 6 with the body "125.0", which the credits test checks. Offline users get only
        /// the database write.
        /// </summary>
        internal void UpdateCreditsBalance()
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("credits", Credits);
                dbClient.AddParamWithValue("id", Id);
                dbClient.query("UPDATE users SET credits = @credits WHERE id = @id");
            }

            ServerMessage Message = new ServerMessage(6);
            Message.AppendStringWithBreak(Credits + ".0");
            SendToClient(Message);
        }

        /// <summary>
        /// With InDatabase false, only the client is told, and the users row keeps its old
        /// activity_points value.
        /// </summary>
        internal void UpdateActivityPointsBalance(bool InDatabase)
        {
            if (InDatabase)
            {
                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                {
                    dbClient.AddParamWithValue("pixels", ActivityPoints);
                    dbClient.AddParamWithValue("id", Id);
                    dbClient.query("UPDATE users SET activity_points = @pixels WHERE id = @id");
                }
            }

            ServerMessage Message = new ServerMessage(438);
            Message.AppendInt32(ActivityPoints);
            SendToClient(Message);
        }

        /// <summary>
        /// The flag lives only in memory here. The notice is sent only if the user is connected,
        /// and the mute test expects it as packet 161.
        /// </summary>
        internal void Mute()
        {
            Muted = true;
            GameClient Client = GetClient();

            if (Client != null)
                Client.SendNotif("You have been muted by a moderator.");
        }

        internal void Unmute()
        {
            Muted = false;
            GameClient Client = GetClient();

            if (Client != null)
                Client.SendNotif("You have been unmuted.");
        }

        private void SendToClient(ServerMessage Message)
        {
            GameClient Client = GetClient();

            if (Client != null)
                Client.SendMessage(Message);
        }

        internal AvatarEffectsInventoryComponent GetAvatarEffectsInventoryComponent()
        {
            if (AvatarEffectsInventoryComponent == null)
                AvatarEffectsInventoryComponent = new AvatarEffectsInventoryComponent(this);

            return AvatarEffectsInventoryComponent;
        }

        /// <summary>
        /// The answer depends only on Rank and the game's rights table, not on anything else stored
        /// in this object.
        /// </summary>
        internal bool HasFuse(string Fuse)
        {
            return FonixEnvironment.GetGame().HasFuse(Rank, Fuse);
        }
    }
}
