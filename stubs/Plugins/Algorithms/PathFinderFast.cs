// Stands in for a third-party A* path finder that is not part of this repository. Written from its
// caller (cscr_MovingGridObject.UpdatePath) and the companions in src/Algorithms; it copies no
// published implementation.
using System;
using System.Collections.Generic;

namespace Algorithms {

    /// <summary>
    /// A cell of a found path and the cell it was reached from.
    /// </summary>
    public struct PathFinderNode {
        public int X;
        public int Y;
        public int PX;
        public int PY;
    }

    /// <summary>
    /// A* over a byte grid indexed [x, y]: 255 is blocked, 1 is free and the values between cost that
    /// many times a free step. Moves go to the eight neighbours; a diagonal costs 14 against 10 for a
    /// straight step and may not pass a blocked corner. The grid array is kept, not copied, so each
    /// search sees its current values. One instance must not search on two threads at once.
    /// </summary>
    public class PathFinderFast {

        const byte Blocked = 255;
        const int StraightCost = 10;
        const int DiagonalCost = 14;

        static readonly int[,] Directions = {
            { 1, 0 }, { 0, 1 }, { -1, 0 }, { 0, -1 },
            { 1, 1 }, { -1, 1 }, { -1, -1 }, { 1, -1 }
        };

        readonly byte[,] grid;

        // Per-cell search state, reused between searches; a cell belongs to the current search
        // only while its stamp equals searchStamp.
        int[] stamps;
        int[] costs;
        int[] parents;
        bool[] closed;
        int searchStamp;

        // Cost so far plus the estimate to the end.
        int[] totals;
        // The open list: a binary heap of entries, the total in the high half and the cell in the
        // low half, so the lowest total comes first.
        readonly List<long> open = new List<long>();

        public HeuristicFormula Formula { get; set; }

        /// <summary>
        /// Raised for every cell the search touches, for drawing the search.
        /// </summary>
        public event PathFinderDebugHandler PathFinderDebug;

        public PathFinderFast(byte[,] grid) {
            this.grid = grid;
            Formula = HeuristicFormula.Manhattan;
        }

        /// <summary>
        /// The cheapest path from start to end, ordered from the end back to the start and including
        /// both; null when the end cannot be reached. The start is left even when it is blocked.
        /// </summary>
        public List<PathFinderNode> FindPath(TwoDimensionalIndex start, TwoDimensionalIndex end) {
            int width = grid.GetLength(0);
            int height = grid.GetLength(1);
            Prepare(width * height);

            int startCell = start[0] * height + start[1];
            int endCell = end[0] * height + end[1];

            Touch(startCell, startCell, 0);
            Push(startCell, Estimate(start[0], start[1], end));
            Debug(start[0], start[1], start[0], start[1], PathFinderNodeType.Start, totals[startCell], 0);
            Debug(end[0], end[1], end[0], end[1], PathFinderNodeType.End, 0, 0);

            while (open.Count > 0) {
                int cell = Pop();
                if (closed[cell])
                    continue;
                closed[cell] = true;

                int x = cell / height;
                int y = cell % height;
                Debug(parents[cell] / height, parents[cell] % height, x, y, PathFinderNodeType.Current, totals[cell], costs[cell]);

                if (cell == endCell)
                    return BuildPath(endCell, height);

                for (int d = 0; d < 8; d++) {
                    int nx = x + Directions[d, 0];
                    int ny = y + Directions[d, 1];
                    if (nx < 0 || ny < 0 || nx >= width || ny >= height || grid[nx, ny] == Blocked)
                        continue;

                    bool diagonal = d >= 4;
                    if (diagonal && (grid[nx, y] == Blocked || grid[x, ny] == Blocked))
                        continue;

                    int next = nx * height + ny;
                    if (stamps[next] == searchStamp && closed[next])
                        continue;

                    int cost = costs[cell] + grid[nx, ny] * (diagonal ? DiagonalCost : StraightCost);
                    if (stamps[next] == searchStamp && costs[next] <= cost)
                        continue;

                    Touch(next, cell, cost);
                    Push(next, cost + Estimate(nx, ny, end));
                    Debug(x, y, nx, ny, PathFinderNodeType.Open, totals[next], cost);
                }

                Debug(parents[cell] / height, parents[cell] % height, x, y, PathFinderNodeType.Close, totals[cell], costs[cell]);
            }

            return null;
        }

        void Prepare(int cells) {
            if (stamps == null || stamps.Length != cells) {
                stamps = new int[cells];
                costs = new int[cells];
                parents = new int[cells];
                closed = new bool[cells];
                totals = new int[cells];
                searchStamp = 0;
            }
            searchStamp++;
            open.Clear();
        }

        void Touch(int cell, int parent, int cost) {
            if (stamps[cell] != searchStamp) {
                stamps[cell] = searchStamp;
                closed[cell] = false;
            }
            parents[cell] = parent;
            costs[cell] = cost;
        }

        int Estimate(int x, int y, TwoDimensionalIndex end) {
            int dx = Math.Abs(x - end[0]);
            int dy = Math.Abs(y - end[1]);

            switch (Formula) {
                case HeuristicFormula.MaxDXDY:
                    return StraightCost * Math.Max(dx, dy);
                case HeuristicFormula.DiagonalShortCut:
                    return DiagonalCost * Math.Min(dx, dy) + StraightCost * Math.Abs(dx - dy);
                case HeuristicFormula.Euclidean:
                    return (int) (StraightCost * Math.Sqrt(dx * dx + dy * dy));
                case HeuristicFormula.EuclideanNoSQR:
                    return StraightCost * (dx * dx + dy * dy);
                case HeuristicFormula.Custom1:
                    // Manhattan, ties broken toward cells on the diagonal to the end.
                    return StraightCost * (dx + dy) + Math.Abs(dx - dy);
                default:
                    return StraightCost * (dx + dy);
            }
        }

        /// <summary>
        /// Walks the parents from the end; the start is its own parent.
        /// </summary>
        List<PathFinderNode> BuildPath(int endCell, int height) {
            List<PathFinderNode> path = new List<PathFinderNode>();

            for (int cell = endCell; ; cell = parents[cell]) {
                PathFinderNode node = new PathFinderNode {
                    X = cell / height, Y = cell % height,
                    PX = parents[cell] / height, PY = parents[cell] % height
                };
                path.Add(node);
                Debug(node.PX, node.PY, node.X, node.Y, PathFinderNodeType.Path, totals[cell], costs[cell]);

                if (parents[cell] == cell)
                    return path;
            }
        }

        void Push(int cell, int total) {
            totals[cell] = total;
            long entry = ((long) total << 32) | (uint) cell;
            open.Add(entry);

            int i = open.Count - 1;
            while (i > 0) {
                int up = (i - 1) / 2;
                if (open[up] <= entry)
                    break;
                open[i] = open[up];
                i = up;
            }
            open[i] = entry;
        }

        /// <summary>
        /// Takes the cell with the lowest total. A cell pushed again with a lower cost leaves its
        /// older entry behind; that entry is skipped once the cell is closed.
        /// </summary>
        int Pop() {
            long top = open[0];
            long last = open[open.Count - 1];
            open.RemoveAt(open.Count - 1);

            if (open.Count > 0) {
                int i = 0;
                while (true) {
                    int child = i * 2 + 1;
                    if (child >= open.Count)
                        break;
                    if (child + 1 < open.Count && open[child + 1] < open[child])
                        child++;
                    if (open[child] >= last)
                        break;
                    open[i] = open[child];
                    i = child;
                }
                open[i] = last;
            }
            return (int) (top & 0xFFFFFFFF);
        }

        void Debug(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost) {
            if (PathFinderDebug != null)
                PathFinderDebug(fromX, fromY, x, y, type, totalCost, cost);
        }
    }
}
