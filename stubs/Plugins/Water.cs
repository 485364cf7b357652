// Stand-in for the Standard Assets water script: only the render mode that the options screen sets.
using UnityEngine;

public class Water : MonoBehaviour
{
    public enum WaterMode { Simple = 0, Reflective = 1, Refractive = 2 }

    public WaterMode m_WaterMode = WaterMode.Refractive;
}
