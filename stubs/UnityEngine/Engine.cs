// Stand-in for the Unity engine: the frame loop, the scripts' lifecycle messages, coroutines,
// Instantiate and Destroy. The player and the tests drive it through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances game time by exactly this step. In Unity, frame time varies with
        /// the device, and FixedUpdate may run zero or several times in one frame.
        /// </summary>
        public const float FrameStep = 0.02f; // game seconds per frame

        public static bool QuitRequested; // set by Application.Quit

        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Coroutine }
        enum Phase { Fixed, Input, Update, Late, End, Idle }
        /// <summary>
        /// FixedUpdate and OnApplicationQuit are not in this list, so scripts' methods of those
        /// names are never called here, unlike in Unity.
        /// </summary>
        enum Msg { Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy, OnApplicationPause, OnMouseDown, OnMouseUp, OnMouseOver, OnMouseExit }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static int frame;
        static Phase phase = Phase.Idle;
        static GameObject mouseDownTarget, mouseOverTarget;

        internal static double Now => frame * 0.02;

        // Every live GameObject in creation order.
        public static IReadOnlyList<GameObject> Objects => objects;

        // A new empty scene: every object is dropped without any of its methods being called.
        public static void Reset()
        {
            DropScene();
            frame = 0;
            phase = Phase.Idle;
            Input.Clear();
            PlayerPrefs.Drop();
            QuitRequested = false;
            Analytics.Analytics.Events.Clear();
            Advertisement.Clear();
            RenderTexture.active = null;
        }

        // One frame: input, mouse messages, Start for new scripts, Update, coroutines, LateUpdate,
        // end-of-frame coroutines, then the destroys asked for during the frame.
        public static void Frame()
        {
            frame++;
            Input.Update();
            phase = Phase.Fixed;
            // Coroutines that wait on WaitForFixedUpdate resume once per frame. Unity resumes them
            // after each physics step, which may happen several times in a frame or not at all.
            Resume(Wait.FixedUpdate);
            phase = Phase.Input;
            MouseEvents();
            phase = Phase.Update;
            StartPending();
            Broadcast(Msg.Update);
            Resume(Wait.Frame);
            phase = Phase.Late;
            Broadcast(Msg.LateUpdate);
            phase = Phase.End;
            Resume(Wait.EndOfFrame);
            phase = Phase.Idle;
            DestroyPending();
            coroutines.RemoveAll(c => c.done);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / 0.02 - 1e-6);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, Msg.OnApplicationPause, paused);
        }

        // The app leaves as a phone app does: paused, every script torn down, the save written.
        public static void Quit()
        {
            Pause(true);
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour b in all)
                if (b.onEnabled && !b.destroyed) { b.onEnabled = false; Send(b, Msg.OnDisable); }
            foreach (MonoBehaviour b in all)
                if (b.awoken && !b.destroyed) Send(b, Msg.OnDestroy);
            DropScene();
            PlayerPrefs.Save();
        }

        public static void FingerDown(Vector2 screen, bool onUI) => Input.Queue(Input.Kind.Down, screen, onUI);
        public static void FingerMove(Vector2 screen) => Input.Queue(Input.Kind.Move, screen, false);
        public static void FingerUp() => Input.Queue(Input.Kind.Up, default, false);
        public static void Back() => Input.pendingBack = true;

        static void DropScene()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            foreach (Coroutine c in coroutines) c.done = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            mouseDownTarget = mouseOverTarget = null;
        }

        // ---- messages, found by name on the script's class and its bases, private ones too ----

        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Methods(Type type)
        {
            if (methodCache.TryGetValue(type, out MethodInfo[] found)) return found;
            string[] names = Enum.GetNames<Msg>();
            found = new MethodInfo[names.Length];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (int i = 0; i < names.Length; i++)
            {
                Type[] parameters = i == (int)Msg.OnApplicationPause ? new[] { typeof(bool) } : Type.EmptyTypes;
                for (Type t = type; found[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found[i] = t.GetMethod(names[i], flags, null, parameters, null);
            }
            methodCache[type] = found;
            return found;
        }

        // As in Unity, an exception in a script is printed and the frame goes on.
        static object Send(MonoBehaviour b, Msg msg, object argument = null)
        {
            MethodInfo method = Methods(b.GetType())[(int)msg];
            if (method == null) return null;
            try
            {
                return method.Invoke(b, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        static void Broadcast(Msg msg)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && b.isActiveAndEnabled) Send(b, msg);
            }
        }

        // Start runs once, before the script's first Update, in creation order.
        static void StartPending()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || !b.awoken || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (Send(b, Msg.Start) is IEnumerator routine) StartCoroutine(b, routine);
            }
        }

        // ---- activation ----

        internal static void Register(GameObject go) => objects.Add(go);

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                FillEmptyCollections(b);
            }
            return c;
        }

        // Brings the scripts of an object and its children in line with whether they are active.
        internal static void Refresh(GameObject go)
        {
            if (go is null || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) Refresh(b);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        // Awake when the object is first active; OnEnable/OnDisable on each change; an object that
        // goes inactive loses its coroutines.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed || b.gameObject is null) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, Msg.Awake);
            }
            bool live = b.awoken && b.isActiveAndEnabled;
            if (live && !b.onEnabled)
            {
                b.onEnabled = true;
                Send(b, Msg.OnEnable);
            }
            else if (!live && b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, Msg.OnDisable);
            }
            if (!b.gameObject.activeInHierarchy) StopCoroutines(b, null);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj)
        {
            if (Object.Alive(obj)) toDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch)
                {
                    if (o.destroyed) continue;
                    // Destroying a Transform is silently skipped here. Unity logs an error saying
                    // the game object should be destroyed instead.
                    if (o is GameObject go) DestroyTree(go);
                    else if (o is Transform) continue;
                    else if (o is Component c)
                    {
                        TearDown(c);
                        c.gameObject.components.Remove(c);
                    }
                    else o.destroyed = true;
                }
            }
        }

        static void DestroyTree(GameObject go)
        {
            Component[] components = go.components.ToArray();
            foreach (Component c in components)
                if (c is MonoBehaviour b && b.onEnabled) { b.onEnabled = false; Send(b, Msg.OnDisable); }
            foreach (Component c in components) TearDown(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.transform.parent_?.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        // OnDestroy only for scripts that were woken, as in Unity.
        static void TearDown(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.onEnabled) { b.onEnabled = false; Send(b, Msg.OnDisable); }
                if (b.awoken) Send(b, Msg.OnDestroy);
                StopCoroutines(b, null);
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.gameObject is null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (routine == null || ReferenceEquals(c.routine, routine))) c.done = true;
        }

        // Runs the routine to its next yield and notes what it waits for. A yielded IEnumerator
        // runs as a coroutine of its own, and the outer one waits for it, as a yielded Coroutine.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    more = false;
                }
                if (c.done) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object yielded = c.routine.Current;
                Coroutine inner = yielded as Coroutine;
                if (yielded is IEnumerator nested) inner = StartCoroutine(c.owner, nested);
                if (inner != null || yielded is IEnumerator)
                {
                    if (inner == null || inner.done) continue;
                    c.wait = Wait.Coroutine;
                    inner.waiters.Add(c);
                    return;
                }
                c.readyFrame = frame + 1;
                switch (yielded)
                {
                    case WaitForSeconds w:
                        c.wait = Wait.Seconds;
                        c.wakeTime = Now + w.seconds;
                        break;
                    case WaitForEndOfFrame:
                        c.wait = Wait.EndOfFrame;
                        if (phase < Phase.End) c.readyFrame = frame;
                        break;
                    case WaitForFixedUpdate:
                        c.wait = Wait.FixedUpdate;
                        break;
                    default:
                        c.wait = Wait.Frame;
                        break;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine waiter in c.waiters.ToArray())
                if (!waiter.done) Step(waiter);
            c.waiters.Clear();
        }

        // In the update phase both `null` and WaitForSeconds waits are resumed.
        static void Resume(Wait kind)
        {
            int count = coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = coroutines[i];
                if (c.done || frame < c.readyFrame) continue;
                if (c.wait == kind || (kind == Wait.Frame && c.wait == Wait.Seconds && Now >= c.wakeTime - 1e-4)) Step(c);
            }
        }

        // ---- the simulated mouse on world objects ----

        // On the finger's down the topmost object under it gets OnMouseDown; while the finger stays
        // on an object it gets OnMouseOver each frame, and OnMouseExit when the finger leaves or
        // lifts; OnMouseUp goes to the object that got the down.
        static void MouseEvents()
        {
            if (Input.down)
            {
                // Unity finds the mouse target by a raycast against colliders. Here it comes from
                // sprite bounds in HitTest, so an object with a sprite but no collider can get
                // mouse messages, and one with only a collider cannot.
                mouseDownTarget = HitTest();
                SendMouse(mouseDownTarget, Msg.OnMouseDown);
            }
            if (Input.up)
            {
                SendMouse(mouseDownTarget, Msg.OnMouseUp);
                mouseDownTarget = null;
            }
            GameObject over = Input.pressed ? HitTest() : null;
            if (!ReferenceEquals(over, mouseOverTarget))
            {
                SendMouse(mouseOverTarget, Msg.OnMouseExit);
                mouseOverTarget = over;
            }
            // Unity also sends OnMouseEnter when the pointer first reaches an object, OnMouseDrag
            // while the button stays held after a down, and OnMouseUpAsButton. None of these is
            // sent here.
            SendMouse(over, Msg.OnMouseOver);
        }

        static void SendMouse(GameObject go, Msg msg)
        {
            if (!Object.Alive(go)) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Send(b, msg);
        }

        // Active objects with a sprite under the finger and a script that takes mouse messages;
        // the highest sortingOrder wins, then the one nearest the camera.
        static GameObject HitTest()
        {
            Camera camera = Camera.main;
            if (camera == null) return null;
            Vector3 p = camera.ScreenToWorldPoint(Input.mousePosition);
            GameObject best = null;
            int bestOrder = 0;
            float bestZ = 0;
            foreach (GameObject go in objects)
            {
                Renderer r = go.GetComponent<Renderer>();
                if (r == null || !go.activeInHierarchy || !HasMouseHandler(go)) continue;
                Bounds b = r.bounds;
                if (b.size.x <= 0 || b.size.y <= 0) continue;
                if (p.x < b.min.x || p.x > b.max.x || p.y < b.min.y || p.y > b.max.y) continue;
                float z = b.center.z;
                if (best is null || r.sortingOrder > bestOrder || (r.sortingOrder == bestOrder && z < bestZ))
                {
                    best = go;
                    bestOrder = r.sortingOrder;
                    bestZ = z;
                }
            }
            return best;
        }

        static bool HasMouseHandler(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is not MonoBehaviour b) continue;
                MethodInfo[] m = Methods(b.GetType());
                for (int i = (int)Msg.OnMouseDown; i <= (int)Msg.OnMouseExit; i++)
                    if (m[i] != null) return true;
            }
            return false;
        }

        // ---- Instantiate: a copy of the object tree as Unity's serializer makes it ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            // Only a GameObject or a component can be copied. Any other Object leaves source null
            // and throws, while Unity's Instantiate copies any Object.
            GameObject source = original is Component component ? component.gameObject : original as GameObject;
            if (!Object.Alive(source)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> copied = new List<Component>();
            GameObject copy = CopyTree(source, null, map, copied);
            foreach (Component from in copied) CopyFields(from, map[from], map, 0);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            copy.active = source.active;
            Refresh(copy);
            return map[original];
        }

        // The copy's root stays inactive until every field is in place, so Awake sees a whole copy.
        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map, List<Component> copied)
        {
            GameObject to = new GameObject(from.name, from.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            to.tag = from.tag;
            to.active = parent is not null && from.active;
            to.transform.parent_ = parent;
            parent?.children.Add(to.transform);
            map[from] = to;
            map[from.transform] = to.transform;
            copied.Add(from.transform);
            foreach (Component c in from.components)
            {
                if (c is Transform || c.destroyed) continue;
                map[c] = CreateComponent(to, c.GetType());
                copied.Add(c);
            }
            foreach (Transform child in from.transform.children) CopyTree(child.gameObject, to.transform, map, copied);
            return to;
        }

        static readonly Assembly engineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        // The fields Unity saves: public or [SerializeField], of a type it can save. Of the engine's
        // own components, every field but the [NonSerialized] bookkeeping.
        static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out List<FieldInfo> fields)) return fields;
            fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType)
                        && (f.IsPublic || t.Assembly == engineAssembly || f.IsDefined(typeof(SerializeField))))
                        fields.Add(f);
            fieldCache[type] = fields;
            return fields;
        }

        static Type ElementType(Type t) =>
            t.IsSZArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0]
            : null;

        static bool IsSerializable(Type t)
        {
            Type element = ElementType(t);
            if (element != null) return ElementType(element) == null && IsSerializable(element);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == engineAssembly) return t.IsValueType;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType || t.IsArray
                || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(to.GetType()))
                f.SetValue(to, Clone(f.GetValue(from), f.FieldType, map, depth));
        }

        // Lists and arrays get new containers (empty for null); references to objects of the copied
        // tree point at their copies, others are kept; [Serializable] classes are copied by value.
        static object Clone(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                IList source = value as IList;
                int count = source?.Count ?? 0;
                IList result = type.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    object item = Clone(source[i], element, map, depth);
                    if (type.IsArray) result[i] = item;
                    else result.Add(item);
                }
                return result;
            }
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            // A null string or a null [Serializable] class field stays null in the copy. Unity's
            // serializer gives the clone an empty string or a new default instance instead.
            if (value == null || type.IsValueType || value is string) return value;
            if (depth >= 10) return null;
            object clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        // Unity's serializer never leaves a saved list or array null.
        static void FillEmptyCollections(MonoBehaviour b)
        {
            foreach (FieldInfo f in SerializedFields(b.GetType()))
                if (ElementType(f.FieldType) != null && f.GetValue(b) == null)
                    f.SetValue(b, Clone(null, f.FieldType, null, 0));
        }
    }
}
