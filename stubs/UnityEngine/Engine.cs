// Stand-in for Unity's player loop, written from this game's calls: host hooks that the Player and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Host hook: the frames, scenes, prefabs and records that Unity's player keeps.
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static int FrameCount { get; private set; }
        public static string ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static readonly List<string> Sounds = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        internal static readonly List<KeyValuePair<string, LoadSceneMode>> loadQueue = new List<KeyValuePair<string, LoadSceneMode>>();
        static bool buildingAsset;

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
            sceneBuilders[name] = build;
        }

        // Builds a prefab that Resources.Load finds by path; its objects stay out of the scenes.
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            buildingAsset = true;
            try { prefabs[path] = build(); }
            finally { buildingAsset = false; }
        }

        // Empties the world: no scenes, objects, input, records or preferences.
        public static void Reset()
        {
            objects.Clear(); destroyQueue.Clear(); prefabs.Clear(); sceneNames.Clear(); sceneBuilders.Clear();
            loaded.Clear(); loadQueue.Clear(); Sounds.Clear(); Errors.Clear();
            FrameCount = 0;
            Input.EndFrame(); Input.ClearHeld();
            PlayerPrefs.Open(null);
            Screen.SetResolution(1280, 720, false);
        }

        public static IEnumerable<GameObject> Objects { get { return objects.Where(g => !g.destroyed); } }
        internal static IEnumerable<GameObject> Live() { return objects.Where(g => g.activeInHierarchy).ToList(); }

        internal static void Register(GameObject go)
        {
            if (buildingAsset) { go.asset = true; return; }
            go.scene = SceneManager.GetActiveScene();
            objects.Add(go);
        }

        internal static void Awaken(GameObject go)
        {
            // Only Awake is sent here; Unity would also send OnEnable to each enabled script as it
            // wakes.
            if (go.asset || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>().Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform t in go.transform.children.ToList()) Awaken(t.gameObject);
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // Calls a script's message method, private ones of its base classes too; an exception is logged and play goes on.
        internal static void Call(MonoBehaviour b, string name)
        {
            var key = new KeyValuePair<Type, string>(b.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        static void Fail(Exception e)
        {
            Errors.Add(e);
            Debug.Log(e);
        }

        // One step of a coroutine; false when it has ended.
        internal static bool Step(MonoBehaviour owner, Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) return false;
            }
            catch (Exception e) { Fail(e); return false; }
            var wait = co.routine.Current as WaitForSeconds;
            // Any yield waits at least one frame, and a WaitForSeconds is rounded up to whole 0.02
            // s frames, so 0.05 s resumes 3 frames later. Unity counts scaled time instead, and a
            // yielded Coroutine here waits one frame rather than until it ends.
            co.resumeFrame = FrameCount + (wait == null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.seconds / FrameTime - 0.001)));
            return true;
        }

        static List<MonoBehaviour> Running(IEnumerable<GameObject> list)
        {
            return list.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
        }

        // One frame of 0.02 s: Start, FixedUpdate, Update, coroutines, OnPreCull, then destroys and scene loads.
        public static void Frame()
        {
            // Unity runs FixedUpdate zero or more times a frame on its own timestep and also sends
            // LateUpdate; this stub runs FixedUpdate exactly once per frame and sends no
            // LateUpdate.
            FrameCount++;
            List<MonoBehaviour> scripts = Running(objects.ToList());
            foreach (MonoBehaviour b in scripts.Where(b => !b.started))
                if (!b.destroyed && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour b in scripts)
                    if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, message);
            foreach (MonoBehaviour b in Running(objects.ToList()))
                foreach (Coroutine co in b.routines.ToList())
                    if (co.resumeFrame <= FrameCount && b && b.gameObject.activeInHierarchy && b.routines.Contains(co) && !Step(b, co))
                        b.routines.Remove(co);
            foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                foreach (MonoBehaviour b in cam.gameObject.GetComponents<MonoBehaviour>()) Call(b, "OnPreCull");
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            var loads = loadQueue.ToList();
            loadQueue.Clear();
            foreach (var load in loads) Load(load.Key, load.Value);
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame();
        }

        // A coroutine ends with its script, or when its object is deactivated.
        internal static void StopRoutines(GameObject go)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) b.routines.Clear();
            foreach (Transform t in go.transform.children) StopRoutines(t.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            go.transform.SetParentLocal(null);
            foreach (Component k in go.components) k.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (!sceneBuilders.ContainsKey(name)) { Fail(new ArgumentException("Scene '" + name + "' is not registered")); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(g);
                loaded.Clear();
            }
            loaded.Add(new Scene(name, sceneNames.IndexOf(name)));
            sceneBuilders[name]();
        }

        internal static void Unload(int buildIndex)
        {
            Scene s = loaded.FirstOrDefault(x => x.buildIndex == buildIndex);
            if (s.name == null) return;
            loaded.Remove(s);
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept && g.scene == s).ToList()) DestroyNow(g);
        }
    }
}
