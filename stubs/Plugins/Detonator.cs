// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class Detonator : MonoBehaviour { public float size = 10f; public bool explodeOnStart = true; public bool bool_destroyOnFinish = true; public void Explode() { } }
