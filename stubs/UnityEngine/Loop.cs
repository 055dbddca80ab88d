// Stand-in for part of the Unity engine, written for this project so its scripts run on Mono:
// the script life cycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines, Invoke,
// Destroy, Instantiate, the yield instructions and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, no timeScale or maximum delta clamp applies here. Both values are unscaled
    /// wall-clock time, read from a Stopwatch once per Frame.
    /// </summary>
    public static class Time
    {
        /// <summary>Real seconds between the last two frames.</summary>
        public static float deltaTime { get; internal set; }
        /// <summary>Real seconds since the engine started (or was reset), as of this frame.</summary>
        public static float time { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing runs a fixed step here, so a coroutine that yields this resumes on the next Frame,
    /// as with yield null. Unity instead resumes it after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    /// <summary>
    /// Empty here, with no isDone or progress. A yielded AsyncOperation falls to the default case
    /// in Ready and resumes on the next Frame, whereas Unity waits until the operation finishes.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }
    /// <summary>
    /// Unlike Unity's class, this one does not implement IEnumerator. Ready polls keepWaiting
    /// directly each Frame, and an exception thrown there ends the coroutine.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float due;
        internal int frame;
        internal bool done;
        internal Coroutine() { }
    }

    public static partial class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastTime;
        static int frameCount;

        // ---- script methods, found once per type ----
        sealed class Methods { public MethodInfo Awake, Start, Update, OnEnable, OnDisable, OnDestroy; }
        static readonly Dictionary<Type, Methods> methodCache = new Dictionary<Type, Methods>();

        static Methods M(MonoBehaviour b)
        {
            var t = b.GetType();
            if (!methodCache.TryGetValue(t, out var m))
                methodCache[t] = m = new Methods
                {
                    Awake = FindMethod(t, "Awake"), Start = FindMethod(t, "Start"), Update = FindMethod(t, "Update"),
                    OnEnable = FindMethod(t, "OnEnable"), OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy"),
                };
            return m;
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Runs a script method; an exception is logged and the caller goes on.</summary>
        static object Call(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---- life cycle ----
        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) Wake(b);
        }

        /// <summary>Awake (once, in AUTO-CREATE mode), then OnEnable when enabled.</summary>
        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                AutoCreate++;
                try { Call(b, M(b).Awake); }
                finally { AutoCreate--; }
            }
            if (b.m_enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, M(b).OnEnable);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (g.activeInHierarchy != was) Walk(g, !was);
        }

        static void Walk(GameObject g, bool on)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (on)
                {
                    if (!g.activeInHierarchy) return;
                    Wake(b);
                }
                else
                {
                    StopCoroutines(b, x => true);
                    if (b.awoken && b.m_enabled) Call(b, M(b).OnDisable);
                }
            }
            foreach (var t in g.rt.children.ToArray())
                if (t.gameObject.m_active) Walk(t.gameObject, on);
        }

        internal static void EnabledChanged(Behaviour c)
        {
            if (c is MonoBehaviour b && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                Call(b, b.m_enabled ? M(b).OnEnable : M(b).OnDisable);
        }

        // ---- lookups ----
        internal static Transform Find(Transform from, string path, bool create)
        {
            var t = from;
            foreach (var seg in path.Split('/'))
            {
                if (seg.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (c.name == seg) { next = c; break; }
                if (next == null)
                {
                    if (!create) return null;
                    next = new GameObject(seg, false).rt;
                    next.m_parent = t;
                    t.children.Add(next);
                }
                t = next;
            }
            return t;
        }

        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            { typeof(Collider), typeof(BoxCollider) }, { typeof(UI.Graphic), typeof(UI.Image) },
            { typeof(UI.MaskableGraphic), typeof(UI.Image) }, { typeof(UI.Selectable), typeof(UI.Button) },
            { typeof(Behaviour), null }, { typeof(MonoBehaviour), null },
        };

        /// <summary>AUTO-CREATE: adds a missing component of this assembly (the implementing class for an
        /// interface); never a project script.</summary>
        internal static Component AutoAdd(GameObject g, Type t)
        {
            if (t.Assembly != typeof(Engine).Assembly) return null;
            if (!concrete.TryGetValue(t, out var c))
                concrete[t] = c = !t.IsAbstract && !t.IsInterface ? t
                    : typeof(Engine).Assembly.GetTypes().Where(x => !x.IsAbstract && t.IsAssignableFrom(x)).OrderBy(x => x.Name).FirstOrDefault();
            return c != null && typeof(Component).IsAssignableFrom(c) ? g.AddComponent(c) : null;
        }

        // ---- Destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj) destroyQueue.Add((obj, Time.time + delay));
        }

        static void FlushDestroy(bool all)
        {
            while (true)
            {
                var due = destroyQueue.Where(d => all || d.due <= Time.time).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => due.Contains(d));
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                bool active = g.activeInHierarchy;
                g.rt.Siblings.Remove(g.rt);
                g.rt.m_parent = null;
                Kill(g, active);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not allowed (" + o.name + ")");
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                KillComponent(c, c.gameObject.activeInHierarchy);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject g, bool active)
        {
            foreach (var t in g.rt.children.ToArray()) Kill(t.gameObject, active && t.gameObject.m_active);
            foreach (var c in g.components.ToArray()) KillComponent(c, active);
            g.destroyed = true;
        }

        static void KillComponent(Component c, bool active)
        {
            if (c is MonoBehaviour b && !b.destroyed)
            {
                StopCoroutines(b, x => true);
                if (active && b.awoken && b.m_enabled) Call(b, M(b).OnDisable);
                if (b.awoken) Call(b, M(b).OnDestroy);
            }
            c.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            var comps = new List<Component>();
            var g = CloneTree(src, map, comps);
            g.name = src.name + "(Clone)";
            foreach (var c in comps) CopyFields(c, (Component)map[c], map);
            if (parent != null) { g.rt.m_parent = parent; parent.children.Add(g.rt); }
            else { roots.Add(g.rt); g.rt.position = src.rt.position; }
            if (place) { g.rt.position = pos; g.rt.rotation = rot; }
            if (g.activeInHierarchy) Walk(g, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map, List<Component> comps)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, m_active = s.m_active };
            g.rt.CopyFrom(s.rt);
            map[s] = g;
            map[s.rt] = g.rt;
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.gameObject = g;
                g.components.Add(d);
                map[c] = d;
                comps.Add(c);
                if (d is MonoBehaviour b) behaviours.Add(b);
            }
            foreach (var ch in s.rt.children)
            {
                var cg = CloneTree(ch.gameObject, map, comps);
                cg.rt.m_parent = g.rt;
                g.rt.children.Add(cg.rt);
            }
            return g;
        }

        /// <summary>Copies every field up the class chain; references into the copied hierarchy point to the
        /// copies. Events and collections other than arrays and lists keep the new component's own (fresh) value.</summary>
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Behaviour sb) ((Behaviour)d).m_enabled = sb.m_enabled;
            // Unity's Instantiate copies only serialized fields and leaves other private fields at
            // their initial values. This loop instead copies every instance field, private ones
            // included, of each class from the script type down to the engine base classes.
            for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(s);
                    // A UnityEvent is never copied here, so the clone keeps the empty event its
                    // own initializer made. Unity copies the persistent listeners that a
                    // serialized UnityEvent holds.
                    if (v is UnityEventBase || (v is IEnumerable && !(v is string) && !(v is IList))) continue;
                    f.SetValue(d, CopyValue(v, map));
                }
            d.OnCloned();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a when a.Rank == 1:
                    var na = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
                default: return v;
            }
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines)
                if (!c.done && ReferenceEquals(c.owner, owner) && which(c)) c.done = true;
        }

        /// <summary>Runs the coroutine up to its next yield; a yielded enumerator runs as a child first.</summary>
        static void Step(Coroutine c)
        {
            c.frame = frameCount;
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (var waiter in coroutines.Where(x => x.wait == c).ToArray()) // a parent waiting on it goes on
                        if (Alive(waiter)) Step(waiter);
                    return;
                }
                if (top.Current is IEnumerator child) { c.stack.Push(child); continue; }
                c.wait = top.Current;
                if (c.wait is WaitForSeconds w) c.due = Time.time + w.seconds;
                return;
            }
        }

        static bool Alive(Coroutine c)
        {
            if (!c.done && (c.owner == null || !c.owner.gameObject.activeInHierarchy)) c.done = true;
            return !c.done;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.time >= c.due;
                case Coroutine k: return k.done;
                case CustomYieldInstruction y:
                    try { return !y.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); c.done = true; return false; }
                default: return true;
            }
        }

        static void ResumeCoroutines()
        {
            coroutines.RemoveAll(c => c.done);
            foreach (var c in coroutines.ToArray())
                if (Alive(c) && c.frame != frameCount && Ready(c)) Step(c);
        }

        static void ResumeEndOfFrame()
        {
            foreach (var c in coroutines.Where(x => x.wait is WaitForEndOfFrame).ToArray())
                if (Alive(c) && c.wait is WaitForEndOfFrame) Step(c);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        static void RunInvokes()
        {
            var due = invokes.Where(i => i.due <= Time.time).ToList();
            invokes.RemoveAll(i => due.Contains(i));
            foreach (var (owner, method, _) in due)
            {
                if (owner == null) continue;
                var m = FindMethod(owner.GetType(), method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                else Call(owner, m);
            }
        }

        // ---- one frame ----
        static void RunFrame()
        {
            frameCount++;
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastTime);
            Time.time = (float)now;
            lastTime = now;
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Call(b, M(b).Start) is IEnumerator e && b.isActiveAndEnabled) b.StartCoroutine(e);
                }
            // FixedUpdate and LateUpdate are never called here, so only Start and Update run.
            // Unity calls both on scripts that define them.
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled && M(b).Update != null) Call(b, M(b).Update);
            ResumeCoroutines();
            RunInvokes();
            ResumeEndOfFrame();
            FlushDestroy(false);
            Input.Clear();
        }

        static void ResetLoop()
        {
            FlushDestroy(true);
            foreach (var r in roots.ToArray()) DestroyNow(r.gameObject);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            clock.Restart();
            lastTime = 0;
            frameCount = 0;
            Time.time = Time.deltaTime = 0;
        }
    }
}
