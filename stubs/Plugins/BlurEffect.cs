// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class BlurEffect : MonoBehaviour { }
