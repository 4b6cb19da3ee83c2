/*
 * Exercises Pathfinder on a 5 by 5 square grid that each test instance builds in its constructor.
 * The constructor also empties the static path cache, so no fact sees paths stored by another. T
 * fetches a tile by its coordinates, and Walk joins a path's coordinates into one string for
 * comparison. Several facts rely on GetPath storing what it finds, so the order of calls inside a
 * fact matters.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Nest.Components.Grid.Tests
{
    /// <summary>
    /// Tests of paths, approaches, reachable tiles and the path cache. The cache is static, so every
    /// test that uses it stays in this class, whose tests xunit runs one at a time.
    /// </summary>
    public class PathfinderTests
    {
        /// <summary>
        /// xunit makes a new instance for each fact, so each fact gets a fresh grid.
        /// </summary>
        private readonly Grid grid = new Grid(null);

        public PathfinderTests()
        {
            grid.ConstructGrid(5, 5, null);
            // The cache outlives each instance, so it is cleared before every fact.
            Pathfinder.ClearPathCache();
        }

        private Tile T(int x, int y) => grid.GetTileAt(x, y);

        private static string Walk(List<Tile> path) => string.Concat(path.Select(t => t.Coordinates.Value));

        [Fact]
        public void GetPathFindsARouteWithItsOptions()
        {
            // Without diagonals the route runs straight along row 0: four tiles, the start
            // included.
            Assert.Equal("(0,0)(1,0)(2,0)(3,0)", Walk(Pathfinder.GetPath(T(0, 0), T(3, 0), includeDiagonals: false)));
            Assert.Equal("(0,0)(1,1)(2,2)(3,3)", Walk(Pathfinder.GetPath(T(0, 0), T(3, 3))));
            // Side steps alone need 3 + 3 = 6 moves, so the path holds 7 tiles with the start.
            Assert.Equal(7, Pathfinder.GetPath(T(0, 0), T(3, 3), includeDiagonals: false).Count);
            // Clearing drops the (0,0) to (3,0) path stored above, so the next call searches again
            // with its heuristic.
            Pathfinder.ClearPathCache();
            // A heuristic that shuns row 0 sends the path through row 1.
            var path = Pathfinder.GetPath(T(0, 0), T(3, 0), includeDiagonals: false,
                heuristic: (t, target) => Pathfinder.GetHamiltonianDistance(t.Coordinates.Value, target.Coordinates.Value) * 2500 + (t != target && t.Coordinates.Value.Y == 0 ? 10000 : 0));
            Assert.Equal("(0,0)(0,1)(1,1)(2,1)(3,1)(3,0)", Walk(path));
        }

        [Fact]
        public void GetPathGivesNullWhenTheTargetIsNotReached()
        {
            var from = T(0, 2);
            var to = T(4, 2);

            // A wall on column 2 spans the whole 5-high grid, so no route crosses it.
            Assert.Null(Pathfinder.GetPath(from, to, navigationCheck: (a, b) => b.Coordinates.Value.X != 2));
            // The route needs 5 tiles, as a later call shows, so a size limit of 4 yields null.
            Assert.Null(Pathfinder.GetPath(from, to, maxPathSize: 4));
            Assert.Null(Pathfinder.GetPath(from, to, maxSearches: 3));
            // Failed searches leave nothing in the cache.
            Assert.False(Pathfinder.HasPathInCache(from, to));
            // This successful call stores the path that the next two calls could otherwise reuse.
            Assert.Equal(5, Pathfinder.GetPath(from, to).Count);
            // A cached path is not handed to a call whose check or limits it breaks.
            Assert.Null(Pathfinder.GetPath(from, to, navigationCheck: (a, b) => b.Coordinates.Value.X != 2));
            Assert.Null(Pathfinder.GetPath(from, to, maxPathSize: 4));
        }

        [Fact]
        public void ApproachTileEndsBesideATargetItCannotEnter()
        {
            var from = T(0, 0);
            var to = T(3, 0);

            // The check refuses the target itself, so the path has to stop on a tile beside it.
            var path = Pathfinder.ApproachTile(from, to, navigationCheck: (a, b) => b != to, includeDiagonals: false);
            Assert.Same(from, path.First());
            Assert.DoesNotContain(to, path);
            Assert.Equal(1, Pathfinder.GetHamiltonianDistance(path.Last().Coordinates.Value, to.Coordinates.Value));
            Assert.False(Pathfinder.HasPathInCache(from, to));
        }

        [Fact]
        public void FindReachableTilesKeepsToMovementAndMoveCheck()
        {
            // One step from the centre reaches the four side tiles, plus the start.
            Assert.Equal(5, Pathfinder.FindReachableTiles(T(2, 2), 1, t => true).Count);
            // Blocking (2,3) cuts off only (2,4): 13 tiles lie within two steps, minus those two
            // leaves 11, and (1,3) is still reached via (1,2).
            var reached = Pathfinder.FindReachableTiles(T(2, 2), 2, t => t != T(2, 3));
            Assert.Equal(11, reached.Count);
            Assert.DoesNotContain(T(2, 4), reached);
            Assert.Contains(T(1, 3), reached);
        }

        [Fact]
        public void PathCacheKeepsACopyOfEachPathUnderItsEndTiles()
        {
            var a = T(0, 0);
            var b = T(3, 0);
            var c = T(0, 3);

            var ab = Pathfinder.GetPath(a, b);
            Assert.True(Pathfinder.HasPathInCache(a, b));
            Assert.False(Pathfinder.HasPathInCache(a, c));
            Assert.Equal(ab, Pathfinder.GetCachePath(a, b));
            Assert.Same(c, Pathfinder.GetPath(a, c).Last());
            // A caller walks the cached path by removing each step it takes.
            Pathfinder.GetPath(a, b).RemoveAt(0);
            // The cache hands out copies, so removing a step from a returned path leaves the
            // stored path whole.
            Assert.Equal(ab, Pathfinder.GetPath(a, b));

            var given = new List<Tile> { a, c, b };
            // The cache takes its own copy, so clearing the given list afterwards does not change
            // what is stored.
            Pathfinder.AddPathToCache(a, b, given);
            given.Clear();
            Assert.Equal(new[] { a, c, b }, Pathfinder.GetPath(a, b));
            Pathfinder.ClearPathCache();
            Assert.Null(Pathfinder.GetCachePath(a, b));
        }
    }
}
