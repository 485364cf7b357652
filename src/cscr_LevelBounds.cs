/*
 * A component that Unity also runs in edit mode, holding only a private scale vector.
 */
using UnityEngine;

[ExecuteInEditMode]
public class cscr_LevelBounds : MonoBehaviour 
{
    Vector3 scale;
}
