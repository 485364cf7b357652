/*
 * Callback signature reporting a visited grid cell, the cell it came from, its node kind and two
 * cost values.
 */
namespace Algorithms {
	public delegate void PathFinderDebugHandler(int fromX, int fromY, int x, int y, PathFinderNodeType type, int totalCost, int cost);
}
