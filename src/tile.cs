using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain;
using Nest.Core.Domain.Data;

namespace Nest.Components.Grid
{
    /// <summary>
    /// A <see cref="NestObject"/> which represents a tile in a grid and provides access to said grid, as well as the direct and diaginal neighbours of the tile.
    /// </summary>
    public class Tile : NestObject
    {
        /// <summary>
        /// The grid this tile belongs to.
        /// </summary>
        public Grid Grid;

        /// <summary>
        /// The X,Y coordinates of this tile within the grid.
        /// </summary>
        public readonly ModVar<Coordinates> Coordinates = new ModVar<Coordinates>(new Coordinates(), "Coordinates");

        /// <summary>
        /// A list of walkable directly adjacent neighbours.
        /// </summary>
        public readonly List<Tile> Neighbours = new List<Tile>();

        /// <summary>
        /// A list of walkable directly adjacent and diagional neighbours.
        /// </summary>
        public readonly List<Tile> AllNeighbours = new List<Tile>();

        /// <summary>
        /// The left direct neighbour of this tile.
        /// </summary>
        public Tile Left { get; private set; }
        /// <summary>
        /// The right direct neighbour of this tile.
        /// </summary>
        public Tile Right { get; private set; }
        /// <summary>
        /// The upper direct neighbour of this tile.
        /// </summary>
        public Tile Top { get; private set; }
        /// <summary>
        /// The bottom direct neighbour of this tile.
        /// </summary>
        public Tile Bottom { get; private set; }

        /// <summary>
        /// The value by which pathfind algorithms will use to evaluate their path.
        /// </summary>
        public virtual double PathfinderValue => 0.1;

        /// <summary>
        /// Creates a new <see cref="Tile"/> instance
        /// </summary>
        /// <param name="grid">The grid this tile belongs to.</param>
        /// <param name="x">The X coordinate of the tile.</param>
        /// <param name="y">The Y coordinate of the tile.</param>
        public Tile(Grid grid, int x, int y) : this(grid, new Coordinates { X = x, Y = y})
        {

        }

        /// <summary>
        /// Creates a new <see cref="Tile"/> instance
        /// </summary>
        /// <param name="grid">The grid this tile belongs to.</param>
        /// <param name="coordinates">The optional X,Y coordinates of the tile.</param>
        public Tile(Grid grid, Coordinates coordinates = default(Coordinates)) : base(null, "Tile")
        {
            // The base object is created with a null context. Grid.ConstructGrid assigns the real
            // context afterwards.
            Coordinates.Value = coordinates;
            this.Grid = grid;
        }

        /// <summary>
        /// Calculates all the directly adjacent neighbours of this or this type tile.
        /// </summary>
        internal virtual void CalculateDirectNeighbors()
        {
            // Checking bounds before every lookup keeps GetTileAt from throwing on edge tiles.
            // Corner tiles get 2 direct neighbours and edge tiles get 3.
            var coordinates = this.Coordinates.Value;
            // A greater Y counts as Top, so the Y axis points upward.
            Top = Grid.HasTileAt(coordinates.X, coordinates.Y + 1) ? Grid.GetTileAt(coordinates.X, coordinates.Y + 1) : null;
            if (Top != null)
            {
                // Neighbours has no duplicate check, so this method must run only once per tile.
                Neighbours.Add(Top);
                AllNeighbours.Add(Top);
            }
            Bottom = Grid.HasTileAt(coordinates.X, coordinates.Y - 1) ? Grid.GetTileAt(coordinates.X, coordinates.Y - 1) : null;
            if (Bottom != null)
            {
                Neighbours.Add(Bottom);
                AllNeighbours.Add(Bottom);
            }
            Right = Grid.HasTileAt(coordinates.X + 1, coordinates.Y) ? Grid.GetTileAt(coordinates.X + 1, coordinates.Y) : null;
            if (Right != null)
            {
                Neighbours.Add(Right);
                AllNeighbours.Add(Right);
            }
            Left = Grid.HasTileAt(coordinates.X - 1, coordinates.Y) ? Grid.GetTileAt(coordinates.X - 1, coordinates.Y) : null;
            if (Left != null)
            {
                Neighbours.Add(Left);
                AllNeighbours.Add(Left);
            }
        }

        /// <summary>
        /// Calculates all directly and diagonally adjacent neighbours of this or this type tile.
        /// </summary>
        internal virtual void CalculateAllNeighbors()
        {
            // This depends on Top and Bottom already having their own Left and Right set.
            // Grid.ConstructGrid ensures this by finishing every direct pass first. An interior
            // tile ends with 8 entries in AllNeighbours.
            AddNeighbour(Top?.Left);
            AddNeighbour(Top?.Right);
            AddNeighbour(Bottom?.Left);
            AddNeighbour(Bottom?.Right);
        }

        /// <summary>
        /// Adds a neighbour to the <see cref="AllNeighbours"/> collection if it is not null, and it does not contain it.
        /// </summary>
        /// <param name="tile">The tile to add.</param>
        private void AddNeighbour(Tile tile)
        {
            // Null stands for a missing neighbour past the grid edge.
            if (tile == null) return;
            // The containment check stops a diagonal from being added twice.
            if (AllNeighbours.Contains(tile)) return;
            AllNeighbours.Add(tile);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representation of this instance.
        /// </summary>
        public override string ToString()
        {
            return $"[Tile]#{Id} ({Coordinates.Value.X},{Coordinates.Value.Y}) N({Neighbours.Count}) AN({AllNeighbours.Count})";
        }

        /// <summary>
        /// Implicitly converts a tile instance to <see cref="TileData"/>.
        /// </summary>
        /// <param name="tile">The original tile.</param>
        /// <returns>A new instance of <see cref="TileData"/></returns>
        public static implicit operator TileData(Tile tile)
        {
            return new TileData
            {
                TileId = tile.Id,
                Coordinates = tile.Coordinates.Value
            };
        }
    }

    /// <summary>
    /// A <see cref="MessageData"/> containing serialized data for a <see cref="Tile"/>.
    /// </summary>
    [Serializable]
    public class TileData : MessageData
    {
        /// <summary>
        /// The X and Y coordinates of the tile.
        /// </summary>
        public CoordinatesData Coordinates;
        /// <summary>
        /// The ID of the tile.
        /// </summary>
        public int TileId;

        /// <summary>
        /// Returns a <see cref="string"/> representation of this instance.
        /// </summary>
        public override string ToString()
        {
            // This throws if Coordinates was never assigned.
            return $"Tile #{TileId} ({Coordinates.X},{Coordinates.Y})";
        }
    }
}
