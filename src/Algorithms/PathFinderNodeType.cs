/*
 * Node kinds with power-of-two values, so several can be combined as bit flags.
 */
namespace Algorithms {
	public enum PathFinderNodeType {
		Start = 1,
		End = 2,
		Open = 4,
		Close = 8,
		Current = 16,
		Path = 32,
	}
}
