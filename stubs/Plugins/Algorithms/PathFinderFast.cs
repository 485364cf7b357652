// SKELETON: compile shell, to be replaced by the real implementation.
using System.Collections.Generic;
namespace Algorithms {
    public struct PathFinderNode { public int X, Y, PX, PY; }
    public class PathFinderFast {
        public PathFinderFast(byte[,] grid) { }
        public List<PathFinderNode> FindPath(TwoDimensionalIndex start, TwoDimensionalIndex end) { throw new System.NotImplementedException(); }
    }
}
