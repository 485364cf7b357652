// Stand-in for the Unity engine: Input reads the host's input device (InputDevice below).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return InputDevice.s_Mouse; } }
        public static bool anyKey { get { return InputDevice.s_Held.Count > 0; } }

        public static bool GetKey(KeyCode key) { return InputDevice.s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return InputDevice.s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return InputDevice.s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static bool GetButtonDown(string buttonName)
        {
            KeyCode key;
            return InputDevice.Buttons.TryGetValue(buttonName, out key) && GetKeyDown(key);
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return InputDevice.s_MouseDelta.x * 0.1f;
                case "Mouse Y": return InputDevice.s_MouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return InputDevice.s_Scroll;
            }
            float v;
            return InputDevice.Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        private static float Pair(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

        public static void ResetInputAxes()
        {
            InputDevice.s_Down.Clear();
            InputDevice.s_Up.Clear();
            InputDevice.s_MouseDelta = Vector3.zero;
            InputDevice.s_Scroll = 0f;
        }
    }

    /// <summary>
    /// The host's input device. Every call takes effect at the start of the next frame, in order; mouse
    /// coordinates are GUI coordinates (origin at the top left), as the screen listing prints them.
    /// </summary>
    public static class InputDevice
    {
        internal static Vector3 s_Mouse, s_MouseDelta;
        internal static float s_Scroll;
        internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        private static readonly List<System.Action<List<Event>>> s_Queue = new List<System.Action<List<Event>>>();

        /// <summary>Input Manager buttons by name.</summary>
        public static readonly Dictionary<string, KeyCode> Buttons = new Dictionary<string, KeyCode> { { "Pause", KeyCode.P } };
        /// <summary>Other Input Manager axes, held at the value set.</summary>
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        internal static Vector2 GuiMouse { get { return new Vector2(s_Mouse.x, Screen.height - s_Mouse.y); } }

        public static void MoveMouse(float x, float y)
        {
            s_Queue.Add(events =>
            {
                var to = new Vector3(x, Screen.height - y, 0f);
                s_MouseDelta += to - s_Mouse;
                s_Mouse = to;
                if (s_Held.Contains(KeyCode.Mouse0) || s_Held.Contains(KeyCode.Mouse1) || s_Held.Contains(KeyCode.Mouse2))
                    events.Add(MouseEvent(EventType.MouseDrag, s_Held.Contains(KeyCode.Mouse0) ? 0 : s_Held.Contains(KeyCode.Mouse1) ? 1 : 2));
            });
        }

        public static void PressMouse(int button)
        {
            s_Queue.Add(events => { Press(KeyCode.Mouse0 + button); events.Add(MouseEvent(EventType.MouseDown, button)); });
        }

        public static void ReleaseMouse(int button)
        {
            s_Queue.Add(events => { Release(KeyCode.Mouse0 + button); events.Add(MouseEvent(EventType.MouseUp, button)); });
        }

        public static void PressKey(KeyCode key)
        {
            s_Queue.Add(events => { Press(key); events.Add(new Event { type = EventType.KeyDown, keyCode = key, mousePosition = GuiMouse, shift = Shift }); });
        }

        public static void ReleaseKey(KeyCode key)
        {
            s_Queue.Add(events => { Release(key); events.Add(new Event { type = EventType.KeyUp, keyCode = key, mousePosition = GuiMouse, shift = Shift }); });
        }

        public static void Scroll(float amount)
        {
            s_Queue.Add(events => s_Scroll += amount);
        }

        private static bool Shift { get { return s_Held.Contains(KeyCode.LeftShift) || s_Held.Contains(KeyCode.RightShift); } }

        private static Event MouseEvent(EventType type, int button)
        {
            return new Event { type = type, button = button, mousePosition = GuiMouse, isMouse = true, shift = Shift };
        }

        private static void Press(KeyCode key)
        {
            if (s_Held.Add(key)) s_Down.Add(key);
        }

        private static void Release(KeyCode key)
        {
            if (s_Held.Remove(key)) s_Up.Add(key);
        }

        internal static List<Event> BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_MouseDelta = Vector3.zero;
            s_Scroll = 0f;
            var events = new List<Event>();
            foreach (var action in s_Queue.ToArray()) action(events);
            s_Queue.Clear();
            return events;
        }

        internal static void Reset()
        {
            s_Queue.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); Axes.Clear();
            s_Mouse = s_MouseDelta = Vector3.zero;
            s_Scroll = 0f;
        }
    }
}
