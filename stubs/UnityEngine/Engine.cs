// Stand-in for the Unity engine (UnityEngine): the runtime that Unity itself would be. It keeps the objects,
// sends the messages by reflection (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy, OnGUI), runs the coroutines, clones hierarchies and applies the serializer's defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What a coroutine can wait on besides the engine's own yield instructions (WWW, AsyncOperation).</summary>
    internal interface IPending { bool Done { get; } }

    internal static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        private static List<GameObject> objects = new List<GameObject>();
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static List<(Object target, float time)> timedDestroys = new List<(Object, float)>();
        private static List<Object> pendingDestroys = new List<Object>();
        internal static SceneData building;
        internal static bool endOfFrame;
        internal static bool quitRequested;

        internal static void Reset()
        {
            objects = new List<GameObject>();
            coroutines = new List<Coroutine>();
            timedDestroys = new List<(Object, float)>();
            pendingDestroys = new List<Object>();
            building = null;
            quitRequested = false;
            endOfFrame = false;
        }

        internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }

        internal static void Register(GameObject go)
        {
            go.sceneData = building ?? SceneManager.ActiveSceneData;
            objects.Add(go);
        }

        #region Messages
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) { return found; }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(Members).FirstOrDefault(m => m.Name == name && !m.IsAbstract && m.GetParameters().Length <= 1);
                if (found != null) { break; }
            }
            messages[(type, name)] = found;
            return found;
        }

        internal static object Send(Component c, string name, params object[] args)
        {
            MethodInfo method = FindMessage(c.GetType(), name);
            if (method == null) { return null; }
            try
            {
                object result = method.Invoke(c, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) { StartCoroutine(mb, routine); }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static IEnumerable<Component> Live(Func<Component, bool> which)
        {
            return objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed && which(c));
        }

        internal static void Broadcast(string name)
        {
            foreach (Component c in Live(c => c.started && c is Behaviour))
            {
                if (((Behaviour)c).isActiveAndEnabled) { Send(c, name); }
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                Component[] waiting = Live(c => c is MonoBehaviour && c.awoken && !c.started).ToArray();
                if (waiting.Length == 0) { return; }
                foreach (Component c in waiting)
                {
                    if (!c.started && !c.destroyed && ((Behaviour)c).isActiveAndEnabled)
                    {
                        c.started = true;
                        Send(c, "Start");
                    }
                }
            }
        }
        #endregion

        #region Lifecycle
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) { return go.transform; }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            ApplySerializerDefaults(c, 0);
            go.components.Add(c);
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in require.Types)
                {
                    if (go.GetComponent(needed) == null && !needed.IsAbstract) { AddComponent(go, needed); }
                }
            }
            if (building == null && go.activeInHierarchy) { Wake(c); }
            return c;
        }

        private static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.isEnabled && !c.enableSent && !c.destroyed && c.owner.activeInHierarchy)
            {
                c.enableSent = true;
                Send(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (c.enableSent)
            {
                c.enableSent = false;
                Send(c, "OnDisable");
            }
        }

        /// <summary>Wakes or puts to sleep the hierarchy under go after its active state in the hierarchy changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (building != null || now == wasActive) { return; }
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
            {
                if (now && t.gameObject.activeInHierarchy)
                {
                    foreach (Component c in t.gameObject.components.ToArray()) { Wake(c); }
                }
                else if (!now)
                {
                    foreach (Component c in t.gameObject.components.ToArray()) { Sleep(c); }
                    StopCoroutinesOf(t.gameObject);
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.active == value) { return; }
            bool was = go.activeInHierarchy;
            go.active = value;
            ActiveChanged(go, was);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.isEnabled == value) { return; }
            b.isEnabled = value;
            if (building != null || b.owner == null || !b.owner.activeInHierarchy) { return; }
            if (value) { Wake(b); } else { Sleep(b); }
        }

        /// <summary>Activates every root of a freshly built scene, as Unity does once a scene is loaded.</summary>
        internal static void Awaken(IEnumerable<GameObject> roots)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (root.activeInHierarchy) { ActiveChanged(root, false); }
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (ReferenceEquals(target, null)) { return; }
            if (delay > 0f) { timedDestroys.Add((target, Time.time + delay)); }
            else if (!pendingDestroys.Contains(target)) { pendingDestroys.Add(target); }
        }

        internal static void DestroyNow(Object target)
        {
            if (ReferenceEquals(target, null) || target.destroyed) { return; }
            if (target is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
                {
                    foreach (Component c in t.gameObject.components.ToArray()) { DestroyComponent(c); }
                    StopCoroutinesOf(t.gameObject);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                if (go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
            }
            else if (target is Component component)
            {
                // Destroying a Transform here destroys its whole GameObject and hierarchy; Unity
                // refuses to destroy a Transform component and logs an error asking for the
                // GameObject to be destroyed instead.
                if (component is Transform) { DestroyNow(component.gameObject); return; }
                DestroyComponent(component);
                component.owner.components.Remove(component);
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) { return; }
            Sleep(c);
            if (c.awoken) { Send(c, "OnDestroy"); }
            if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); }
            c.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) { go.transform.root.gameObject.sceneData = SceneManager.DontDestroyData; }
        }
        #endregion

        #region Frame
        /// <summary>One frame of 1/60 s: starts, fixed steps, Update, coroutines, LateUpdate, end of frame, destroys and scene loads.</summary>
        internal static void Frame()
        {
            // Requests answer within the frame they are waited on, so a run does not hang on the machine's speed.
            while (WWW.InFlight > 0) { System.Threading.Thread.Sleep(1); }
            Time.Advance();
            Input.NextFrame();
            endOfFrame = false;
            RunStarts();
            Time.fixedAccumulator += Time.deltaTime;
            while (Time.fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines();
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here. Unity calls OnGUI several times per frame: at
            // least once for layout and once for repaint, plus once for each input event.
            Broadcast("OnGUI");
            endOfFrame = true;
            ResumeCoroutines();
            endOfFrame = false;
            foreach (var timed in timedDestroys.Where(d => d.time <= Time.time).ToArray())
            {
                timedDestroys.Remove(timed);
                Destroy(timed.target, 0f);
            }
            while (pendingDestroys.Count > 0)
            {
                Object target = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(target);
            }
            SceneManager.CompletePendingLoads();
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { return null; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    break;
                }
                if (co.done) { return; }
                if (!moved) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = current;
                co.waitFrame = Time.frameCount + (endOfFrame ? 1 : 0);
                if (current is WaitForSeconds wait) { co.waitUntil = Time.time + wait.seconds; }
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        private static bool Ready(Coroutine co)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) { return endOfFrame && Time.frameCount >= co.waitFrame; }
            if (endOfFrame) { return false; }
            if (w is WaitForSeconds) { return Time.time >= co.waitUntil; }
            if (w is Coroutine other) { return other.done; }
            if (w is IPending pending) { return pending.Done; }
            return Time.frameCount > co.waitFrame;
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co)) { Step(co); }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        private static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner.owner == go).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        #endregion

        #region Serializer
        private static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        /// <summary>The fields Unity's serializer keeps: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out FieldInfo[] found)) { return found; }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                fields.AddRange(t.GetFields(Members).Where(f => !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || IsEngineType(t))
                    && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            }
            return serialized[type] = fields.ToArray();
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>Unity's serializer never leaves a serialized string, list, array or [Serializable] class null.</summary>
        internal static void ApplySerializerDefaults(object target, int depth)
        {
            // Nesting of [Serializable] classes stops below depth 7 here, so deeper fields stay
            // null. Unity's serializer goes on to its own depth limit of 10. This limit is also
            // what ends the recursion for a class that holds a field of its own type.
            if (depth > 7) { return; }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) { continue; }
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) { value = ""; }
                else if (t.IsArray) { value = Array.CreateInstance(t.GetElementType(), 0); }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { value = Activator.CreateInstance(t); }
                else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    ApplySerializerDefaults(value, depth + 1);
                }
                if (value != null) { f.SetValue(target, value); }
            }
        }

        /// <summary>
        /// Fills each serialized component or GameObject reference that the scene table left empty with the
        /// scene's only component of that type, else with a blank placeholder object carrying it.
        /// </summary>
        internal static void FillReferences(SceneData scene)
        {
            GameObject holder = null;
            Queue<Component> work = new Queue<Component>(objects.Where(g => g.transform.root.gameObject.sceneData == scene).SelectMany(g => g.components));
            while (work.Count > 0)
            {
                Component c = work.Dequeue();
                if (IsEngineType(c.GetType())) { continue; }
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    Type t = f.FieldType;
                    // Unity never fills an unassigned reference: it stays null, and using it
                    // throws UnassignedReferenceException. Here a reference that is already set,
                    // even to a destroyed object, is kept. A null GameObject, Transform or
                    // non-abstract component field is filled instead.
                    if (f.GetValue(c) is Object o && !ReferenceEquals(o, null)) { continue; }
                    if (t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t))
                    {
                        // every object has a transform: a transform reference gets an object of its own
                        GameObject placeholder = new GameObject(f.Name);
                        placeholder.transform.SetParent(Holder(ref holder), false);
                        f.SetValue(c, t == typeof(GameObject) ? (object)placeholder : placeholder.transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        Component[] found = objects.Where(g => g.transform.root.gameObject.sceneData == scene)
                            .SelectMany(g => g.components).Where(x => t.IsInstanceOfType(x)).Take(2).ToArray();
                        Component existing = found.Length == 1 ? found[0] : null;
                        if (existing == null)
                        {
                            GameObject placeholder = new GameObject(f.Name);
                            placeholder.transform.SetParent(Holder(ref holder), false);
                            existing = placeholder.AddComponent(t);
                            foreach (Component added in placeholder.components) { work.Enqueue(added); }
                        }
                        f.SetValue(c, existing);
                    }
                }
            }
        }
        /// <summary>The scene's hidden root that keeps its placeholders, unloaded with it.</summary>
        private static Transform Holder(ref GameObject holder)
        {
            if (holder == null) { holder = new GameObject("(placeholders)") { hidden = true }; }
            return holder.transform;
        }
        #endregion

        #region Instantiate
        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            SceneData saved = building;
            building = SceneManager.ActiveSceneData;
            GameObject clone = CloneObjects(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform)) { CopyFields(from, pair.Value, map); }
            }
            building = saved;
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            if (parent == null) { clone.sceneData = building ?? SceneManager.ActiveSceneData; }
            if (building == null && clone.activeInHierarchy) { ActiveChanged(clone, false); }
            return original is Component ? map[original] : clone;
        }

        private static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.active = source.active;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                if (c is Behaviour b) { ((Behaviour)copy).isEnabled = b.isEnabled; }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                GameObject childCopy = CloneObjects(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map));
            }
        }

        private static object CloneValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null || value is string) { return value; }
            if (value is Object o) { return map.TryGetValue(o, out Object mapped) ? mapped : o; }
            if (value is Events.UnityEvent unityEvent) { return unityEvent.CloneFor(map); }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { copy.SetValue(CloneValue(array.GetValue(i), null, map), i); }
                return copy;
            }
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) { copy.Add(CloneValue(item, null, map)); }
                return copy;
            }
            if (IsSerializableClass(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map);
                return copy;
            }
            // A value of any other type, such as a Dictionary or a class without [Serializable],
            // is handed over as the same reference, so the original and the clone share it. Unity
            // does not serialize such fields, so its clone keeps the value its own initializer
            // gave.
            return value;
        }
        #endregion
    }
}
