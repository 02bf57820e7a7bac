// Not Unity's API: the host's side of the engine stand-in. It keeps the scene's objects, steps frames, presses buttons,
// sends pause and quit, names the prefs file and seeds Random. Nothing in the game calls it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StandIn
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        internal static bool loading;
        internal static bool quitRequested;
        static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        static float _fixedTime;

        /// <summary>Exceptions thrown by scripts (Unity logs them and goes on); tests read them.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        /// <summary>Every root game object of the scene, in creation order.</summary>
        public static IEnumerable<GameObject> roots
        {
            get
            {
                foreach (var go in gameObjects.ToArray())
                    if (go.transform.parent == null)
                        yield return go;
            }
        }

        internal static void Register(GameObject go) => gameObjects.Add(go);

        internal static void Register(ScriptableObject so)
        {
            scriptableObjects.Add(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }

        public static void ReportException(Exception e)
        {
            exceptions.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in gameObjects.ToArray())
                if (go.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(go))
                        yield return go;
                    foreach (var c in go.components.ToArray())
                        if (!c.destroyed && type.IsInstanceOfType(c))
                            yield return c;
                }
            foreach (var so in scriptableObjects.ToArray())
                if (type.IsInstanceOfType(so))
                    yield return so;
        }

        /// <summary>Builds a scene: objects made inside get Awake and OnEnable only once all of them exist, as when Unity loads a scene.</summary>
        public static void LoadScene(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            var toActivate = deferred.ToArray();
            deferred.Clear();
            foreach (var mb in toActivate)
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                    Lifecycle.Activate(mb);
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Step(float deltaTime = FrameTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            _fixedTime += Time.deltaTime;
            // Unlike Unity, there is no Time.maximumDeltaTime cap here, so one frame can add any
            // amount of time: Step(1f) runs about fifty FixedUpdates (1 / 0.02) before the frame's
            // Update.
            while (_fixedTime >= Time.fixedDeltaTime)
            {
                _fixedTime -= Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendToLive("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Scheduler.Resume(Coroutine.Wait.Fixed);
                Time.deltaTime = frameDelta;
            }
            SendToLive("Update");
            Scheduler.Resume(Coroutine.Wait.Frame);
            SendToLive("LateUpdate");
            Scheduler.Resume(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
            Input.EndFrame();
            if (quitRequested && !hasQuit)
                Quit();
        }

        /// <summary>Lets the given game time pass (scaled by Time.timeScale only through the scripts' own use of it).</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = Mathf.CeilToInt(seconds / FrameTime - 0.001f); i < n && !hasQuit; i++)
                Step();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in batch)
                    if (!mb.started && mb.live && !mb.destroyed)
                    {
                        mb.started = true;
                        Messages.Send(mb, "Start");
                    }
            }
        }

        static void SendToLive(string message, params object[] args)
        {
            foreach (var mb in live.ToArray())
                if (mb.live && !mb.destroyed && (mb.started || message.StartsWith("OnApplication")))
                    Messages.Send(mb, message, args);
        }

        public static void PressButton(string buttonName) => Input.Press(buttonName);

        public static void ReleaseButton(string buttonName) => Input.Release(buttonName);

        /// <summary>The player leaves the app (true) or comes back (false).</summary>
        public static void Pause(bool paused) => SendToLive("OnApplicationPause", paused);

        /// <summary>Set once the app has closed, by the player or by the game's Application.Quit.</summary>
        public static bool hasQuit { get; private set; }

        /// <summary>The player closes the app: OnApplicationQuit, prefs saved, every object destroyed.</summary>
        public static void Quit()
        {
            hasQuit = true;
            SendToLive("OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (var go in roots)
                DestroyNow(go);
        }

        /// <summary>The file PlayerPrefs are read from and saved to.</summary>
        public static void UsePrefsFile(string path) => PlayerPrefs.UseFile(path);

        /// <summary>The fields Unity's serializer keeps for the type (public or [SerializeField], of a serializable type).</summary>
        public static IReadOnlyList<System.Reflection.FieldInfo> SerializedFields(Type type) => FieldRules.SerializedFields(type);

        /// <summary>Sets a serialized field, as the scene file would: the host's way to fill in what the editor sets.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static void Seed(int seed) => Random.InitState(seed);

        public static SystemLanguage systemLanguage { get => Application.systemLanguage; set => Application.systemLanguage = value; }

        /// <summary>Empties the scene and the clock, for a new start in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
            {
                go.destroyed = true;
                foreach (var c in go.components)
                    c.destroyed = true;
            }
            foreach (var so in scriptableObjects)
                so.destroyed = true;
            gameObjects.Clear();
            scriptableObjects.Clear();
            live.Clear();
            pendingStart.Clear();
            deferred.Clear();
            _destroyQueue.Clear();
            exceptions.Clear();
            hasQuit = quitRequested = false;
            Scheduler.Reset();
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.Clear();
            Social.Reset();
            ReloadScripts();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            _fixedTime = 0f;
        }

        static readonly HashSet<System.Reflection.Assembly> _scannedAssemblies = new HashSet<System.Reflection.Assembly>();
        static readonly Dictionary<System.Reflection.FieldInfo, object> _initialStatics = new Dictionary<System.Reflection.FieldInfo, object>();

        /// <summary>
        /// As Unity's domain reload before a new play: the scripts' static events, object references and singletons are
        /// emptied, their other static values set back to what they were when their assembly was first seen here.
        /// </summary>
        static void ReloadScripts()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (_scannedAssemblies.Add(assembly) && assembly != typeof(Object).Assembly
                    && Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == "UnityEngine"))
                    FindStatics(assembly);
            foreach (var entry in _initialStatics)
                entry.Key.SetValue(null, entry.Value);
        }

        /// <summary>The static fields a reload resets, with the value each gets: null, or its value now.</summary>
        static void FindStatics(System.Reflection.Assembly assembly)
        {
            var types = new HashSet<Type>();
            var all = assembly.GetTypes();
            foreach (var type in all)
            {
                if (type.IsGenericTypeDefinition && type.GetGenericArguments().Length == 1)
                    foreach (var argument in all)
                        if (!argument.ContainsGenericParameters)
                            try { types.Add(type.MakeGenericType(argument)); } catch (ArgumentException) { }
                for (var t = type; t != null && !t.ContainsGenericParameters && t.Assembly == assembly; t = t.BaseType)
                    types.Add(t);
            }
            foreach (var type in types)
                foreach (var f in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Unlike Unity's domain reload, which runs every static initializer again,
                    // readonly statics are skipped here. Reference fields of other types are not
                    // recorded either, so a static readonly List or a static array keeps its
                    // contents across Reset.
                    if (f.IsLiteral || f.IsInitOnly)
                        continue;
                    if (f.FieldType == type || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType))
                        _initialStatics[f] = null;
                    else if (f.FieldType.IsValueType || f.FieldType == typeof(string))
                        _initialStatics[f] = f.GetValue(null);
                }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => _destroyQueue.Add((obj, Time.time + delay));

        static void ProcessDestroys()
        {
            foreach (var entry in _destroyQueue.ToArray())
                if (entry.time <= Time.time)
                {
                    _destroyQueue.Remove(entry);
                    if (entry.obj)
                        DestroyNow(entry.obj);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy)
                        Lifecycle.ActivationChanged(go, false);
                    DestroyTree(go);
                    go.transform.parentValue?.children.Remove(go.transform);
                    go.transform.parentValue = null;
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        Lifecycle.Deactivate(mb, true);
                        if (mb.awoken)
                            Messages.Send(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable");
                    Messages.Send(so, "OnDestroy");
                    so.destroyed = true;
                    scriptableObjects.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Scheduler.StopAll(mb);
                    if (mb.awoken)
                        Messages.Send(mb, "OnDestroy");
                }
            foreach (var child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (var c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            gameObjects.Remove(go);
        }
    }
}
