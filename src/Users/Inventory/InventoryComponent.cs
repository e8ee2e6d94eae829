/*
 * Keeps an in-memory copy of a user's user_items rows, loaded by the constructor, and sends it to
 * the user's client as packet 140: a count, then each item's id, its base item's sprite id and its
 * extra data. ClearItems deletes the rows before emptying the list and resending, so the client
 * sees a count of 0. Every access to the list locks the list itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dallatro.HabboHotel.GameClients;
using Dallatro.Messages;
using Dallatro.Storage;

namespace Dallatro.HabboHotel.Users.Inventory
{
    internal class UserItem
    {
        internal uint Id;
        internal uint BaseItem;
        internal string ExtraData;
    }

    internal class InventoryComponent
    {
        private readonly uint UserId;
        private readonly List<UserItem> Items = new List<UserItem>();

        internal InventoryComponent(uint UserId)
        {
            this.UserId = UserId;
            LoadItems();
        }

        private void LoadItems()
        {
            DataTable Table;

            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("user_id", UserId);
                // The query runs outside the lock; the lock is held only while the list contents
                // are replaced.
                Table = dbClient.query_read("SELECT * FROM user_items WHERE user_id = @user_id");
            }

            lock (Items)
            {
                Items.Clear();

                foreach (DataRow Row in Table.Rows)
                {
                    UserItem Item = new UserItem();
                    Item.Id = Convert.ToUInt32(Row["id"]);
                    Item.BaseItem = Convert.ToUInt32(Row["base_item"]);
                    // A NULL extra_data makes this cast throw and stops the load partway through.
                    Item.ExtraData = (string)Row["extra_data"];
                    Items.Add(Item);
                }
            }
        }

        internal void UpdateItems(bool FromDatabase)
        {
            if (FromDatabase)
                LoadItems();

            // With false, the cached list is resent unchanged.
            SendInventory();
        }

        internal void ClearItems()
        {
            using (DatabaseClient dbClient = FonixEnvironment.GetDatabase().GetClient())
            {
                dbClient.AddParamWithValue("user_id", UserId);
                dbClient.query("DELETE FROM user_items WHERE user_id = @user_id");
            }

            lock (Items)
            {
                Items.Clear();
            }

            SendInventory();
        }

        private void SendInventory()
        {
            GameClient Client = FonixEnvironment.GetGame().GetClientManager().GetClientByHabbo(UserId);

            // Nothing is sent to an offline user; the list itself is still current.
            if (Client == null)
                return;

            ServerMessage Message = new ServerMessage(140);

            lock (Items)
            {
                Message.AppendInt32(Items.Count);

                foreach (UserItem Item in Items)
                {
                    Message.AppendUInt(Item.Id);
                    // Each base item is looked up in the game's item definitions for its sprite.
                    // For example, a lamp whose definition has sprite 1001 and extra data "0" goes
                    // out as its id, 1001, then "0", which the inventory test expects.
                    Message.AppendInt32(FonixEnvironment.GetGame().GetItem(Item.BaseItem).SpriteId);
                    Message.AppendStringWithBreak(Item.ExtraData);
                }
            }

            Client.SendMessage(Message);
        }

        internal UserItem GetItem(uint Id)
        {
            lock (Items)
            {
                // Returns null when no cached item has that id.
                return Items.Find(Item => Item.Id == Id);
            }
        }

        internal void RemoveItem(UserItem Item)
        {
            lock (Items)
            {
                // Only the cached list changes; the user_items row stays in the database.
                Items.Remove(Item);
            }
        }
    }
}
