/*
 * Draws an editor gizmo path through this object's children, in order of their names, using the
 * chosen colour.
 */
using System;
using UnityEngine;

public class cscr_ObjectivepathRenderer : MonoBehaviour 
{
    public Transform[] sortedChilds
    {
        get;
        private set;
    }
    /// <summary>
    /// Child count at the last sort; only a change in count triggers a resort, so renaming or
    /// reordering children is not picked up.
    /// </summary>
    int previousChilds = -1;

    void Awake()
    {
        Sort();
    }

    void Sort()
    {
        previousChilds = transform.childCount;
        sortedChilds = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            sortedChilds[i] = transform.GetChild(i);
        }

        // Names are compared as strings, so "Point1", "Point10" and "Point2" sort in that order.
        Array.Sort(sortedChilds,
                   (t1, t2) => (t1.name.CompareTo(t2.name)));
    }

    public Color color = Color.blue;

    void OnDrawGizmos()
    {
        if (previousChilds != transform.childCount)
            Sort();
        Gizmos.color = color;
        Transform lastChild = null;

        // With n children this draws n-1 segments, from each child to the next.
        for (int i = 0; i < sortedChilds.Length; i++)
        {
            Transform child = sortedChilds[i];
            if (lastChild)
            {
                Gizmos.DrawLine(lastChild.position, child.position);
            }
            lastChild = child;
        }
    }
}
