// SKELETON: compile shell, to be replaced by the real implementation.
using UnityEngine;
public class XBox : XGUIComponent { public Texture Image { get; set; } }
