using Nest.Core.Domain;
using Nest.Core.Domain.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nest.Components.Grid
{
    /// <summary>
    /// A pair of X,Y coordinates inside a 2D grid system.
    /// </summary>
    [Serializable]
    public struct Coordinates : IComparable
    {
        /// <summary>
        /// The X coordinate inside a 2D space.
        /// </summary>
        public int X;
        /// <summary>
        /// The Y coordinate inside a 2D space.
        /// </summary>
        public int Y;

        /// <summary>
        /// Compares two instances and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <param name="obj">The other object to compare.</param>
        /// <returns>A value, representing the comparison value.</returns>
        public int CompareTo(object obj)
        {
            // Null sorts before any instance, following the usual IComparable contract.
            if (obj == null) return 1;

            if (obj is Coordinates c)
            {
                // X decides the order, and Y only where X ties, so (1,0) sorts after (0,1).
                return X != c.X ? X.CompareTo(c.X) : Y.CompareTo(c.Y);
            }
            // Any non-Coordinates object is treated as smaller than this instance.
            return 1;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified object is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Coordinates c)
            {
                // Equality is by value on both axes. GetHashCode is not overridden here.
                return c.X == X && c.Y == Y;
            }
            return false;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // This text format also forms the path cache key in Pathfinder when it reaches the key
            // through the tile's coordinate value.
            return $"({X},{Y})";
        }

        /// <summary>
        /// Implicitly converts a <see cref="Coordinates"/> to a <see cref="CoordinatesData"/> instance.
        /// </summary>
        /// <param name="coords">The original <see cref="Coordinates"/> object.</param>
        public static implicit operator CoordinatesData(Coordinates coords)
        {
            // A new message object is built on each conversion, so changing it never alters the
            // source struct.
            return new CoordinatesData { X = coords.X, Y = coords.Y };
        }
    }

    /// <summary>
    /// A <see cref="MessageData"/> object representing X,Y coordinates in a space.
    /// </summary>
    [Serializable]
    public class CoordinatesData : MessageData
    {
        /// <summary>
        /// The X coordinate inside a 2D space.
        /// </summary>
        public int X;
        /// <summary>
        /// The Y coordinate inside a 2D space.
        /// </summary>
        public int Y;

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            return $"({X},{Y})";
        }
    }

    /// <summary>
    /// A <see cref="NestObject"/> representing a 2D grid with <see cref="Tile"/> objects.
    /// </summary>
    public class Grid : NestObject
    {
        /// <summary>
        /// A list of <see cref="Tile"/> objects, with all the tiles for this grid.
        /// </summary>
        private readonly List<Tile> tiles;

        /// <summary>
        /// The explicit tiles in a jagged array.
        /// </summary>
        private Tile[][] tileGrid;

        /// <summary>
        /// The X dimension size of this grid.
        /// </summary>
        public int SizeX { get; private set; }
        /// <summary>
        /// The Y dimension size of this grid.
        /// </summary>
        public int SizeY { get; private set; }

        /// <summary>
        /// All the tile objects.
        /// </summary>
        public List<Tile> Tiles => tiles.ToList();

        /// <summary>
        /// Constructs a new <see cref="Grid"/> object.
        /// </summary>
        /// <param name="context">The <see cref="Context"/> instance.</param>
        /// <param name="owner">The optional owner of the grid.</param>
        public Grid(Context context,  PlayerActor owner = null) : base(context, "Board", owner)
        {
            // The list stays empty until ConstructGrid runs. Until then, lookups by coordinate go
            // out of range and searches find nothing.
            tiles = new List<Tile>();
        }

        /// <summary>
        /// Constructs the grid with N amount of tiles, defined by the sizes.
        /// </summary>
        /// <param name="sizeX">The X dimension size.</param>
        /// <param name="sizeY">The Y dimension size.</param>
        /// <param name="tileGenerator">An optional tile generator.</param>
        public void ConstructGrid(int sizeX, int sizeY, Func<Tile> tileGenerator)
        {
            // The sizes are set before any tile exists, because HasTileAt and GetTileAt read them
            // during the neighbour passes below.
            SizeX = sizeX;
            SizeY = sizeY;
            // The jagged array is indexed [x][y], so the outer length is SizeX.
            tileGrid = new Tile[sizeX][];
            for (int i = 0; i < tileGrid.Length; i++)
            {
                tileGrid[i] = new Tile[sizeY];
            }
            // Rows are the outer loop and columns the inner loop, so tiles end up in row-major
            // order. GetTileAt depends on this order through the index y * SizeX + x.
            for (int y = 0; y < sizeY; y++)
            {
                for(int x = 0; x < sizeX; x++)
                {
                    Tile newTile = null;
                    if (tileGenerator == null)
                    {
                        newTile = new Tile(this, x, y);
                    } else
                    {
                        // A generated tile may carry its own coordinates and grid. Both are
                        // overwritten here so each tile's position always matches its slot.
                        newTile = tileGenerator();
                        newTile.Grid = this;
                        newTile.Coordinates.Value = new Coordinates { X = x, Y = y };
                    }
                    tileGrid[x][y] = newTile;
                    tiles.Add(newTile);
                }
            }
            // Every tile's direct neighbours must exist before any diagonal pass runs. The
            // diagonal pass reads the Top and Bottom tiles' own Left and Right links, which are
            // null until those tiles are processed.
            tiles.ForEach(t => {
                t.CalculateDirectNeighbors();
            });
            tiles.ForEach(t => {
                t.CalculateAllNeighbors();
                // The context is assigned only after construction. Tiles are created with a null
                // context by the Tile constructor.
                t.Context = Context;
            });
        }

        /// <summary>
        /// Checks if there is a tile at the specified coordinates.
        /// </summary>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        /// <returns><c>true</c> if a tile is present; otherwise, <c>false</c>.</returns>
        public bool HasTileAt(int x, int y)
        {
            // Bounds are checked from SizeX and SizeY alone. Every in-range position holds a tile
            // once ConstructGrid has run.
            return x >= 0 && x < SizeX && y >= 0 && y < SizeY;
        }

        /// <summary>
        /// Returns a list of tiles which conform to the given predicate.
        /// </summary>
        /// <param name="condition">A predecate to filter Tile objects.</param>
        public List<Tile> GetTilesWhere(Func<Tile, bool> condition)
        {
            // The result is a new list, so changing it leaves the grid's own tiles untouched.
            return tiles.Where(condition).ToList();
        }

        /// <summary>
        /// Convenience method for getting a tile instance.
        /// </summary>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        /// <returns>The <see cref="Tile"/> object at the given position.</returns>
        /// <exception cref="IndexOutOfRangeException">The position is outside the grid.</exception>
        public Tile GetTileAt(int x, int y)
        {
            if (!HasTileAt(x, y)) throw new IndexOutOfRangeException("Out of grid bounds.");
            // This maps (x, y) to a row-major position. For example, on a 5-wide grid, (2,3) maps
            // to 3 * 5 + 2 = 17.
            return tiles[y * SizeX + x];
        }

        /// <summary>
        /// Returns the tiles that can be reached from a tile within a number of neighbour steps.
        /// </summary>
        /// <param name="tile">The tile to search from.</param>
        /// <param name="range">The number of neighbour steps.</param>
        /// <param name="includeOrigin">Whether to include the origin tile in the result.</param>
        /// <param name="extendedNeighbors">Whether to use the diagonal neighbours as well.</param>
        public List<Tile> GetTilesAroundBySearch(Tile tile, int range, bool includeOrigin = false, bool extendedNeighbors = true)
        {
            // The result list doubles as the visited set, so every tile appears once whatever the
            // number of paths to it.
            var tiles = new List<Tile>() { tile };
            var newTiles = new List<Tile> { tile };
            for (int i = 0; i < range; i++)
            {
                // Only the tiles added in the previous ring are expanded. Each pass therefore
                // widens the search by exactly one step.
                var current = newTiles.ToList();
                newTiles.Clear();
                current.ForEach(t =>
                {
                    // Diagonal neighbours are used by default. With them, on a square grid with
                    // range 1 and no edges, the result is the 8 surrounding tiles; without them it
                    // is 4.
                    var usedNeighbors = extendedNeighbors ? t.AllNeighbours : t.Neighbours;
                    if (usedNeighbors.Any())
                    {
                        usedNeighbors.ForEach(n =>
                        {
                            if (tiles.Contains(n)) return;
                            tiles.Add(n);
                            newTiles.Add(n);
                        });
                    }
                });
            }
            // A range of 0 or less does no passes and returns only the origin, or an empty list if
            // the origin is excluded.
            if (!includeOrigin)
            {
                tiles.Remove(tile);
            }
            return tiles;
        }

        /// <summary>
        /// Returns the tiles within a vector distance of a tile.
        /// </summary>
        /// <param name="tile">The tile to measure from.</param>
        /// <param name="range">The maximum vector distance.</param>
        /// <param name="includeOrigin">Whether to include the origin tile in the result.</param>
        public List<Tile> GetTilesAroundByDistance(Tile tile, double range, bool includeOrigin = false)
        {
            // Every tile in the grid is measured, so the cost grows with grid size, not with
            // range.
            var validTiles = tiles.Where(t => {
                var distance = Pathfinder.GetVectorDistance(tile, t);
                // A distance of 0 is rejected, so the origin never matches here and is added only
                // on request. With range 1, the four orthogonal tiles (distance 1) pass and the
                // diagonals (distance about 1.414) do not.
                return distance > 0 && distance <= range + double.Epsilon;
            }).ToList();
            if (includeOrigin)
            {
                validTiles.Add(tile);
            }
            return validTiles;
        }
    }
}
