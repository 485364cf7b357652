// SKELETON: compile shell, to be replaced by the real implementation.
using System; using System.Collections.Generic; using UnityEngine;
public static class UnityExtensions {
    public static Vector2 ToFlat2D(this Vector3 v) { throw new NotImplementedException(); }
    public static Vector3 ToVector3Y(this Vector2 v, float y) { throw new NotImplementedException(); }
    public static Vector3 SetY(this Vector3 v, float y) { throw new NotImplementedException(); }
    public static bool Contains(this Vector2 size, Vector3 point) { throw new NotImplementedException(); }
    public static void For<T>(this T[] a, Action<T, int> f) { throw new NotImplementedException(); }
    public static void ForEach<T>(this T[] a, Action<T> f) { throw new NotImplementedException(); }
    public static bool IsNullOrEmpty<T>(this ICollection<T> c) { throw new NotImplementedException(); }
}
namespace RenteRex {
    public static class CollectionExtensions {
        public static T GetRandom<T>(this IList<T> l) { throw new NotImplementedException(); }
        public static bool ContentEquals<T>(this T[] a, T[] b) { throw new NotImplementedException(); }
    }
}
