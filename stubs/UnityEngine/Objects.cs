// A stand-in for the Unity engine: objects, components, the transform hierarchy, copying and
// destroying objects, and the messages (Awake, Start, Update, LateUpdate, OnDestroy) it sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool m_destroyed;
        string m_name = string.Empty;

        public virtual string name { get => m_name; set => m_name = value; }

        static bool Alive(Object o) => !(o is null) && !o.m_destroyed;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b) {
            if (a is null || b is null) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>Takes effect at the end of the frame, or of the first frame at least seconds later.</summary>
        public static void Destroy(Object obj, float seconds = 0f) {
            if (Alive(obj)) Engine.QueueDestroy(obj, Time.s_time + seconds);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.m_scene = SceneManager.KeptScene;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Engine.Clone(original, parent, position, rotation);

        /// <summary>The components of type T on the active objects, in the order the objects were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.s_objects) {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components) {
                    if (c is T t && !c.m_destroyed) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal string m_scene;
        public int layer;

        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_components.Add(transform);
            m_scene = SceneManager.SceneForNewObjects;
            Engine.s_objects.Add(this);
        }

        public bool activeSelf => m_active;

        public bool activeInHierarchy =>
            m_active && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            m_active = value;
            if (value) Engine.Wake(this);
        }

        /// <summary>The first component that is a T, by its own type or a base type; null if none.</summary>
        public T GetComponent<T>() {
            foreach (Component c in m_components) {
                if (c is T t && !c.m_destroyed) return t;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component {
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.gameObject = this;
            m_components.Add(c);
            // Only Awake is sent, and only while the object is active in its hierarchy. Unity also
            // sends OnEnable, and this stub never sends OnEnable or OnDisable.
            Engine.Wake(this);
            return c;
        }

        /// <summary>The first active object of that name, or null.</summary>
        public static GameObject Find(string name) =>
            Engine.s_objects.Find(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Vector3 position {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// This scales by lossyScale and then rotates. That matches Unity only while no rotated
        /// ancestor has non-uniform scale, since Unity applies the full matrix chain, which can
        /// shear.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p) =>
            Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays) {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(p);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            Engine.Wake(gameObject);
        }

        internal void Attach(Transform p) {
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        /// <summary>Turns about an axis of its own, by degrees.</summary>
        public void Rotate(Vector3 axis, float degrees) {
            localRotation = localRotation * Quaternion.AngleAxis(degrees, axis);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool m_awake, m_started;

        /// <summary>Runs the coroutine method of that name: its first step now, the rest in later frames.</summary>
        public void StartCoroutine(string methodName) {
            MethodInfo m = Engine.FindMessage(GetType(), methodName);
            Engine.Routine r = new Engine.Routine { owner = this, steps = (IEnumerator)Engine.Invoke(m, this) };
            if (r.Advance()) Engine.s_routines.Add(r);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public static class Time
    {
        internal static double s_time;
        public static float deltaTime { get; internal set; }
        public static float time => (float)s_time;
    }

    /// <summary>
    /// The host's side of the stand-in: it runs one frame at a time and can empty the whole engine.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Routine> s_routines = new List<Routine>();
        static readonly List<(Object obj, double at)> s_destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool s_building;

        public static int frameCount { get; private set; }

        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            int m_frame;
            double m_wakeAt;

            public bool Ready => m_frame < frameCount && Time.s_time + 1e-6 >= m_wakeAt;

            public bool Advance() {
                if (!steps.MoveNext()) return false;
                m_frame = frameCount;
                m_wakeAt = steps.Current is WaitForSeconds w ? Time.s_time + w.m_seconds : 0;
                return true;
            }
        }

        /// <summary>Destroys every object and forgets the scenes, time, input and records.</summary>
        public static void Reset() {
            foreach (GameObject go in s_objects.ToArray()) {
                if (go.transform.parent == null) DestroyNow(go);
            }
            s_objects.Clear();
            s_routines.Clear();
            s_destroys.Clear();
            frameCount = 0;
            Time.s_time = 0;
            Time.deltaTime = 0f;
            SceneManager.Reset();
            Input.Reset();
            Gizmos.drawn.Clear();
            Application.quitRequested = false;
        }

        /// <summary>
        /// One frame of the given length: scene loads, Start and Update, coroutines, LateUpdate, then
        /// the destroys and unloads that fall due.
        /// </summary>
        public static void Step(float deltaTime) {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.s_time += deltaTime;
            SceneManager.ApplyLoads();
            SendToActive("Update", true);
            foreach (Routine r in s_routines.ToArray()) {
                // Routines are dropped only when their owner is destroyed. Unity also stops them
                // when the owner's object is deactivated.
                if (r.owner.m_destroyed) s_routines.Remove(r);
                else if (r.Ready && !r.Advance()) s_routines.Remove(r);
            }
            SendToActive("LateUpdate", false);
            foreach (var d in s_destroys.ToArray()) {
                if (d.at <= Time.s_time + 1e-6) {
                    s_destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            SceneManager.ApplyUnloads();
            Input.EndFrame();
        }

        /// <summary>Draws the gizmos as the editor's scene view does: OnDrawGizmos to each awake, active behaviour.</summary>
        public static void DrawGizmos() {
            Gizmos.drawn.Clear();
            SendToActive("OnDrawGizmos", false);
        }

        static void SendToActive(string message, bool startFirst) {
            foreach (GameObject go in s_objects.ToArray()) {
                foreach (Component c in go.m_components.ToArray()) {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed || !mb.m_awake || !go.activeInHierarchy) continue;
                    if (startFirst && !mb.m_started) {
                        mb.m_started = true;
                        Send(mb, "Start");
                    }
                    Send(mb, message);
                }
            }
        }

        internal static MethodInfo FindMessage(Type t, string name) {
            if (s_messages.TryGetValue((t, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
                m = k.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            s_messages[(t, name)] = m;
            return m;
        }

        internal static object Invoke(MethodInfo m, object target) {
            try {
                // An exception from a message is rethrown out of Engine.Step with its original
                // stack. Unity logs such exceptions and carries on with the other scripts.
                return m.Invoke(target, null);
            } catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static void Send(MonoBehaviour mb, string message) {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m != null) Invoke(m, mb);
        }

        /// <summary>Awake, once, for each component of the object and its children that is now active.</summary>
        internal static void Wake(GameObject go) {
            WakeOne(go);
            foreach (Transform child in go.transform.m_children.ToArray()) Wake(child.gameObject);
        }

        internal static void WakeOne(GameObject go) {
            if (s_building) return;
            foreach (Component c in go.m_components.ToArray()) {
                if (c is MonoBehaviour mb && !mb.m_awake && !mb.m_destroyed && go.activeInHierarchy) {
                    mb.m_awake = true;
                    Send(mb, "Awake");
                }
            }
        }

        internal static void QueueDestroy(Object obj, double at) => s_destroys.Add((obj, at));

        internal static void DestroyNow(Object obj) {
            if (obj.m_destroyed) return;
            if (obj is GameObject go) {
                go.m_destroyed = true;
                foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_components.ToArray()) DestroyNow(c);
                go.transform.Attach(null);
                s_objects.Remove(go);
            } else if (obj is Transform t) {
                // Destroying a Transform here destroys its object. Unity refuses to destroy a
                // Transform and logs an error.
                if (!t.gameObject.m_destroyed) DestroyNow(t.gameObject);
                t.m_destroyed = true;
            } else {
                obj.m_destroyed = true;
                if (obj is MonoBehaviour mb && mb.m_awake) Send(mb, "OnDestroy");
            }
        }

        /// <summary>
        /// Copies an object with its children and components. Public and [SerializeField] fields are
        /// copied, pointing into the copy where they pointed into the original.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation) {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            foreach (KeyValuePair<Object, Object> pair in map) {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.Attach(parent);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            Wake(copy);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(source.name) { layer = source.layer, m_active = source.m_active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_components) {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children) {
                CopyHierarchy(child.gameObject, map).transform.Attach(go.transform);
            }
            return go;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map) {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance |
                    BindingFlags.Public | BindingFlags.NonPublic)) {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out Object counterpart)) value = counterpart;
                    // Reference values such as lists and arrays are shared with the original, and
                    // public fields Unity does not serialize are copied too. Unity gives a copy
                    // its own serialized lists and arrays.
                    f.SetValue(copy, value);
                }
            }
        }
    }
}
