/*
 * Keeps the rooms in memory by id and the room models by name. LoadRoom returns the cached room or
 * builds one from its database row and model. UnloadRoom sends the room's clients out, stops its
 * timer and drops it from the cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Rooms
{
    internal class RoomManager
    {
        /// <summary>
        /// Set once from a row count at construction; nothing here changes it afterwards.
        /// </summary>
        internal static int CreatedRoomsCount;

        private readonly Dictionary<uint, Room> Rooms = new Dictionary<uint, Room>();
        private readonly Dictionary<string, RoomModel> Models = new Dictionary<string, RoomModel>();

        internal RoomManager(DatabaseClient dbClient)
        {
            foreach (DataRow Row in dbClient.query_read("SELECT * FROM room_models").Rows)
                Models[(string)Row["id"]] = new RoomModel(Row);

            CreatedRoomsCount = dbClient.ReadInt32("SELECT COUNT(*) FROM rooms");
        }

        internal int LoadedRoomsCount
        {
            get
            {
                lock (Rooms)
                {
                    return Rooms.Count;
                }
            }
        }

        internal Room GetRoom(uint RoomId)
        {
            lock (Rooms)
            {
                Room Room;
                return Rooms.TryGetValue(RoomId, out Room) ? Room : null;
            }
        }

        internal Room LoadRoom(uint RoomId)
        {
            // The lock is held across the database load, so two threads loading the same id get a
            // single Room. GetRoom takes the same lock again, which Monitor allows on the owning
            // thread.
            lock (Rooms)
            {
                Room Room = GetRoom(RoomId);

                if (Room != null)
                    return Room;

                using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
                {
                    dbClient.AddParamWithValue("id", RoomId);
                    DataRow Row = dbClient.query_assoc("SELECT * FROM rooms WHERE id = @id");

                    // Returns null without caching when the row is missing or names a model that
                    // was not loaded.
                    if (Row == null || !Models.ContainsKey((string)Row["model_name"]))
                        return null;

                    Room = new Room(Row, Models[(string)Row["model_name"]], dbClient);
                }

                Rooms[RoomId] = Room;
                return Room;
            }
        }

        internal void UnloadRoom(Room Room)
        {
            if (Room == null)
                return;

            // Each client is told it left but not that it was kicked; bots have no client and stay
            // in the list.
            foreach (RoomUser User in Room.UserList)
            {
                if (User.GetClient() != null)
                    Room.RemoveUserFromRoom(User.GetClient(), true, false);
            }

            Room.Destroy();

            lock (Rooms)
            {
                Rooms.Remove(Room.RoomId);
            }
        }
    }
}
