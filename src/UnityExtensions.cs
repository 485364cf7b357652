using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Small helpers the scripts call as if the engine had them. The flat 2D form of a world position is
/// (x, z).
/// </summary>
public static class UnityExtensions {

    public static Vector2 ToFlat2D(this Vector3 v) {
        return new Vector2(v.x, v.z);
    }

    /// <summary>
    /// The inverse of ToFlat2D: (x, z) and a height give (x, y, z).
    /// </summary>
    public static Vector3 ToVector3Y(this Vector2 v, float y) {
        return new Vector3(v.x, y, v.y);
    }

    public static Vector3 SetY(this Vector3 v, float y) {
        v.y = y;
        return v;
    }

    /// <summary>
    /// Whether a local point lies in the box of this size centred on the origin; size.x spans the
    /// point's x and size.y its z.
    /// </summary>
    public static bool Contains(this Vector2 size, Vector3 point) {
        return Mathf.Abs(point.x) <= size.x / 2f && Mathf.Abs(point.z) <= size.y / 2f;
    }

    public static void For<T>(this T[] array, Action<T, int> action) {
        for (int i = 0; i < array.Length; i++)
            action(array[i], i);
    }

    public static void ForEach<T>(this T[] array, Action<T> action) {
        foreach (T item in array)
            action(item);
    }

    public static bool IsNullOrEmpty<T>(this ICollection<T> collection) {
        return collection == null || collection.Count == 0;
    }
}

namespace RenteRex {
    public static class CollectionExtensions {

        /// <summary>
        /// Any element, picked with the engine's Random.
        /// </summary>
        public static T GetRandom<T>(this IList<T> list) {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Whether both arrays hold the same elements, in any order.
        /// </summary>
        public static bool ContentEquals<T>(this T[] a, T[] b) {
            return a.Length == b.Length && a.All(b.Contains) && b.All(a.Contains);
        }
    }
}
