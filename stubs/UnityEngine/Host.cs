// Plain stand-in for the Unity engine's player loop: the host's entry points (scenes, prefabs, frames, reset).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>(); // in loaded scenes, creation order
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> deferred; // set while a scene builder runs
        static SceneData buildingScene;
        static bool buildingPrefab;

        internal readonly record struct Invocation(MonoBehaviour target, string method, float time, int frame);

        public static event Action FrameStarted, AfterStart, AfterUpdate, Tick, AfterLateUpdate, Resetting;

        // No scene files: the builder creates the scene's objects (buildIndex -1: not in the build).
        public static void RegisterScene(string name, int buildIndex, Action build) =>
            SceneManager.registered[name] = new SceneData { name = name, buildIndex = buildIndex, build = build };

        // The builder's objects belong to no scene, get no messages and are never found.
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            bool outer = buildingPrefab;
            buildingPrefab = true;
            try
            {
                return build();
            }
            finally
            {
                buildingPrefab = outer;
            }
        }

        public static void Post(Action action) => posted.Enqueue(action);

        public static void Message(GameObject go, string method, object arg)
        {
            if (Object.Alive(go))
                Send(go, method, arg, true);
        }

        public static void Frame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            // Not clamped: Unity limits deltaTime to Time.maximumDeltaTime, but here one long
            // frame adds its whole length to Time.time.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            FrameStarted?.Invoke();
            SceneManager.ProcessRequests();
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour b in Behaviours())
                    if (!b.destroyed && b.onEnabled && !b.started)
                    {
                        b.started = again = true;
                        Call(b, "Start", null, false);
                    }
            }
            AfterStart?.Invoke();
            // No FixedUpdate pass runs here, while Unity calls FixedUpdate on its fixed timestep
            // ahead of Update.
            Broadcast("Update");
            AfterUpdate?.Invoke();
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame != Time.frameCount && (c.wait == null || c.wait()))
                    c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (Invocation i in invokes.ToArray())
                if (i.time <= Time.time && (i.frame != Time.frameCount || i.time < Time.time))
                {
                    invokes.Remove(i);
                    if (Object.Alive(i.target))
                        Call(i.target, i.method, null, false);
                }
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            Tick?.Invoke();
            Broadcast("LateUpdate");
            AfterLateUpdate?.Invoke();
            // Called once per frame here, whereas Unity calls OnGUI several times per frame, once
            // per GUI event such as layout and repaint.
            Broadcast("OnGUI");
            while (pendingDestroy.Count > 0)
            {
                Object[] due = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in due)
                    DestroyNow(o);
            }
        }

        // Drops every scene, object and pending callback without messages, then resets the game's statics.
        public static void EnterPlayMode()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                    c.destroyed = true;
            }
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            posted.Clear();
            deferred = null;
            buildingScene = null;
            buildingPrefab = false;
            SceneManager.Reset();
            Time.Reset();
            Random.Reset();
            Application.openedUrls.Clear();
            Resetting?.Invoke();
            ResetStatics();
        }

        // Zeroes the static fields of "Assembly-CSharp" (closed generic types included), then re-runs the type initializers.
        static void ResetStatics()
        {
            Assembly game = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a.GetName().Name == "Assembly-CSharp")
                    game = a;
            if (game == null)
                return;
            Type[] types;
            try
            {
                types = game.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = Array.FindAll(e.Types, t => t != null);
            }
            var all = new List<Type>();
            var seen = new HashSet<Type>();
            void Use(Type t)
            {
                while (t != null && (t.IsArray || t.IsByRef || t.IsPointer))
                    t = t.GetElementType();
                if (t == null || !t.IsConstructedGenericType)
                    return;
                foreach (Type arg in t.GetGenericArguments())
                    Use(arg);
                if (t.Assembly == game && !t.ContainsGenericParameters && seen.Add(t))
                    all.Add(t);
            }
            const BindingFlags every = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in types)
            {
                if (!t.IsGenericTypeDefinition && !t.Name.StartsWith("<") && seen.Add(t))
                    all.Add(t);
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                    Use(b);
                foreach (Type i in t.GetInterfaces())
                    Use(i);
                foreach (FieldInfo f in t.GetFields(every))
                    Use(f.FieldType);
                foreach (MethodInfo m in t.GetMethods(every))
                {
                    Use(m.ReturnType);
                    foreach (ParameterInfo p in m.GetParameters())
                        Use(p.ParameterType);
                }
            }
            foreach (Type t in all)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            foreach (Type t in all)
            {
                if (t.TypeInitializer == null)
                    continue;
                // TypeInitializer.Invoke does not run an initialized type's .cctor again; a call from IL does.
                var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, t.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                try
                {
                    rerun.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        // ---- objects and scenes ----

        internal static bool Deferring => deferred != null && !buildingPrefab;

        // Where `new GameObject()` goes: the scene being built, no scene for a prefab, else the active scene.
        internal static SceneData NewObjectScene() => buildingPrefab ? null : buildingScene ?? SceneManager.ActiveOrUntitled();

        internal static void Defer(Component c)
        {
            c.deferred = true;
            deferred.Add(c);
        }

        // Runs a scene's builder; then Awake and OnEnable per behaviour in creation order.
        internal static void BuildScene(SceneData s)
        {
            deferred = new List<Component>();
            buildingScene = s;
            List<Component> created = deferred;
            try
            {
                s.build?.Invoke();
            }
            finally
            {
                deferred = null;
                buildingScene = null;
            }
            foreach (Component c in created)
            {
                c.deferred = false;
                c.Refresh();
            }
        }

        // Moves a hierarchy into a scene (null: out of every scene); objects joining get their messages.
        internal static void SetScene(GameObject root, SceneData s)
        {
            foreach (GameObject g in Tree(root))
            {
                if (g.sceneData == null && s != null)
                {
                    objects.Add(g);
                    if (Deferring)
                        foreach (Component c in g.components)
                            Defer(c);
                }
                else if (g.sceneData != null && s == null)
                    objects.Remove(g);
                g.sceneData = s;
            }
            RefreshTree(root);
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (GameObject g in Tree(root))
                foreach (Component c in g.components.ToArray())
                    c.Refresh();
        }

        // The object and its descendants, depth first.
        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform t in list[i].transform.children)
                    list.Add(t.go);
            return list;
        }

        internal static IEnumerable<Component> FindAll(Type type)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.sceneData.loaded && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (!c.destroyed && type.IsInstanceOfType(c))
                            yield return c;
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o))
                return;
            if (o is GameObject go)
            {
                List<GameObject> tree = Tree(go);
                foreach (GameObject g in tree)
                    g.dying = true;
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        c.Refresh();
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                            Call(b, "OnDestroy", null, false);
                // As in Unity, the object leaves its parent only after OnDisable and OnDestroy.
                go.transform.Link(null);
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        c.Sync();
                    }
                }
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.onEnabled)
                    {
                        b.onEnabled = false;
                        Call(b, "OnDisable", null, false);
                    }
                    if (b.awoken)
                        Call(b, "OnDestroy", null, false);
                    StopCoroutines(b);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
                c.Sync();
            }
            else
                o.destroyed = true;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (!Object.Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object copy = (Object)Serial.New(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneRaw(src, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null)
                t.Link(parent);
            if (setPose)
            {
                t.position = pos;
                t.rotation = rot;
            }
            else if (parent == null && src.transform.parentT != null)
            {
                t.position = src.transform.position;
                t.rotation = src.transform.rotation;
            }
            SetScene(root, parent != null ? parent.go.sceneData : NewObjectScene());
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneRaw(GameObject g, Dictionary<object, object> map)
        {
            var copy = new GameObject(g.name, true) { tag = g.tag, layer = g.layer, active = g.active };
            map[g] = copy;
            foreach (Component c in g.components)
            {
                if (c.destroyed)
                    continue;
                var n = (Component)Serial.New(c.GetType());
                if (c is Transform t)
                {
                    var nt = (Transform)n;
                    nt.lp = t.lp;
                    nt.lr = t.lr;
                    nt.ls = t.ls;
                }
                if (c is Behaviour b)
                    ((Behaviour)n).isEnabled = b.isEnabled;
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in g.transform.children)
                CloneRaw(child.go, map).transform.Link(copy.transform);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serial.Fields(from.GetType(), true))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // Objects of the copied hierarchy are remapped, other objects shared; arrays, lists and
        // [Serializable] values are copied.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string)
                return v;
            // Unity's Instantiate copies no delegate or event fields, since its serializer skips
            // delegates; here a delegate that reaches this point is kept, and any target inside
            // the copied hierarchy is rebound to its copy.
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate x in d.GetInvocationList())
                    result = Delegate.Combine(result, x.Target != null && map.TryGetValue(x.Target, out object target)
                        ? Delegate.CreateDelegate(x.GetType(), target, x.Method) : x);
                return result;
            }
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (Serial.ElementType(t) != null)
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                    l.Add(CopyValue(e, map));
                return l;
            }
            if (!Serial.IsSerializable(t) || (t.IsValueType && t.Assembly == typeof(Host).Assembly))
                return v;
            // Through the map, a [Serializable] class instance reached from two fields stays one
            // shared instance in the copy; Unity's serializer, without SerializeReference, writes
            // each field separately and so gives two distinct copies.
            if (map.TryGetValue(v, out object done))
                return done;
            object copy = Serial.New(t);
            if (!t.IsValueType)
                map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }

        // ---- messages, coroutines ----

        // The most derived method of that name on the object's own types, private included.
        static MethodInfo Find(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo m))
                    return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        {
                            m = x;
                            break;
                        }
                return methods[(type, name)] = m;
            }
        }

        // Calls the message if the object has it (an IEnumerator result runs as a coroutine).
        internal static bool Call(Object target, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (!hasArg || (arg == null ? pt.IsValueType : !pt.IsInstanceOfType(arg)))
                    return false;
                args = new[] { arg };
            }
            try
            {
                // Any message whose method returns IEnumerator starts a coroutine here, whereas
                // Unity does this for Start and some event messages but reports an error for an
                // Update declared as a coroutine.
                if (m.Invoke(target, args) is IEnumerator e && target is MonoBehaviour b && b.go.Live)
                    StartCoroutine(b, e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
            return true;
        }

        internal static bool Send(GameObject go, string name, object arg, bool hasArg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                    received |= Call(b, name, arg, hasArg);
            return received;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
                foreach (Component c in g.components)
                    if (c is MonoBehaviour b)
                        list.Add(b);
            return list;
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!b.destroyed && b.started && b.onEnabled)
                    Call(b, name, null, false);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner)
                    c.done = true;
        }
    }
}
