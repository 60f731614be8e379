// Stand-in for Unity's player loop: lifecycle messages, coroutines, Invoke, Destroy, Instantiate and the
// serializer's defaults. Internal; the host drives it through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, atEndOfFrame;
        internal Coroutine waitingFor;
        internal int resumeFrame;
        internal double resumeTime;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(double at, Action action)> timers = new List<(double, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        internal static int frameCount;
        internal static double time, fixedTime, unscaledTime;
        internal static float deltaTime, unscaledDeltaTime, timeScale = 1f;
        static bool inFrame, pastEndOfFrame;
        const double Epsilon = 1e-6;

        internal static void Clear()
        {
            foreach (Component c in components) { c.destroyed = true; }
            foreach (GameObject g in objects) { g.destroyed = true; }
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            timers.Clear();
            frameCount = 0;
            time = fixedTime = unscaledTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
        }

        /// <summary>One frame: Start, fixed steps with physics, Update, agents, Invoke and coroutines, LateUpdate, end of frame.</summary>
        internal static void Frame(float dt)
        {
            frameCount++;
            inFrame = true;
            pastEndOfFrame = false;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            Input.NextFrame();
            SceneManagement.SceneManager.FinishLoads();

            foreach (MonoBehaviour b in Live())
            {
                if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            }

            // This stub runs fixed steps until caught up, however long the frame; Unity caps the
            // catch-up per frame with Time.maximumDeltaTime.
            while (fixedTime + Time.fixedDeltaTime <= time + Epsilon)
            {
                fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Simulate();
            }

            Broadcast("Update");
            foreach (AI.NavMeshAgent agent in components.OfType<AI.NavMeshAgent>().Where(a => a.isActiveAndEnabled).ToList()) { agent.Move(deltaTime); }

            foreach (var timer in timers.Where(t => time + Epsilon >= t.at).ToList())
            {
                timers.Remove(timer);
                timer.action();
            }
            foreach (Coroutine c in coroutines.Where(c => !c.atEndOfFrame && frameCount >= c.resumeFrame && time + Epsilon >= c.resumeTime && (c.waitingFor == null || c.waitingFor.done)).ToList()) { Advance(c); }

            Broadcast("LateUpdate");

            pastEndOfFrame = true;
            foreach (Coroutine c in coroutines.Where(c => c.atEndOfFrame && frameCount >= c.resumeFrame).ToList()) { Advance(c); }
            foreach (Object o in destroyQueue.ToList()) { DestroyNow(o); }
            destroyQueue.Clear();
            inFrame = false;
        }

        static List<MonoBehaviour> Live() => components.OfType<MonoBehaviour>().Where(b => b.awoken && b.isActiveAndEnabled).ToList();

        /// <summary>To each started behaviour that is still active and enabled when its turn comes.</summary>
        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (b.started && b.isActiveAndEnabled) { Send(b, message); }
            }
        }

        internal static void After(float seconds, Action action) => timers.Add((time + seconds, action));

        #region Messages and lifecycle

        /// <summary>Calls a message method of any visibility by name, as Unity does; an exception is logged.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            if (target.destroyed) { return; }
            var key = (target.GetType(), message, args.Length);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = target.GetType(); method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }

            // A message that returns IEnumerator, such as a coroutine Start, is only called in
            // this stub, so its body never runs; Unity runs it as a coroutine.
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void SendAll(GameObject target, string message, object arg)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList()) { Send(b, message, arg); }
        }

        /// <summary>Awake once, then OnEnable when the behaviour is enabled.</summary>
        internal static void Enable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enableSent && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Disable(Component c)
        {
            if (!c.enableSent) { return; }
            c.enableSent = false;
            Send(c, "OnDisable");
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(child => Subtree(child.gameObject)));

        /// <summary>Runs a change of activity or parent, then wakes what became active and disables what went inactive.</summary>
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var wasActive = Subtree(root).Where(g => g.activeInHierarchy).ToHashSet();
            change();
            foreach (GameObject g in Subtree(root).ToList())
            {
                if (g.activeInHierarchy && !wasActive.Contains(g))
                {
                    foreach (Component c in g.components.ToList()) { if (g.activeInHierarchy) { Enable(c); } }
                }
                else if (!g.activeInHierarchy && wasActive.Contains(g))
                {
                    foreach (Component c in g.components.ToList()) { Disable(c); }
                    StopCoroutines(co => co.owner.gameObject == g);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) { return; }
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) { DestroyNow(child.gameObject); }
                foreach (Component c in g.components.ToList()) { DestroyNow(c); }
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                Disable(c);
                StopCoroutines(co => co.owner == c);
                if (c.awoken) { Send(c, "OnDestroy"); }
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            o.destroyed = true;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Advance(Coroutine c)
        {
            if (c.done) { return; }
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }

            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }

            object wait = c.routine.Current;
            c.atEndOfFrame = wait is WaitForEndOfFrame;
            c.waitingFor = wait as Coroutine;
            c.resumeFrame = c.atEndOfFrame && inFrame && !pastEndOfFrame ? frameCount : frameCount + 1;
            c.resumeTime = wait is WaitForSeconds w ? time + w.seconds : 0;
        }

        #endregion

        #region Serializer

        /// <summary>As Unity's serializer: null serialized strings, arrays, lists and [Serializable] classes get values.</summary>
        internal static void SerializedDefaults(object target, int depth)
        {
            if (depth > 7) { return; }
            for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsInitOnly) { continue; }
                    object value = field.GetValue(target);
                    object filled = SerializedValue(field.FieldType, value, depth);
                    // A struct is filled in its boxed copy, so it is always written back.
                    if (!ReferenceEquals(filled, value) || field.FieldType.IsValueType) { field.SetValue(target, filled); }
                }
            }
        }

        static object SerializedValue(Type type, object value, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum) { return value; }
            if (value == null)
            {
                if (type == typeof(string)) { return ""; }
                if (type.IsArray) { return Array.CreateInstance(type.GetElementType(), 0); }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) { return Activator.CreateInstance(type); }
                if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(type);
                    SerializedDefaults(value, depth + 1);
                }
                return value;
            }
            if (type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false))
            {
                SerializedDefaults(value, depth + 1);
            }
            return value;
        }

        #endregion

        #region Instantiate

        /// <summary>Copies a GameObject (or a component's GameObject) with its children and field values; references inside the copy point into it.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, parent, map);
            copy.name = source.name + "(Clone)";
            if (parent == null)
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }

            // This stub copies every field, serialized or not, and arrays only shallowly;
            // references inside arrays and lists keep pointing into the source. Unity's
            // Instantiate copies serialized fields only and remaps references inside arrays and
            // lists too.
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        if (value is Object o && map.TryGetValue(o, out Object mapped)) { value = mapped; }
                        else if (value is Array array) { value = array.Clone(); }
                        field.SetValue(pair.Value, value);
                    }
                }
            }

            if (copy.activeInHierarchy)
            {
                foreach (GameObject g in Subtree(copy).Where(g => g.activeInHierarchy).ToList())
                {
                    foreach (Component c in g.components.ToList()) { Enable(c); }
                }
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.SetActiveSilently(false);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children) { CopyTree(child.gameObject, copy.transform, map); }
            copy.SetActiveSilently(source.activeSelf);
            return copy;
        }

        #endregion
    }
}
