// Stand-in for the Unity engine: the enums the scripts use.
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum Space { World, Self }
    public enum CursorMode { Auto, ForceSoftware }
    public enum ThreadPriority { Low, BelowNormal, Normal, High }
    public enum LightType { Spot, Directional, Point, Area }
    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit, Forward, DeferredLighting, DeferredShading }
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used = 12 }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    /// <summary>
    /// Unity also has FreezePosition, FreezeRotation and FreezeAll, which this stub lacks.
    /// </summary>
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }
    public enum ParticleSystemSimulationSpace { Local, World }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
