// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class SteamManager : MonoBehaviour { public static bool Initialized { get { return false; } } }
