// Stand-in for the Unity engine (not the engine itself): objects, components, transforms, scenes, the frame loop
// and coroutines, with only the members that the game's scripts and the start program use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return Alive(a) == Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !Alive(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go != null) go.keep = true;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // A component passed as original throws a NullReferenceException here, while Unity
            // clones the component's whole GameObject and returns the copy's matching component.
            GameObject copy = (original as GameObject).Clone(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.AwakeTree(copy);
            return copy as T;
        }

        internal Component CloneComponent(Component c) { return (Component)c.MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        bool active = true;
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in types)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// OnEnable and OnDisable are never sent, unlike Unity; activating only sends Awake to
        /// components that have not yet woken.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.AwakeTree(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy) Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                // Only an exact whole-name match is found, while Unity's Find also accepts a path
                // such as "Parent/Child".
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.layer = layer;
            copy.active = active;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            if (transform is RectTransform rt) ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                // This is a shallow copy, so fields that point to objects inside the original
                // hierarchy still point to the originals; Unity's Instantiate remaps such
                // references to the copies.
                Component cc = CloneComponent(c);
                cc.awoken = cc.started = false;
                copy.Attach(cc);
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);
        }

        /// <summary>Stops every coroutine of this behaviour that was started by the name methodName.</summary>
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            // World position is the parent's position plus the local offset, so a parent's
            // rotation and scale are ignored, unlike Unity.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Transform FindChild(string childName)
        {
            foreach (Transform c in children)
            {
                if (c.name == childName) return c;
            }
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class HideInInspector : Attribute { }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>The frame loop of the stand-in: the start program and tests call Step once a frame.</summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public string name;
            public int frame;
            public double until;
            public bool endOfFrame;
            public AsyncOperation operation;
            public bool done;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static double time;
        internal static int frameCount;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour owner, string method, double at)>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingLoad;

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        public static void Step(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManagement.SceneManager.LoadScene(scene);
                pendingLoad.isDone = true;
            }
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && mb.enabled) behaviours.Add(mb);
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && mb)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb) Send(mb, "Update");
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > time + 1e-6) continue;
                invokes.Remove(inv);
                if (inv.owner) Send(inv.owner, inv.method);
            }
            RunRoutines(false);
            RunRoutines(true);
            foreach (Object o in doomed.ToArray())
            {
                DestroyNow(o);
            }
            doomed.Clear();
            Input.Clear();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            pendingScene = null;
            building = false;
            time = 0;
            frameCount = 0;
            Time.deltaTime = 0;
            Input.Clear();
        }

        internal static void LoadScene(Action build)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep) DestroyNow(go);
            }
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                AwakeTree(go);
            }
        }

        internal static AsyncOperation LoadAsync(string scene)
        {
            pendingScene = scene;
            pendingLoad = new AsyncOperation();
            return pendingLoad;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                Awake(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static void Awake(Component c)
        {
            if (building || c.awoken) return;
            c.awoken = true;
            Send(c, "Awake");
        }

        /// <summary>The parameterless instance method name of type or its bases, or null.</summary>
        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        static void Send(Component c, string message)
        {
            MethodInfo method = Method(c.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !doomed.Contains(obj)) doomed.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                obj.destroyed = true;
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            go.transform.SetParent(null, false);
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
        {
            Routine r = new Routine { owner = owner, body = body, name = name };
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.owner != owner || r.name != name) continue;
                r.done = true;
                routines.Remove(r);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, time + delay));
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                r.done = true;
                routines.Remove(r);
                return;
            }
            // A yielded Coroutine is treated like yield null, so the outer routine resumes on the
            // next frame without waiting for the nested one, unlike Unity.
            object current = r.body.Current;
            r.frame = frameCount;
            r.endOfFrame = current is WaitForEndOfFrame;
            r.operation = current as AsyncOperation;
            r.until = current is WaitForSeconds w ? time + w.seconds : 0;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.done) continue;
                // Only a destroyed owner stops its routines, so they keep running while its
                // GameObject is inactive; Unity stops coroutines when the GameObject is
                // deactivated.
                if (!r.owner)
                {
                    routines.Remove(r);
                    continue;
                }
                if (r.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && r.frame >= frameCount) continue;
                if (r.operation != null && !r.operation.isDone) continue;
                if (r.until > time + 1e-6) continue;
                Advance(r);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Stand-in member: a scene is the builder that creates its objects and sets their fields.</summary>
        public static void Register(string name, Action build) { scenes[name] = build; }

        /// <summary>
        /// The scene is rebuilt at once and an unregistered name throws KeyNotFoundException; in
        /// Unity, LoadScene completes in the next frame and an unknown scene only logs an error.
        /// </summary>
        public static void LoadScene(string name) { Engine.LoadScene(scenes[name]); }
    }
}
