/*
 * Numbered choices of distance estimate for the pathfinding code, starting at one instead of zero.
 */
namespace Algorithms {
	public enum HeuristicFormula {
		Manhattan = 1,
		MaxDXDY = 2,
		DiagonalShortCut = 3,
		Euclidean = 4,
		EuclideanNoSQR = 5,
		Custom1 = 6,
	}
}
