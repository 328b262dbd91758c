// Stand-in for the Unity engine: the player loop that the host drives. It holds the scenes and
// their builders, sends the lifecycle messages, runs coroutines and Invoke, destroys objects and
// clones them for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public int handle;
            public bool isLoaded = true;
        }

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat;
        }

        sealed class LoadRequest
        {
            public string name;
            public LoadSceneMode mode;
        }

        static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", handle = -1 };
        internal static SceneData activeScene;
        static SceneData building;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> pendingObjects = new List<GameObject>();
        static readonly List<Component> pendingComponents = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<LoadRequest> loadQueue = new List<LoadRequest>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static int nextSceneHandle;
        internal static float levelLoadTime;

        /// <summary>Raised at the very end of each frame, after the deferred destroys.</summary>
        internal static event Action frameEnded;

        // ---- host-facing ----

        public static void RegisterScene(string name, Action builder)
        {
            if (!builders.ContainsKey(name)) sceneNames.Add(name);
            builders[name] = builder;
        }

        /// <summary>Makes a prefab: a GameObject outside any scene that never gets lifecycle calls.
        /// Children are parented to it before their components are added.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isPrefabRoot = true;
            go.sceneData = null;
            pendingObjects.Remove(go);
            return go;
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // Any dt is used as given; Unity clamps deltaTime to Time.maximumDeltaTime, so a long
            // host step here yields a larger deltaTime than Unity would.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;

            ProcessLoads();
            ProcessDestroys();
            foreach (Behaviour b in LiveBehaviours())
                if (b.awoken && !b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (Behaviour b in LiveBehaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in LiveBehaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
            frameEnded?.Invoke();
            Input.EndFrame();
        }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationQuit to every live behaviour.</summary>
        public static void SendMessageToAll(string message, params object[] args)
        {
            foreach (Behaviour b in LiveBehaviours()) if (!b.destroyed) Call(b, message, args);
        }

        /// <summary>Destroys every object and forgets scenes, their listeners, queues and time (for tests).</summary>
        public static void Reset()
        {
            DestroyAll();
            objects.Clear(); pendingObjects.Clear(); pendingComponents.Clear();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); loadQueue.Clear();
            loadedScenes.Clear(); sceneNames.Clear(); builders.Clear();
            activeScene = null; building = null;
            SceneManager.ClearListeners();
            Time.time = 0f; Time.unscaledTime = 0f; Time.realtimeSinceStartup = 0f;
            Time.deltaTime = 0f; Time.timeScale = 1f; levelLoadTime = 0f;
            AudioListener.volume = 1f; Application.quitRequested = false;
        }

        /// <summary>Destroys every object at once, as Unity does when the program ends.</summary>
        public static void DestroyAll()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
        }

        // ---- objects and lifecycle ----

        internal static SceneData NewObjectScene()
        {
            if (building != null) return building;
            if (activeScene == null)
            {
                activeScene = new SceneData { name = "Untitled", handle = ++nextSceneHandle };
                loadedScenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building != null) pendingObjects.Add(go);
        }

        static bool IsLive(GameObject go)
        {
            return go != null && !go.destroyed && !go.IsPrefabPart && !pendingObjects.Contains(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (IsLive(go)) yield return go;
        }

        internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Behaviour b && !b.destroyed) list.Add(b);
            return list;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in objects)
            {
                if (go.transform == t) return i;
                if (go.transform.parentTransform == null && go.sceneData == t.gameObject.sceneData) i++;
            }
            return i;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (building != null || pendingObjects.Contains(c.gameObject)) { pendingComponents.Add(c); return; }
            if (c is Behaviour b && IsLive(c.gameObject) && c.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        static void AwakeAndEnable(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.destroyed && !b.enableCalled && b.isActiveAndEnabled)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.awoken || !IsLive(b.gameObject)) return;
            if (b.isActiveAndEnabled) AwakeAndEnable(b); else Disable(b);
        }

        internal static void OnActiveChanged(GameObject go, bool nowActive) { Refresh(go); }
        internal static void OnParentChanged(GameObject go) { if (IsLive(go)) Refresh(go); }

        /// <summary>Brings every behaviour under go in line with its activeInHierarchy.</summary>
        static void Refresh(GameObject go)
        {
            if (!IsLive(go)) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (active) AwakeAndEnable(b);
                else
                {
                    Disable(b);
                    if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + ":" + name + ":" + parameterCount;
            if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameterCount) { found = m; break; }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        static void Call(Behaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args == null ? 0 : args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, args != null && args.Length == 0 ? null : args);
                // Any message method that returns an IEnumerator is run as a coroutine here,
                // including Awake or Update; Unity does this for Start and a few event messages
                // only.
                if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                if (entry.Key) DestroyNow(entry.Key);
            }
        }

        /// <summary>
        /// Prefab objects from CreatePrefab are destroyed like any other here; Unity refuses to
        /// destroy assets through Destroy and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) DestroyObject(go, true);
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyObject(GameObject go, bool detach)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyObject(child.gameObject, false);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            Transform parent = go.transform.parentTransform;
            if (detach && parent != null) parent.children.Remove(go.transform);
            objects.Remove(go);
            pendingObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    invokes.RemoveAll(i => i.owner == (object)mb);
                }
            }
            c.destroyed = true;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            object y = c.routine.Current;
            c.waitFor = y;
            c.resumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
            else if (y is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeTime && Time.frameCount >= c.resumeFrame;
            if (y is Coroutine nested) return nested.done;
            return Time.frameCount >= c.resumeFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && match(c)) { c.done = true; coroutines.Remove(c); }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry) || entry.time > Time.time) continue;
                if (entry.repeat < 0f) invokes.Remove(entry); else entry.time += Math.Max(entry.repeat, 0.0001f);
                if (!entry.owner) { invokes.Remove(entry); continue; }
                MethodInfo m = FindMethod(entry.owner.GetType(), entry.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.method + " couldn't be called."); continue; }
                try
                {
                    object result = m.Invoke(entry.owner, null);
                    if (result is IEnumerator routine) StartCoroutine(entry.owner, routine);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        // ---- scenes ----

        internal static int BuildIndexOf(string nameOrPath)
        {
            string n = nameOrPath;
            int slash = n.LastIndexOf('/');
            if (slash >= 0) n = n.Substring(slash + 1);
            if (n.EndsWith(".unity")) n = n.Substring(0, n.Length - 6);
            return sceneNames.IndexOf(n);
        }

        internal static void QueueLoad(string name, LoadSceneMode mode)
        {
            loadQueue.Add(new LoadRequest { name = name, mode = mode });
        }

        static void ProcessLoads()
        {
            while (loadQueue.Count > 0)
            {
                LoadRequest request = loadQueue[0];
                loadQueue.RemoveAt(0);
                if (!builders.TryGetValue(request.name, out Action builder))
                {
                    Debug.LogError("Scene '" + request.name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                    continue;
                }
                if (request.mode == LoadSceneMode.Single)
                {
                    foreach (SceneData s in loadedScenes.ToArray()) Unload(s);
                    levelLoadTime = Time.time;
                }
                SceneData scene = new SceneData { name = request.name, handle = ++nextSceneHandle };
                loadedScenes.Add(scene);
                if (request.mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
                Build(scene, builder);
                SceneManager.RaiseSceneLoaded(new Scene(scene), request.mode);
            }
        }

        static void Build(SceneData scene, Action builder)
        {
            building = scene;
            try { builder(); }
            catch (Exception e) { Debug.LogException(e); }
            building = null;
            pendingObjects.Clear();
            List<Component> components = new List<Component>(pendingComponents);
            pendingComponents.Clear();
            foreach (Component c in components)
                if (c is Behaviour b && !b.destroyed && IsLive(b.gameObject) && b.gameObject.activeInHierarchy) AwakeAndEnable(b);
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.sceneData == scene && go.transform.parentTransform == null) DestroyObject(go, true);
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene) activeScene = loadedScenes.Count > 0 ? loadedScenes[0] : null;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A memberwise copy is shallow, so reference fields such as lists and arrays stay
                // shared between the asset and its clone; Unity's Instantiate copies the
                // serialized data, giving the clone its own lists.
                Object asset = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            SceneData scene = parent != null ? parent.gameObject.sceneData : NewObjectScene();
            GameObject root = CloneTree(source, map, pairs, scene);
            foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, true);
            root.name = source.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.parentTransform = parent;
                parent.children.Add(rt);
                if (worldPositionStays) { rt.position = source.transform.position; rt.rotation = source.transform.rotation; }
            }
            if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            if (building != null || root.IsPrefabPart) return (Object)map[original];
            foreach (KeyValuePair<Component, Component> pair in pairs) pendingObjects.Remove(pair.Value.gameObject);
            Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, SceneData scene)
        {
            GameObject copy = new GameObject(source.name);
            copy.sceneData = scene;
            copy.activeFlag = source.activeFlag;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (building == null) pendingObjects.Add(copy);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component cc;
                if (c is Transform t)
                {
                    cc = t.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(t.GetType());
                    copy.transform.localPosition = t.localPosition;
                    copy.transform.localRotation = t.localRotation;
                    copy.transform.localScale = t.localScale;
                }
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    InitSerializedFields(cc, cc.GetType(), 0);
                    copy.AddComponentInternal(cc);
                    if (c is Behaviour b) ((Behaviour)cc).enabledSilently = b.enabled;
                    if (building != null) pendingComponents.Add(cc);
                }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs, scene);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Gives null serialized fields of a new component the values Unity's serializer
        /// would: empty strings, arrays and lists, and new instances of [Serializable] classes.</summary>
        internal static void InitSerializedFields(object target, Type type, int depth)
        {
            if (depth > 7) return;
            for (Type t = type; t != null && !IsCore(t) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Assembly == typeof(Engine).Assembly) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
                    if (f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(target) != null) continue;
                    Type ft = f.FieldType;
                    object value;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsAbstract) continue;
                    else
                    {
                        // Without a parameterless constructor Unity still makes one, running no initialisers.
                        value = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(ft, true) : RuntimeHelpers.GetUninitializedObject(ft);
                        if (!(value is IList)) InitSerializedFields(value, ft, depth + 1);
                    }
                    f.SetValue(target, value);
                }
            }
        }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
        }

        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, bool isComponent)
        {
            for (Type t = type; t != null && !(isComponent && IsCore(t)) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!stub && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    object value = f.GetValue(source);
                    if (!stub || Copyable(value)) f.SetValue(target, CloneValue(value, map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Assembly == typeof(Engine).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Copyable(object value)
        {
            if (value == null || value is Object || value is string || value is Array || value is IList || value is IDictionary) return true;
            Type t = value.GetType();
            return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) copy[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CloneValue(e, map));
                return copy;
            }
            // The map keeps a plain object referenced from two fields shared as one copy in the
            // clone; Unity's serializer, without SerializeReference, gives each field its own
            // copy.
            if (!t.IsValueType && map.TryGetValue(value, out object done)) return done;
            object result = t.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType)
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) result = ctor.Invoke(null);
                map[value] = result;
            }
            CopyFields(value, result, t, map, false);
            return result;
        }
    }
}
