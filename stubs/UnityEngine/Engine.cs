// Stand-in for the Unity engine: the player loop that the host drives one frame at a time, with the
// scene and resource registries, messages, coroutines, Invoke timers, deferred Destroy and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public struct Drawing
        {
            public string Kind, Text, Texture;
            public Rect Rect;
            public override string ToString()
            {
                return Kind + " " + Rect + (string.IsNullOrEmpty(Text) ? "" : " \"" + Text + "\"") + (string.IsNullOrEmpty(Texture) ? "" : " [" + Texture + "]");
            }
        }

        private sealed class Scene { public string Name; public int Index; public Action Build; }
        private sealed class Timer { public MonoBehaviour Owner; public Object Target; public string Method; public float At; }

        private static readonly List<GameObject> s_Live = new List<GameObject>();
        private static readonly Dictionary<string, Scene> s_Scenes = new Dictionary<string, Scene>();
        private static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Timer> s_Invokes = new List<Timer>();
        private static readonly List<Timer> s_DelayedDestroys = new List<Timer>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<AsyncOperation> s_AsyncOps = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        private static List<Drawing> s_Drawing = new List<Drawing>();
        private static int s_Building, s_Template;
        private static string s_PendingLevel;
        private static float s_FixedTime;

        /// <summary>What the GUI drew in the last frame's Repaint.</summary>
        public static List<Drawing> Drawn { get; private set; } = new List<Drawing>();
        public static bool QuitRequested { get; internal set; }
        public static int LoadedLevel { get; private set; } = -1;
        public static string LoadedLevelName { get; private set; } = "";

        // ---- registration (host) ----

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            s_Scenes[name] = new Scene { Name = name, Index = buildIndex, Build = build };
        }

        public static void RegisterResource(string path, Object asset)
        {
            s_Resources[path] = asset;
        }

        /// <summary>Builds an inactive template outside the scene: no messages, not found by Find.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            s_Template++;
            try { return build(); }
            finally { s_Template--; }
        }

        /// <summary>Builds objects the way a scene loads: Awake and OnEnable run once all exist.</summary>
        public static void Build(Action build)
        {
            s_Building++;
            try { build(); }
            finally { s_Building--; }
            if (s_Building == 0) AwakenAll();
        }

        /// <summary>Destroys every object (OnDestroy runs), forgets timers and coroutines; registrations stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Live.ToArray())
                if (go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Live.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DelayedDestroys.Clear(); s_DestroyQueue.Clear(); s_AsyncOps.Clear();
            s_PendingLevel = null; s_FixedTime = 0; QuitRequested = false; LoadedLevel = -1; LoadedLevelName = "";
            Drawn = new List<Drawing>();
            Time.Reset();
            InputDevice.Reset();
            PlayerPrefs.Reload();
            Screen.Reset();
            AudioListener.pause = false;
            AudioListener.volume = 1f;
        }

        /// <summary>
        /// A path with no registered asset never gives null here: it yields a blank AudioClip under
        /// Sounds/, otherwise a blank Texture2D, named after the last path segment (Sounds/hit
        /// gives a clip named hit) and cached for later loads, whereas Unity's Resources.Load
        /// returns null for a missing asset.
        /// </summary>
        internal static Object LoadResource(string path)
        {
            Object o;
            if (!s_Resources.TryGetValue(path, out o))
            {
                // Art and sound that is not here loads as a blank placeholder.
                o = path.StartsWith("Sounds/") ? (Object)new AudioClip() : new Texture2D();
                o.name = path.Substring(path.LastIndexOf('/') + 1);
                s_Resources[path] = o;
            }
            return o;
        }

        // ---- object registry ----

        internal static void Register(GameObject go)
        {
            if (s_Template > 0) go.m_IsTemplate = true;
            else s_Live.Add(go);
        }

        internal static GameObject[] LiveObjects() { return s_Live.ToArray(); }

        internal static IEnumerable<Object> FindAll(Type type, bool firstOnly)
        {
            foreach (GameObject go in s_Live.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; if (firstOnly) yield break; continue; }
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                        if (firstOnly) yield break;
                    }
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Live.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Enabled && mb.m_Awoken && !mb.m_Destroyed) list.Add(mb);
                }
            }
            return list;
        }

        private static bool Alive(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        // ---- activation ----

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_GameObject;
            if (go.m_IsTemplate || s_Building > 0 || !go.activeInHierarchy) return;
            Awaken(c);
        }

        private static void Awaken(Component c)
        {
            if (c.m_Awoken) return;
            c.m_Awoken = true;
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            Call(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) SendEnabled(mb, true);
        }

        private static void AwakenAll()
        {
            foreach (GameObject go in s_Live.ToArray())
                if (go.m_Transform.m_Parent == null) AwakenTree(go);
        }

        private static void AwakenTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) Awaken(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) AwakenTree(child.m_GameObject);
        }

        internal static void SendEnabled(MonoBehaviour mb, bool value)
        {
            if (value == mb.m_EnableSent) return;
            mb.m_EnableSent = value;
            Call(mb, value ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsTemplate || s_Building > 0) return;
            if (nowActive)
            {
                ActivateTree(go);
                return;
            }
            DeactivateTree(go);
        }

        private static void ActivateTree(GameObject go)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.m_Destroyed) continue;
                if (!c.m_Awoken) Awaken(c);
                else if (c is MonoBehaviour && ((MonoBehaviour)c).m_Enabled) SendEnabled((MonoBehaviour)c, true);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) ActivateTree(child.m_GameObject);
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null) continue;
                if (mb.m_EnableSent) SendEnabled(mb, false);
                StopCoroutines(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "|" + name + "|" + parameters;
            MethodInfo found;
            lock (s_Methods)
                if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            lock (s_Methods) s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name on the behaviour; an exception is logged and the loop goes on.</summary>
        internal static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(mb, m, args);
            return true;
        }

        private static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                var routine = result as IEnumerator;
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // whatever its name, while Unity allows this for Start but rejects Update,
                // LateUpdate and FixedUpdate as coroutines.
                if (routine != null) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static bool SendMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo one = FindMethod(mb.GetType(), name, 1);
            if (one != null && (value == null || one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Invoke(mb, one, new[] { value });
                return true;
            }
            return Call(mb, name);
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            Advance(co);
            if (!co.m_Done) s_Coroutines.Add(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (true)
            {
                bool moved;
                try { moved = co.m_Routine.MoveNext(); }
                catch (Exception e) { LogException(e); co.m_Done = true; return; }
                if (!moved) { co.m_Done = true; return; }
                object wait = co.m_Routine.Current;
                var nested = wait as IEnumerator;
                if (nested != null) wait = StartCoroutine(co.m_Owner, nested);
                var inner = wait as Coroutine;
                if (inner != null && inner.m_Done) continue;
                co.m_Wait = wait;
                co.m_YieldFrame = Time.frameCount;
                var seconds = wait as WaitForSeconds;
                if (seconds != null) co.m_ResumeTime = Time.time + seconds.m_Seconds;
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner) co.m_Stopped = true;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Stopped) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Stopped = true; continue; }
                object wait = co.m_Wait;
                bool ready;
                if (wait is WaitForSeconds) ready = Time.time >= co.m_ResumeTime;
                else if (wait is Coroutine) ready = ((Coroutine)wait).m_Done;
                else if (wait is AsyncOperation) ready = ((AsyncOperation)wait).m_Done;
                else ready = Time.frameCount > co.m_YieldFrame;
                if (ready) Advance(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done || co.m_Stopped);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new Timer { Owner = owner, Method = method, At = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(t => t.Owner == (object)owner && (method == null || t.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (Timer t in s_Invokes.ToArray())
            {
                if (Time.time < t.At || !s_Invokes.Contains(t)) continue;
                s_Invokes.Remove(t);
                if (!t.Owner.m_Destroyed) Call(t.Owner, t.Method);
            }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (t > 0f) s_DelayedDestroys.Add(new Timer { Target = obj, At = Time.time + t });
            else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        private static void RunDestroys()
        {
            foreach (Timer t in s_DelayedDestroys.ToArray())
                if (Time.time >= t.At)
                {
                    s_DelayedDestroys.Remove(t);
                    Destroy(t.Target, 0f);
                }
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            var go = obj as GameObject;
            var c = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
            }
            else if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (c != null)
            {
                var mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.m_EnableSent) SendEnabled(mb, false);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                    StopCoroutines(mb);
                    CancelInvoke(mb, null);
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                    StopCoroutines(mb);
                    CancelInvoke(mb, null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Live.Remove(go);
        }

        // ---- scenes ----

        internal static void RequestLoad(string name)
        {
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingLevel = name;
        }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            var op = new AsyncOperation { m_Scene = name };
            if (!s_Scenes.ContainsKey(name))
            {
                RequestLoad(name);
                op.m_Done = true;
                return op;
            }
            s_AsyncOps.Add(op);
            return op;
        }

        /// <summary>Loads a scene at once: every object not kept by DontDestroyOnLoad goes, the scene is built.</summary>
        public static void LoadLevel(string name)
        {
            Scene scene;
            if (!s_Scenes.TryGetValue(name, out scene)) { RequestLoad(name); return; }
            foreach (GameObject go in s_Live.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
            LoadedLevel = scene.Index;
            LoadedLevelName = scene.Name;
            Time.LevelLoaded();
            // Unlike Unity, each scene load in this stub prints a line to standard output.
            Console.WriteLine("Loaded scene " + scene.Name + " (" + scene.Index + ")");
            Build(scene.Build);
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_Destroyed) SendMessage(mb, "OnLevelWasLoaded", scene.Index);
        }

        // ---- the frame ----

        /// <summary>Runs one frame of the player loop, the host's step being deltaTime at timeScale 1.</summary>
        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            List<Event> events = InputDevice.BeginFrame();

            // The fixed step is a constant 0.02 in this stub, where Unity reads
            // Time.fixedDeltaTime, and the catch-up loop has no cap, so a dt of 0.1 runs
            // FixedUpdate about five times and a long stall runs it many times in one frame.
            const float fixedStep = 0.02f;
            while (s_FixedTime + fixedStep <= Time.time)
            {
                s_FixedTime += fixedStep;
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.m_Started && Alive(mb)) Call(mb, "FixedUpdate");
            }

            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> pending = Behaviours().FindAll(mb => !mb.m_Started);
                if (pending.Count == 0) break;
                foreach (MonoBehaviour mb in pending)
                    if (!mb.m_Started && Alive(mb))
                    {
                        mb.m_Started = true;
                        Call(mb, "Start");
                    }
            }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && Alive(mb)) Call(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && Alive(mb)) Call(mb, "LateUpdate");

            RunGUI(events);
            RunDestroys();

            foreach (AsyncOperation op in s_AsyncOps.ToArray())
            {
                // Progress is paced, not measured: it rises by 0.3 per frame to a cap of 0.9 (0.3,
                // 0.6, then 0.9), and on the frame it reaches 0.9 the scene loads and progress
                // becomes 1, unless a plain level load is pending, which delays it a frame; in
                // Unity progress follows the actual loading work.
                op.m_Progress = Mathf.Min(0.9f, op.m_Progress + 0.3f);
                if (op.m_Progress >= 0.9f && s_PendingLevel == null)
                {
                    s_AsyncOps.Remove(op);
                    LoadLevel(op.m_Scene);
                    op.m_Progress = 1f;
                    op.m_Done = true;
                }
            }
            if (s_PendingLevel != null)
            {
                string level = s_PendingLevel;
                s_PendingLevel = null;
                LoadLevel(level);
            }
        }

        private static void RunGUI(List<Event> events)
        {
            events.Add(new Event { type = EventType.Repaint, mousePosition = InputDevice.GuiMouse });
            var gui = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in Behaviours())
                if (FindMethod(mb.GetType(), "OnGUI", 0) != null) gui.Add(mb);
            foreach (Event e in events)
            {
                if (e.type == EventType.Repaint) s_Drawing = new List<Drawing>();
                foreach (Event ev in new[] { new Event { type = EventType.Layout, mousePosition = e.mousePosition }, e })
                    foreach (MonoBehaviour mb in gui)
                    {
                        if (!Alive(mb)) continue;
                        Event.current = ev.type == EventType.Used ? e : ev;
                        GUI.matrix = Matrix4x4.identity;
                        GUI.color = Color.white;
                        Call(mb, "OnGUI");
                    }
            }
            Drawn = s_Drawing;
            Event.current = null;
        }

        internal static void Record(string kind, Rect rect, string text, Texture texture)
        {
            if (Event.current == null || Event.current.type != EventType.Repaint) return;
            // Drawing is only recorded, never rendered: during a Repaint event each call appends
            // its kind, screen-space rect, text and texture name, and Drawn exposes the list built
            // in the last frame.
            s_Drawing.Add(new Drawing { Kind = kind, Rect = GUI.ToScreen(rect), Text = text, Texture = texture != null ? texture.name : null });
        }

        // ---- cloning ----

        private static readonly object Skip = new object();

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            GameObject root;
            s_Building++;
            try
            {
                root = CloneTree(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                root.name = source.name + "(Clone)";
                root.m_Transform.position = position ?? source.m_Transform.position;
                root.m_Transform.rotation = rotation ?? source.m_Transform.rotation;
                root.m_Transform.localScale = source.m_Transform.localScale;
            }
            finally { s_Building--; }
            if (s_Building == 0) AwakenTree(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            Transform t = go.m_Transform, st = source.m_Transform;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                var b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children) CloneTree(child.m_GameObject, t, map);
            return go;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map)
        {
            bool engine = type.Assembly == typeof(Object).Assembly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !Serialized(f)) continue;
                    object value = CloneValue(f.GetValue(source), map);
                    if (value != Skip) f.SetValue(target, value);
                }
        }

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), false).Length == 0) return false;
            Type t = f.FieldType;
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || t.IsArray) return false;
            return t.IsSerializable || t.Assembly == typeof(Object).Assembly;
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a null field
            // of a serializable class a new instance when it clones.
            if (value == null) return null;
            var o = value as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            Type t = value.GetType();
            if (t.IsValueType || t == typeof(string)) return value;
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object v = CloneValue(array.GetValue(i), map);
                    if (v != Skip) copy.SetValue(v, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    object v = CloneValue(item, map);
                    list.Add(v == Skip ? null : v);
                }
                return list;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || !t.IsSerializable || t.GetConstructor(Type.EmptyTypes) == null) return Skip;
            object instance = Activator.CreateInstance(t);
            CopyFields(value, instance, t, map);
            return instance;
        }
    }
}
