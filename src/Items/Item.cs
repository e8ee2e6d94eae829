/*
 * Immutable furniture definition built from one furniture row. RoomItem looks it up by id for its
 * sprite, interaction type and mode count. Walkable is true only when is_walkable holds the string
 * "1".
 */
using System;
using System.Data;

namespace Dallatro.HabboHotel.Items
{
    internal class Item
    {
        internal readonly uint Id;
        internal readonly string Name;
        internal readonly int SpriteId;
        internal readonly double Height;
        internal readonly bool Walkable;
        internal readonly string InteractionType;
        internal readonly int Modes;

        internal Item(DataRow Row)
        {
            Id = Convert.ToUInt32(Row["id"]);
            Name = (string)Row["item_name"];
            SpriteId = Convert.ToInt32(Row["sprite_id"]);
            Height = Convert.ToDouble(Row["stack_height"]);
            Walkable = (string)Row["is_walkable"] == "1";
            InteractionType = (string)Row["interaction_type"];
            Modes = Convert.ToInt32(Row["interaction_modes_count"]);
        }
    }
}
