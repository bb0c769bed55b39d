// Stand-in for the Unity engine's player loop and clock (UnityEngine.Time). Host is the host side,
// not Unity API: a test or the example resets the world and runs frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static event Action Resets;
        static float fixedClock;

        internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

        /// <summary>Set by Application.Quit: the host loop should end.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>Every address handed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Registers what a scene holds: the builder runs when the scene loads.</summary>
        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>Drops every object and restores time, input, prefs and settings to a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); destroys.Clear(); invokes.Clear(); coroutines.Clear(); scenes.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1; Time.frameCount = 0; fixedClock = 0;
            Random.InitState(1);
            Resets?.Invoke();
        }

        /// <summary>Runs frames of the given length until the given seconds have passed.</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f && !QuitRequested; t += frame) Frame(frame);
        }

        /// <summary>Runs one frame of the given seconds.</summary>
        public static void Frame(float seconds = 1f / 60f)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += seconds;
            Time.frameCount++;
            float dt = Time.deltaTime;

            StartNew();
            fixedClock += dt;
            // The fixed steps run after Time.time has already moved to the end of the frame, and
            // there is no cap on how many run in one frame. In Unity, Time.time inside FixedUpdate
            // gives fixedTime, and maximumDeltaTime limits the steps.
            while (fixedClock >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedClock -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Message("FixedUpdate");
                foreach (Component c in EngineComponents()) c.EngineFixedUpdate(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }
            Message("Update");
            RunInvokes();
            RunCoroutines();
            foreach (Component c in EngineComponents()) c.EngineUpdate(dt);
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour m && m.started && m.isActiveAndEnabled)
                {
                    Animator a = m.GetComponent<Animator>();
                    // OnAnimatorIK(0) is called once a frame on every started script that shares
                    // an object with an enabled Animator. Unity calls it once for each layer that
                    // has IK Pass turned on.
                    if (a != null && a.isActiveAndEnabled) Call(m, "OnAnimatorIK", 0, true);
                }
            Message("LateUpdate");
            RunDestroys();
            Input.EndFrame();
            SceneManager.EndFrame();
        }

        static IEnumerable<Component> EngineComponents()
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (!c.destroyed && !(c is MonoBehaviour) && (!(c is Behaviour b) || b.enabled)) yield return c;
        }

        static void StartNew()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                if (!b.awoken) { b.awoken = true; if (b is MonoBehaviour m) Call(m, "Awake", null, true); }
                if (b.enabled && !b.enableCalled) { b.enableCalled = true; if (b is MonoBehaviour m) Call(m, "OnEnable", null, true); }
            }
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour m && !m.started && m.isActiveAndEnabled && m.awoken)
                {
                    m.started = true;
                    object r = Call(m, "Start", null, true);
                    if (r is IEnumerator e) StartCoroutine(m, e, null);
                }
        }

        static void Message(string name)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour m && m.started && m.isActiveAndEnabled) Call(m, name, null, true);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.due > Time.time + 1e-5f) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                Call(i.owner, i.method, null, false);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.waiting is Coroutine inner && !inner.done) continue;
                if (c.waiting is WaitForSeconds && c.resumeAt > Time.time + 1e-5f) continue;
                Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                if (!e.MoveNext()) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                // Any other yielded value, null included, resumes the routine in the next frame's
                // coroutine pass after Update. In Unity, WaitForEndOfFrame and WaitForFixedUpdate
                // resume at other points of the loop.
                c.waiting = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (d.due > Time.time + 1e-5f) continue;
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (Component c in g.components.ToArray()) if (c is Transform) c.destroyed = true; else DestroyNow(c);
                g.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform destroys its whole GameObject here, while Unity refuses
                // to destroy a Transform and logs an error.
                if (c is Transform && !c.gameObject.destroyed) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour m)
                {
                    if (m.enableCalled) Call(m, "OnDisable", null, true);
                    if (m.awoken) Call(m, "OnDestroy", null, true);
                    invokes.RemoveAll(i => i.owner == (object)m);
                    coroutines.RemoveAll(k => k.owner == (object)m);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is Behaviour b) behaviours.Remove(b);
            }
            else o.destroyed = true;
        }

        internal static void ActiveChanged(GameObject g)
        {
            foreach (Behaviour b in g.GetComponentsInChildren<Behaviour>(true))
            {
                if (b.isActiveAndEnabled || !b.enableCalled) continue;
                b.enableCalled = false;
                if (b is MonoBehaviour m)
                {
                    Call(m, "OnDisable", null, true);
                    coroutines.RemoveAll(k => k.owner == (object)m);
                }
            }
            foreach (Behaviour b in g.GetComponentsInChildren<Behaviour>(true))
                if (b.awoken && b.isActiveAndEnabled && !b.enableCalled)
                {
                    b.enableCalled = true;
                    if (b is MonoBehaviour m) Call(m, "OnEnable", null, true);
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken) return;
            if (b.isActiveAndEnabled && !b.enableCalled) { b.enableCalled = true; if (b is MonoBehaviour m) Call(m, "OnEnable", null, true); }
            else if (!b.isActiveAndEnabled && b.enableCalled) { b.enableCalled = false; if (b is MonoBehaviour m) Call(m, "OnDisable", null, true); }
        }

        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>Calls a script's method by name, as Unity's messages, Invoke and SendMessage do.</summary>
        internal static object Call(MonoBehaviour target, string name, object arg, bool optional)
        {
            bool withArg = arg != null;
            var key = (target.GetType(), name, withArg);
            if (!methods.TryGetValue(key, out MethodInfo mi))
            {
                for (Type t = target.GetType(); t != null && mi == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == (withArg ? 1 : 0)) { mi = m; break; }
                if (mi == null && withArg) return Call(target, name, null, optional);
                methods[key] = mi;
            }
            if (mi == null)
            {
                if (!optional) Debug.LogError("Method " + name + " not found on " + target.GetType().Name);
                return null;
            }
            // An exception thrown by a script propagates out of Frame and stops the host loop.
            // Unity logs the exception and goes on calling the other scripts.
            try { return mi.Invoke(target, withArg ? new[] { arg } : null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        internal static GameObject GameObjectOf(Object o) => o as GameObject ?? ((Component)o).gameObject;

        /// <summary>Instantiate: copies the GameObject tree and points references inside it at the copies.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = GameObjectOf(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, null, map);
            copy.name = src.name + "(Clone)";
            // The clone is always made active, while Unity's Instantiate keeps an inactive
            // original's clone inactive.
            if (!copy.activeSelf) copy.SetActive(true);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (object v in new List<object>(map.Values))
                if (v is Component c && !(c is Transform)) Remap(c, map);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            g.tag = src.tag; g.layer = src.layer;
            if (!src.activeSelf) g.SetActive(false);
            map[src] = g; map[src.transform] = g.transform;
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component k = c.CloneShallow();
                k.gameObject = g;
                g.components.Add(k);
                if (k is Behaviour b) behaviours.Add(b);
                k.OnCloned();
                map[c] = k;
            }
            foreach (Transform ch in src.transform.children) CopyTree(ch.gameObject, g.transform, map);
            return g;
        }

        static void Remap(object target, Dictionary<object, object> map)
        {
            // Every instance field is rewritten, private unserialized ones included. Unity's
            // Instantiate carries and remaps only serialized fields.
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, CopyValue(f.GetValue(target), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            // Arrays of a primitive element type, such as float[], are returned as they are, so
            // the original and its clone share one array. In Unity, the clone gets its own copy.
            if (v is Array a && !a.GetType().GetElementType().IsPrimitive)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            Type t = v.GetType();
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object x in list) n.Add(CopyValue(x, map));
                return n;
            }
            if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(string).Assembly && !(v is Delegate))
            {
                object n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                Remap(n, map);
                return n;
            }
            return v;
        }
    }
}
