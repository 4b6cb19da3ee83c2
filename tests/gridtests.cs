/*
 * Checks how grids, tiles, hex tiles, coordinates and message data behave, by building small grids
 * and comparing coordinates rendered as text with expected strings. Most facts build their grid
 * through the Square helper. The At helper turns tiles into coordinate text, so a whole neighbour
 * list is checked in one assertion. Each fact builds its own grid, so the facts share no state.
 * Only the distance fact calls Pathfinder, and it uses no cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nest.Core.Domain;
using Xunit;

namespace Nest.Components.Grid.Tests
{
    /// <summary>
    /// Tests of grid construction, look-ups, searches around a tile, coordinates and message data.
    /// </summary>
    public class GridTests
    {
        /// <summary>
        /// A null tile factory gives the square layout the other facts expect, and the context may
        /// be left null.
        /// </summary>
        private static Grid Square(int sizeX, int sizeY, Context context = null)
        {
            var grid = new Grid(context);
            grid.ConstructGrid(sizeX, sizeY, null);
            return grid;
        }

        /// <summary>
        /// The null-conditional keeps a missing neighbour, such as a corner tile's Left, as null in
        /// the compared sequence instead of throwing.
        /// </summary>
        private static string At(Tile tile) => tile?.Coordinates.Value.ToString();

        [Fact]
        public void SquareGridLinksEachTileToItsNeighbours()
        {
            var context = new Context();
            var grid = Square(3, 3, context);
            var tiles = grid.Tiles;

            // Tiles are listed row by row with X changing fastest, so the fourth tile of a 3 by 3
            // grid opens the second row at (0,1).
            Assert.Equal(new[] { "(0,0)", "(1,0)", "(2,0)", "(0,1)" }, tiles.Take(4).Select(At));
            Assert.All(tiles, t => Assert.Same(context, t.Context));
            // Nine distinct Ids show that each tile takes its own Id from the shared NestObject
            // counter.
            Assert.Equal(9, tiles.Select(t => t.Id).Distinct().Count());
            var centre = grid.GetTileAt(1, 1);
            // Top lies at the higher Y, so from (1,1) Top is (1,2) and Bottom is (1,0).
            Assert.Equal(new[] { "(1,2)", "(1,0)", "(2,1)", "(0,1)" }, new[] { centre.Top, centre.Bottom, centre.Right, centre.Left }.Select(At));
            Assert.Equal(4, centre.Neighbours.Count);
            // AllNeighbours adds the four diagonals to the four sides, which gives eight tiles at
            // the centre.
            Assert.Equal(8, centre.AllNeighbours.Distinct().Count());
            var corner = grid.GetTileAt(0, 0);
            Assert.Null(corner.Left);
            // A corner lists only tiles that exist: above, right, then the diagonal between them.
            Assert.Equal(new[] { "(0,1)", "(1,0)", "(1,1)" }, corner.AllNeighbours.Select(At));
            // The text form holds the Id, the coordinates and the counts of side neighbours and
            // all neighbours.
            Assert.Equal($"[Tile]#{centre.Id} (1,1) N(4) AN(8)", centre.ToString());
        }

        [Fact]
        public void HexGridOffsetsAlternateRows()
        {
            var grid = new Grid(null);
            grid.ConstructGrid(4, 4, () => new HexTile(null));

            // On an even row (Y=2) the upper and lower pairs lean left: (1,3) and (2,3) above,
            // (1,1) and (2,1) below.
            var even = (HexTile)grid.GetTileAt(2, 2);
            Assert.Equal(new[] { "(1,2)", "(3,2)", "(1,3)", "(2,3)", "(1,1)", "(2,1)" },
                new[] { even.Left, even.Right, even.TopLeft, even.TopRight, even.BottomLeft, even.BottomRight }.Select(At));
            // On an odd row (Y=1) the pairs lean right: (1,2) and (2,2) above, (1,0) and (2,0)
            // below.
            var odd = (HexTile)grid.GetTileAt(1, 1);
            Assert.Equal(new[] { "(0,1)", "(2,1)", "(1,2)", "(2,2)", "(1,0)", "(2,0)" },
                new[] { odd.Left, odd.Right, odd.TopLeft, odd.TopRight, odd.BottomLeft, odd.BottomRight }.Select(At));
            Assert.Equal(6, odd.Neighbours.Count);
            Assert.Equal(odd.Neighbours, odd.AllNeighbours);
            // (0,0) lies on an even row, so only Right (1,0) and TopRight (0,1) exist.
            Assert.Equal(2, grid.GetTileAt(0, 0).Neighbours.Count);
        }

        [Fact]
        public void LookUpsFindTilesAndThrowOffTheGrid()
        {
            var grid = Square(5, 3);

            Assert.Equal(15, grid.Tiles.Count);
            Assert.True(grid.HasTileAt(4, 2));
            Assert.False(grid.HasTileAt(5, 0));
            Assert.False(grid.HasTileAt(0, -1));
            Assert.Equal("(3,2)", At(grid.GetTileAt(3, 2)));
            // Unlike HasTileAt, GetTileAt throws IndexOutOfRangeException for Y=3, which lies past
            // the last row.
            Assert.Throws<IndexOutOfRangeException>(() => grid.GetTileAt(0, 3));
            // GetTilesWhere keeps grid order, so column 4 comes back with Y rising.
            Assert.Equal(new[] { "(4,0)", "(4,1)", "(4,2)" }, grid.GetTilesWhere(t => t.Coordinates.Value.X == 4).Select(At));
        }

        [Fact]
        public void TilesAroundBySearchFollowStepsAndDiagonals()
        {
            var grid = Square(5, 5);
            var centre = grid.GetTileAt(2, 2);

            // With diagonals a radius of 1 reaches the eight surrounding tiles; with side steps
            // only it reaches four.
            Assert.Equal(8, grid.GetTilesAroundBySearch(centre, 1).Count);
            Assert.Equal(4, grid.GetTilesAroundBySearch(centre, 1, extendedNeighbors: false).Count);
            // From the centre, a radius of 2 with diagonals covers the whole 5 by 5 grid: 25 tiles
            // once the origin is counted.
            Assert.Equal(25, grid.GetTilesAroundBySearch(centre, 2, includeOrigin: true).Count);
            Assert.DoesNotContain(centre, grid.GetTilesAroundBySearch(centre, 2));
            // Side steps within 2 form a diamond, 4 tiles at one step plus 8 at two, with the
            // origin left out.
            Assert.Equal(12, grid.GetTilesAroundBySearch(centre, 2, extendedNeighbors: false).Count);
            Assert.Equal(new[] { centre }, grid.GetTilesAroundBySearch(centre, 0, includeOrigin: true));
        }

        [Fact]
        public void TilesAroundByDistanceKeepTheRange()
        {
            var grid = Square(5, 5);
            var centre = grid.GetTileAt(2, 2);

            // A distance of 1 keeps only the four side tiles, in grid order.
            Assert.Equal(new[] { "(2,1)", "(1,2)", "(3,2)", "(2,3)" }, grid.GetTilesAroundByDistance(centre, 1).Select(At));
            // A distance of 1.5 also takes in the diagonals at sqrt(2), about 1.41, giving a 3 by
            // 3 block of 9 tiles with the origin.
            Assert.Equal(9, grid.GetTilesAroundByDistance(centre, 1.5, includeOrigin: true).Count);
        }

        [Fact]
        public void DistancesBetweenCoordinatesAndTiles()
        {
            var grid = Square(5, 5);

            // The axis differences are summed: |1-4| + |2-0| = 3 + 2 = 5.
            Assert.Equal(5, Pathfinder.GetHamiltonianDistance(new Coordinates { X = 1, Y = 2 }, new Coordinates { X = 4, Y = 0 }));
            // The Euclidean length is used: sqrt(3*3 + 4*4) = 5.
            Assert.Equal(5, Pathfinder.GetVectorDistance(new Coordinates { X = 0, Y = 0 }, new Coordinates { X = 3, Y = 4 }));
            Assert.Equal(Math.Sqrt(2), Pathfinder.GetVectorDistance(grid.GetTileAt(1, 1), grid.GetTileAt(2, 2)));
        }

        [Fact]
        public void TilesAndCoordinatesTurnIntoMessageData()
        {
            var tile = Square(4, 2).GetTileAt(3, 1);

            // Implicit conversions turn a tile into TileData and a Coordinates value into
            // CoordinatesData.
            TileData data = tile;
            CoordinatesData coordinates = tile.Coordinates.Value;
            Assert.Equal(tile.Id, data.TileId);
            Assert.Equal($"Tile #{tile.Id} (3,1)", data.ToString());
            Assert.Equal("(3,1)", coordinates.ToString());
        }

        [Fact]
        public void CoordinatesCompareByXThenY()
        {
            Coordinates C(int x, int y) => new Coordinates { X = x, Y = y };
            var list = new List<Coordinates> { C(1, 0), C(0, 1), C(0, 0), C(1, 1), C(0, 2) };

            list.Sort();
            // Sorting orders by X first and then by Y.
            Assert.Equal("(0,0)(0,1)(0,2)(1,0)(1,1)", string.Concat(list));
            Assert.True(C(1, 0).CompareTo(C(0, 1)) > 0);
            Assert.Equal(0, C(2, 3).CompareTo(C(2, 3)));
            // CompareTo returns 1 for null and for any object that is not a Coordinates, even a
            // string with the same text.
            Assert.Equal(1, C(0, 0).CompareTo(null));
            Assert.Equal(1, C(0, 0).CompareTo("(0,0)"));
            Assert.True(C(2, 3).Equals(C(2, 3)));
            Assert.False(C(2, 3).Equals(C(3, 2)));
        }
    }
}
