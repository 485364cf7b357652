// Stand-in for the Unity engine: immediate-mode GUI. Drawing is recorded during Repaint (what the host
// prints as the screen); GUI.Button is true when a MouseUp event falls inside its rect.
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type;
        public int button;
        public Vector2 mousePosition;
        public bool isMouse;
        public bool shift;
        public KeyCode keyCode;

        public void Use() { type = EventType.Used; }
    }

    [System.Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
    }

    [System.Serializable]
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;

        internal static Rect ToScreen(Rect r)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        private static bool Clicked(Rect position)
        {
            Event e = Event.current;
            if (e == null || e.type != EventType.MouseUp || !ToScreen(position).Contains(e.mousePosition)) return false;
            e.Use();
            return true;
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Engine.Record("Box", position, text, style != null ? style.normal.background : null);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.Record("Label", position, text, null);
        }

        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            Engine.Record("Button", position, null, image);
            return Clicked(position);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Engine.Record("Button", position, text, style != null ? style.normal.background : null);
            return Clicked(position);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Engine.Record("Texture", position, null, image);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            Engine.Record("Texture", position, null, image);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
        {
            Engine.Record("Texture", position, null, image);
        }
    }
}
