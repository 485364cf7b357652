// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class Water : MonoBehaviour { public enum WaterMode { Simple = 0, Reflective = 1, Refractive = 2 } public WaterMode m_WaterMode; }
