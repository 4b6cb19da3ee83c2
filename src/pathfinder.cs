using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain;

namespace Nest.Components.Grid
{
    /// <summary>
    /// Contains various static methods for working with tiles, vectors and paths.
    /// </summary>
    public static class Pathfinder
    {
        /// <summary>
        /// Internal structure for pathfinding, used to keep track of the nodes within a tree.
        /// </summary>
        private readonly struct Node : IComparer<Node>
        {
            /// <summary>
            /// The current tile.
            /// </summary>
            public readonly Tile CurrentTile;
            /// <summary>
            /// The taget tile.
            /// </summary>
            public readonly Tile TargetTile;
            /// <summary>
            /// The currently known path.
            /// </summary>
            public readonly List<Tile> Path;
            /// <summary>
            /// The heuristic to use.
            /// </summary>
            public readonly Func<Tile, Tile, double> Heuristic;
            /// <summary>
            /// Property which returns the cost of the node.
            /// </summary>
            public double Cost => CalculateCost();
            /// <summary>
            /// Property which returns whether we found a path.
            /// </summary>
            public bool FoundPath => CurrentTile.Id == TargetTile.Id;
            /// <summary>
            /// Checks whether a path between two given nodes is valid.
            /// </summary>
            public readonly Func<Tile, Tile, bool> NavigationCheck;

            /// <summary>
            /// The constructor for the node.
            /// </summary>
            /// <param name="current">The current tile.</param>
            /// <param name="target">The target tile.</param>
            /// <param name="path">The current path to reach the current tile.</param>
            /// <param name="navigationCheck">An optional navigation that allows for custom child tiles to be selected for the path.</param>
            public Node(Tile current, Tile target, Tile[] path, Func<Tile, Tile, bool> navigationCheck = null, Func<Tile, Tile, double> heuristic = null)
            {
                // The path is copied before appending, so sibling nodes built from the same parent
                // never share one list.
                Path = path.ToList();
                Path.Add(current);
                CurrentTile = current;
                TargetTile = target;
                if(navigationCheck == null)
                {
                    // A missing check means every neighbour may be entered.
                    navigationCheck = (t1,t2) => true;
                }
                this.NavigationCheck = navigationCheck;
                this.Heuristic = heuristic;
            }

            /// <summary>
            /// Rethrows the given exception.
            /// </summary>
            /// <param name="e">The exception to throw.</param>
            public static void Rethrow<T>(Exception e) where T : NestObject, new()
            {
                throw e;
            }

            /// <summary>
            /// Calculates the total cost of this node.
            /// </summary>
            public double CalculateCost(bool ignoreCost = false)
            {
                // The base cost is the Manhattan distance scaled by 2500. For example, 3 steps
                // away gives 7500.
                double cost = GetHamiltonianDistance(CurrentTile.Coordinates.Value, TargetTile.Coordinates.Value) * 2500;
                // With ignoreCost, only the scaled distance is used. The heuristic and the
                // per-tile values are skipped.
                if (ignoreCost) return cost;
                if (Heuristic != null)
                {
                    // A heuristic replaces the scaled distance entirely; it is not added to it.
                    cost = Heuristic(CurrentTile, TargetTile);
                }
                Path.ForEach(p =>
                {
                    // Each tile on the path, the current one included, lowers the cost by its
                    // PathfinderValue. For example, distance 3 with 4 default tiles gives 7500 - 4
                    // * 0.1 = 7499.6.
                    cost -= p.PathfinderValue;
                });
                return cost;
            }

            /// <summary>
            /// Calculates all the possible children.
            /// </summary>
            public List<Node> Children(bool includeAll)
            {
                var current = this;
                var tiles = includeAll ? CurrentTile.AllNeighbours : CurrentTile.Neighbours;
                // A copy of this struct is captured because lambdas inside a struct member cannot
                // capture this.
                return tiles.Where(t => current.NavigationCheck(current.CurrentTile, t)).Select(t =>
                {
                    return new Node(t, current.TargetTile, current.Path.ToArray(), current.NavigationCheck, current.Heuristic);
                }).ToList();
            }

            public int Compare(Node x, Node y)
            {
                // The difference is truncated to int, so nodes whose costs differ by less than 1
                // compare as equal.
                return (int)(x.CalculateCost() - y.CalculateCost());
            }

            /// <summary>
            /// Returns a <see cref="string"/> which represents this instance.
            /// </summary>
            public override string ToString()
            {
                return $"[Node] ({CurrentTile.Coordinates.Value.X},{CurrentTile.Coordinates.Value.Y}) Cost: {CalculateCost()} Path: {Path.Count}";
            }
        }

        /// <summary>
        /// A basic node structure for simple pathfinding algorithms.
        /// </summary>
        private struct SimpleNode
        {
            /// <summary>
            /// The tile this node represents.
            /// </summary>
            public Tile currentTile;
            /// <summary>
            /// The remaining movement we have on this node.
            /// </summary>
            public int remainingMovement;
            /// <summary>
            /// Check for whether a given tile is traversible or not.
            /// </summary>
            private Func<Tile, bool> moveCheck;

            /// <summary>
            /// Constructor for a simple node.
            /// </summary>
            /// <param name="tile">The current tile.</param>
            /// <param name="movement">The remainign movement.</param>
            /// <param name="moveCheck">A check for whether a tile can be traversed.</param>
            public SimpleNode(Tile tile, int movement, Func<Tile, bool> moveCheck)
            {
                this.currentTile = tile;
                this.remainingMovement = movement;
                this.moveCheck = moveCheck;
            }

            /// <summary>
            /// A list of all the valid neighbours for this node.
            /// </summary>
            public List<SimpleNode> Neighbours {
                get
                {
                    // A node with no movement left has no children, which stops expansion at the
                    // movement limit.
                    if(remainingMovement == 0) return new List<SimpleNode>();

                    var result = new List<SimpleNode>();
                    // Only direct neighbours are used, never diagonals. A tile must also pass
                    // moveCheck to be entered.
                    var neighbours = this.currentTile.Neighbours.Where(moveCheck);
                    foreach(var tile in neighbours)
                    {
                        // Each step costs exactly 1 movement.
                        result.Add(new SimpleNode(tile, remainingMovement - 1, moveCheck));
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Contains the cache of all the previously calculated paths.
        /// </summary>
        private static readonly IDictionary<string, List<Tile>> pathCache = new Dictionary<string, List<Tile>>();

        /// <summary>
        /// Adds a path to the pathfinding cache.
        /// </summary>
        /// <param name="from">The tile where the path starts.</param>
        /// <param name="to">The tile where the path ends.</param>
        /// <param name="path">The path from the start tile up untilr reaching the end tile.</param>
        public static void AddPathToCache(Tile from, Tile to, List<Tile> path)
        {
            // The key holds only the two endpoints. GetPath checks a cached path against its own
            // navigation check, diagonals and path size before reusing it.
            var key = $"{from.Coordinates}{to.Coordinates}";
            if (pathCache.ContainsKey(key))
                pathCache[key] = path.ToList();
            else
                pathCache.Add(key, path.ToList());
        }

        /// <summary>
        /// Checks whether the path is present for some tile.
        /// </summary>
        /// <param name="from">The tile where the path starts.</param>
        /// <param name="to">The tile where the path ends.</param>
        public static bool HasPathInCache(Tile from, Tile to)
        {
            var key = $"{from.Coordinates}{to.Coordinates}";
            return pathCache.ContainsKey(key);
        }

        /// <summary>
        /// Retrieves the path from the cache.
        /// </summary>
        /// <param name="from">The tile where the path starts.</param>
        /// <param name="to">The tile where the path ends.</param>
        public static List<Tile> GetCachePath(Tile from, Tile to)
        {
            if (!HasPathInCache(from, to)) return null;
            var key = $"{from.Coordinates}{to.Coordinates}";
            // A copy is returned, so a caller editing it never changes what later lookups get.
            return pathCache[key].ToList();
        }

        /// <summary>
        /// Clears the pathfinding path cache.
        /// </summary>
        public static void ClearPathCache()
        {
            // The cache is static and shared by all grids. Paths from one grid stay in it until
            // this is called.
            pathCache.Clear();
        }

        /// <summary>
        /// Computes a path from A* to B if it exists.
        /// </summary>
        /// <param name="from">The tile where the path starts.</param>
        /// <param name="to">The tile where the path ends.</param>
        /// <param name="maxSearches">The maximum amount of searches allowed.</param>
        /// <param name="navigationCheck">An optional navigation check for whether a specific child tile can be included.</param>
        /// <param name="heuristic">An optional heuristic for the pathfinding algorithm.</param>
        /// <param name="includeDiagonals">Whether to allow the pathfinding algorithm to search for diagonal tiles as well.</param>
        public static List<Tile> GetPath(Tile from, Tile to, int maxSearches = 400, Func<Tile, Tile, bool> navigationCheck = null, Func<Tile, Tile, double> heuristic = null, bool includeDiagonals = true, int maxPathSize = 10, bool ignoreCost = false)
        {
            // The cache is consulted before any search. A cached path is reused only if it keeps
            // to this call's navigation check, diagonals and path size; otherwise a new search runs.
            if(HasPathInCache(from, to))
            {
                var cached = GetCachePath(from, to);
                if (cached.Count <= maxPathSize && cached.Zip(cached.Skip(1), (a, b) => (navigationCheck?.Invoke(a, b) ?? true) && (includeDiagonals || a.Neighbours.Contains(b))).All(ok => ok))
                    return cached;
            }

            var pathNode = new Node(from, to, new Tile[] { }, navigationCheck, heuristic);
                
            var success = FindPath(pathNode, maxSearches, out List<Tile> path, includeDiagonals, maxPathSize, ignoreCost);
            if (success)
                AddPathToCache(from, to, path);
            // Only a path that reaches the target is returned; anything else gives null.
            return success ? path : null;
        }

        /// <summary>
        /// Unlike GetPath, this skips the cache lookup and returns the best partial path even when
        /// the target is not reached. This is the path whose node had the lowest cost seen, ending
        /// short of the target.
        /// </summary>
        public static List<Tile> ApproachTile(Tile from, Tile to, int maxSearches = 400, Func<Tile, Tile, bool> navigationCheck = null, Func<Tile, Tile, double> heuristic = null, bool includeDiagonals = true, int maxPathSize = 10, bool ignoreCost = false)
        {
            var pathNode = new Node(from, to, new Tile[] { }, navigationCheck, heuristic);

            var success = FindPath(pathNode, maxSearches, out List<Tile> path, includeDiagonals, maxPathSize, ignoreCost);
            if (success)
                AddPathToCache(from, to, path);
            return path;
        }

        /// <summary>
        /// Calculates all the reachable tiles from a given tile with a limited amount of 'movement'
        /// </summary>
        /// <param name="from">The tile from where to start searching.</param>
        /// <param name="movement">The movement.</param>
        /// <param name="moveCheck">A check for whether the algorithm can enter a tile.</param>
        public static List<Tile> FindReachableTiles(Tile from, int movement, Func<Tile, bool> moveCheck)
        {
            // The origin is always part of the result, even if moveCheck would reject it. A
            // movement of 0 returns only the origin.
            var closed = new List<Tile>() { from };
            var rootNode = new SimpleNode(from, movement, moveCheck);
            var open = new List<SimpleNode>() { rootNode };

            while(open.Any())
            {
                // The open list is a first-in, first-out queue, so tiles are reached in order of
                // step count.
                var current = open.First();
                open.RemoveAt(0);
                if (!closed.Contains(current.currentTile)) closed.Add(current.currentTile);
                // Tiles already closed are not queued again, which keeps the loop finite.
                var neighbours = current.Neighbours.Where(n => !closed.Contains(n.currentTile)).ToList();
                if (neighbours.Any()) open.AddRange(neighbours);
            }
            return closed;
        }

        /// <summary>
        /// Attempts to find the path from a starting tile.
        /// </summary>
        /// <param name="start">The origin node.</param>
        /// <param name="maxSearches">The max amount of searches.</param>
        /// <param name="path">The resulting path, if any.</param>
        /// <param name="includeDiagonals">Whether to allow the pathfinding algorithm to search for diagonal tiles as well.</param>
        /// <returns>true if we found a path, otherwise false.</returns>
        private static bool FindPath(Node start, int maxSearches, out List<Tile> path, bool includeDiagonals = true, int maxPathSize = 10, bool ignoreCost = false)
        {
            // This tracks the lowest-cost node seen so far. It is the fallback path when no route
            // is found.
            var pathNode = start;
            
            var searches = 0;

            var closedList = new List<Node>();
            var openList = new List<Node>() { start };

            while(openList.Count > 0)
            {
                // The open list is re-sorted on every iteration, so each step costs roughly n log
                // n in the open list size.
                var node = openList.OrderBy(n => n.CalculateCost(ignoreCost)).First();
                // A node is kept as the best if it reaches the target or costs less than the
                // current best.
                if (node.FoundPath || node.CalculateCost(ignoreCost) < pathNode.CalculateCost(ignoreCost))
                {
                    pathNode = node;
                }
                if(pathNode.FoundPath)
                {
                    path = pathNode.Path;
                    return true;
                }

                searches++;
                // The search limit counts expanded nodes, and it is checked before the node is
                // closed.
                if (searches >= maxSearches) break;
                closedList.Add(node);
                openList.Remove(node);

                // Nodes whose path has reached maxPathSize tiles, the start tile included, are
                // closed but not expanded. With the default of 10, a route is at most 9 steps.
                if (node.Path.Count >= maxPathSize) continue;

                var children = node.Children(includeDiagonals);
                // Children are matched by tile Id against the closed list. They are matched by
                // reference against the open list, so a tile already queued is never requeued with
                // a different path.
                children.Where(c => closedList.All(n => n.CurrentTile.Id != c.CurrentTile.Id))
                .ToList().ForEach(n => {
                    if (openList.All(on => on.CurrentTile != n.CurrentTile))
                        openList.Add(n);
                });
            }
            // On failure, the best partial path found so far is still returned through the out
            // parameter.
            path = pathNode.Path;
            return false;
        }

        /// <summary>
        /// This is the Manhattan distance. For example, from (1,2) to (4,0) it is 3 + 2 = 5.
        /// </summary>
        public static int GetHamiltonianDistance(Coordinates from, Coordinates to)
        {
            return Math.Abs(from.X - to.X) + Math.Abs(from.Y - to.Y);
        }

        /// <summary>
        /// Calculates the vector distance between two sets of coordinates.
        /// </summary>
        /// <param name="from">The X and Y coordinates for tile A.</param>
        /// <param name="to">The X and Y coordinates for tile B.</param>
        /// <returns>Returns the vector distance between two sets of coordinates.</returns>
        public static double GetVectorDistance(Coordinates from, Coordinates to)
        {
            // This is the Euclidean distance. For example, from (0,0) to (3,4) it is 5.
            return Math.Sqrt(Math.Pow(from.X - to.X, 2) + Math.Pow(from.Y - to.Y, 2));
        }

        /// <summary>
        /// Calculates the vector distance between two tile instances.
        /// </summary>
        /// <param name="from">Tile A.</param>
        /// <param name="to">Tile B.</param>
        /// <returns>Returns <see cref="GetVectorDistance(Coordinates, Coordinates)"/></returns>
        public static double GetVectorDistance(Tile from, Tile to)
        {
            return GetVectorDistance(from.Coordinates.Value, to.Coordinates.Value);
        }
    }
}
