using System;
using System.Linq;
using Nest.Core.Domain;

namespace Nest.Components.Grid.Example
{
    /// <summary>
    /// Builds a square and a hex grid, and prints a path and the reachable tiles on each.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the example.
        /// </summary>
        public static void Main()
        {
            var square = new Grid(new Context());
            square.ConstructGrid(6, 6, null);
            Show("Square", square);

            var hex = new Grid(new Context());
            hex.ConstructGrid(6, 6, () => new HexTile(null));
            Show("Hex", hex);
        }

        /// <summary>
        /// Prints a path across the grid, around a wall on (2,0) and (2,1), and the tiles reachable within two steps.
        /// </summary>
        private static void Show(string name, Grid grid)
        {
            // The path cache is shared by all grids and keyed by coordinates alone.
            Pathfinder.ClearPathCache();
            var path = Pathfinder.GetPath(grid.GetTileAt(0, 0), grid.GetTileAt(5, 0),
                navigationCheck: (from, to) => to.Coordinates.Value.X != 2 || to.Coordinates.Value.Y > 1);
            Console.WriteLine($"{name} path: {string.Join(" ", path.Select(t => t.Coordinates.Value))}");
            var reachable = Pathfinder.FindReachableTiles(grid.GetTileAt(3, 3), 2, t => true);
            Console.WriteLine($"{name} reachable from (3,3) in 2 steps: {reachable.Count} tiles");
        }
    }
}
