using System;
using System.Linq;

namespace Nest.Components.Grid
{
    /// <summary>
    /// A <see cref="Tile"/> object which has native support for hexagonal tiles.
    /// </summary>
    public class HexTile : Tile
    {
        /// <summary>
        /// The left neighbour of this tile.
        /// </summary>
        public HexTile Left { get; private set; }
        /// <summary>
        /// The right neighbour of this tile.
        /// </summary>
        public HexTile Right { get; private set; }
        /// <summary>
        /// The top left neighbour of this tile.
        /// </summary>
        public HexTile TopLeft { get; private set; }
        /// <summary>
        /// The top right neighbour of this tile.
        /// </summary>
        public HexTile TopRight { get; private set; }
        /// <summary>
        /// The bottom left neighbour of this tile.
        /// </summary>
        public HexTile BottomLeft { get; private set; }
        /// <summary>
        /// The bottom right neighbour of this tile.
        /// </summary>
        public HexTile BottomRight { get; private set; }

        /// <summary>
        /// Calculates all the hexagonal neighbors.
        /// </summary>
        internal override void CalculateDirectNeighbors()
        {
            // Each Add call also appends to Neighbours and AllNeighbours. For that reason this
            // method must run only once per tile.
            Left = Add(-1, 0);
            Right = Add(1, 0);
            // Rows alternate their horizontal offset. Even rows take their upper and lower
            // neighbours from column x-1 and x, odd rows from x and x+1. For example, (2,2) gets
            // TopLeft (1,3) and TopRight (2,3), while (2,3) gets TopLeft (2,4) and TopRight (3,4).
            if (Coordinates.Value.Y % 2 == 0)
            {
                TopLeft = Add(-1, 1);
                BottomLeft = Add(-1, -1);
                BottomRight = Add(0, -1);
                TopRight = Add(0, 1);
            }
            else
            {
                TopRight = Add(1, 1);
                TopLeft = Add(0, 1);
                BottomRight = Add(1, -1);
                BottomLeft = Add(0, -1);
            }
        }

        /// <summary>
        /// A dummy method for <see cref="HexTile"/> class, as all the neighbors are calculate in <see cref="CalculateDirectNeighbors"/>.
        /// </summary>
        internal override void CalculateAllNeighbors()
        {
            //NOP
        }

        /// <summary>
        /// Adds a hexagonal neighbour based on the given X and Y coordinates.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        private HexTile Add(int x, int y)
        {
            // The offset is relative to this tile, not an absolute position.
            var xC = Coordinates.Value.X + x;
            var yC = Coordinates.Value.Y + y;

            // Positions off the grid give null. Edge tiles therefore have fewer than six
            // neighbours.
            if (!Grid.HasTileAt(xC, yC)) return null;
            var tile = Grid.GetTileAt(xC, yC);

            if (tile == null) return null;
            // Neighbours and AllNeighbours receive the same tiles, so on hex grids the diagonal
            // option in searches changes nothing.
            Neighbours.Add(tile);
            if (!AllNeighbours.Contains(tile)) AllNeighbours.Add(tile);
            // This is null if the grid holds a plain Tile at that spot, although the tile is still
            // added to both lists.
            return tile as HexTile;
        }

        /// <summary>
        /// Creates a new <see cref="HexTile"/> instance.
        /// </summary>
        /// <param name="grid">The grid this tile belongs to.</param>
        /// <param name="x">The X coordinate of the tile.</param>
        /// <param name="y">The Y coordinate of the tile.</param>
        public HexTile(Grid grid, int x, int y) : base(grid, x, y)
        {

        }

        /// <summary>
        /// Creates a new <see cref="HexTile"/> instance.
        /// </summary>
        /// <param name="grid">The grid this tile belongs to.</param>
        /// <param name="coordinates">The optional X,Y coordinates of the tile.</param>
        public HexTile(Grid grid, Coordinates coordinates = default(Coordinates)) : base(grid, coordinates)
        {

        }
    }
}
