/*
 * Sets updateWhenOffscreen on the skinned mesh renderer of this object and of every object below
 * it, run by hand from the context menu.
 */
using UnityEngine;

public class AutoUpdateOutOfScreen : MonoBehaviour {

    [ContextMenu("UpdateOutOfScreen")]
    private void UpdateOOS()
    {
        UpdateForChildren(gameObject);
        // The root is handled here because the recursive walk visits only children.
        SkinnedMeshRenderer ren = gameObject.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
        if (ren != null) ren.updateWhenOffscreen = true;
    }

    private void UpdateForChildren(GameObject obj)
    {
        foreach (Transform child in obj.transform)
        {
            GameObject go = child.gameObject;
            SkinnedMeshRenderer ren = go.GetComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
            if (ren != null) ren.updateWhenOffscreen = true;
            if (go.transform.childCount > 0) UpdateForChildren(go);
        }
    }
}
