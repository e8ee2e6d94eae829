/*
 * Parses a heightmap text into per-tile open flags and floor heights and keeps the door position.
 * Rooms use these for bounds checks and their base map.
 */
using System;
using System.Data;

namespace Dallatro.HabboHotel.Rooms
{
    internal class RoomModel
    {
        internal readonly string Name;
        internal readonly int DoorX;
        internal readonly int DoorY;
        internal readonly double DoorZ;
        internal readonly int DoorDir;
        internal readonly string Heightmap;
        internal readonly int MapSizeX;
        internal readonly int MapSizeY;
        internal readonly bool[,] SqOpen;
        internal readonly double[,] SqFloorHeight;

        internal RoomModel(DataRow Row)
        {
            Name = (string)Row["id"];
            DoorX = Convert.ToInt32(Row["door_x"]);
            DoorY = Convert.ToInt32(Row["door_y"]);
            DoorZ = Convert.ToDouble(Row["door_z"]);
            DoorDir = Convert.ToInt32(Row["door_dir"]);

            // Line feeds are dropped and blank lines skipped. "x00\r\n012\r\n" gives the lines
            // "x00" and "012", so MapSizeY is 2 and MapSizeX is 3.
            string[] Lines = ((string)Row["heightmap"]).Replace("\n", "").Split('\r', StringSplitOptions.RemoveEmptyEntries);
            Heightmap = string.Join("\r", Lines) + "\r";
            MapSizeY = Lines.Length;
            MapSizeX = Lines[0].Length;
            SqOpen = new bool[MapSizeX, MapSizeY];
            SqFloorHeight = new double[MapSizeX, MapSizeY];

            for (int y = 0; y < MapSizeY; y++)
            {
                // The width comes from the first line; tiles past the end of a shorter line stay
                // closed, with height 0.
                for (int x = 0; x < MapSizeX && x < Lines[y].Length; x++)
                {
                    char Square = char.ToLower(Lines[y][x]);
                    SqOpen[x, y] = Square != 'x';
                    // 'x' or 'X' closes a tile, a digit gives its height, and any other character
                    // is open at height 0. In the example above, (0,0) is closed and (2,1) has
                    // height 2.
                    SqFloorHeight[x, y] = char.IsDigit(Square) ? Square - '0' : 0;
                }
            }
        }

        internal bool ValidTile(int X, int Y)
        {
            // Returns false for out-of-range coordinates as well as for closed tiles.
            return X >= 0 && Y >= 0 && X < MapSizeX && Y < MapSizeY && SqOpen[X, Y];
        }
    }
}
