using System;
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.HabboHotel.Rooms;
using Dallatro.HabboHotel.Users.Inventory;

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
        private InventoryComponent InventoryComponent;
        private AvatarEffectsInventoryComponent AvatarEffectsInventoryComponent;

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

        internal Room CurrentRoom
        {
            get { return FonixEnvironment.GetGame().GetRoomManager().GetRoom(CurrentRoomId); }
        }

        internal bool InRoom
        {
            get { return CurrentRoom != null; }
        }

        internal InventoryComponent GetInventoryComponent()
        {
            if (InventoryComponent == null)
                InventoryComponent = new InventoryComponent(Id);

            return InventoryComponent;
        }

        internal AvatarEffectsInventoryComponent GetAvatarEffectsInventoryComponent()
        {
            if (AvatarEffectsInventoryComponent == null)
                AvatarEffectsInventoryComponent = new AvatarEffectsInventoryComponent(this);

            return AvatarEffectsInventoryComponent;
        }

        internal bool HasFuse(string Fuse)
        {
            return FonixEnvironment.GetGame().HasFuse(Rank, Fuse);
        }
    }
}
