// Stand-in for UnityEngine.SceneManagement (Unity engine API, not available here): scenes made by builders that the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal readonly string m_Name;
        internal readonly List<GameObject> m_Roots = new List<GameObject>();
        internal bool m_Loaded;
        internal SceneData(string name) { m_Name = name; }
    }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        internal SceneData Data => m_Data;

        public string name => m_Data?.m_Name;
        public bool isLoaded => m_Data != null && m_Data.m_Loaded;
        public GameObject[] GetRootGameObjects() => m_Data == null ? new GameObject[0] : m_Data.m_Roots.ToArray();

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => m_Data == null ? 0 : m_Data.GetHashCode();
    }

    public static class SceneManager
    {
        sealed class Pending
        {
            public string Name;
            public LoadSceneMode Mode;
            public SceneData Unload;
            public AsyncOperation Op;
        }

        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static SceneData s_Active, s_DontDestroy, s_Building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // Stand-in only: the host registers, for each scene name, the code that creates that scene's objects.
        public static void RegisterSceneBuilder(string name, Action builder) => s_Builders[name] = builder;

        // Stand-in only: every loaded scene, the DontDestroyOnLoad scene last.
        public static Scene[] GetAllLoadedScenes()
        {
            List<Scene> all = s_Scenes.ConvertAll(s => new Scene(s));
            if (s_DontDestroy != null)
                all.Add(new Scene(s_DontDestroy));
            return all.ToArray();
        }

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index]);
        public static Scene GetActiveScene() => new Scene(s_Active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.Data == s_DontDestroy)
                return false;
            SetActive(scene.Data);
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because no builder is registered for it.");
                return null;
            }
            return Queue(new Pending { Name = sceneName, Mode = mode });
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unlike Unity, which refuses to unload the last loaded scene, this stub queues it;
            // once it runs, no scene is left active, and the next new object makes a fresh
            // "Untitled" scene.
            if (!scene.isLoaded || s_Pending.Exists(p => p.Unload == scene.Data))
                return null;
            return Queue(new Pending { Unload = scene.Data });
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null || !scene.isLoaded)
            {
                Debug.LogError("MoveGameObjectToScene needs a root GameObject and a loaded scene.");
                return;
            }
            MoveRoot(go, scene.Data);
        }

        static AsyncOperation Queue(Pending p)
        {
            p.Op = new AsyncOperation();
            s_Pending.Add(p);
            return p.Op;
        }

        static void MoveRoot(GameObject go, SceneData to)
        {
            bool wasLive = go.IsLive;
            if (go.m_Scene != null)
                EngineLoop.RemoveRef(go.m_Scene.m_Roots, go);
            go.m_Scene = to;
            to.m_Roots.Add(go);
            if (!wasLive && go.IsLive)
                EngineLoop.Activate(go);
            else if (wasLive && !go.IsLive)
                EngineLoop.Deactivate(go);
        }

        static void SetActive(SceneData data)
        {
            SceneData old = s_Active;
            s_Active = data;
            if (old != data)
                Raise(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(data)));
        }

        static void Raise(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
        }

        internal static SceneData SceneForNewObject()
        {
            if (s_Building != null)
                return s_Building;
            if (s_Active == null)
            {
                s_Active = new SceneData("Untitled") { m_Loaded = true };
                s_Scenes.Add(s_Active);
            }
            return s_Active;
        }

        internal static void AddRoot(GameObject go)
        {
            SceneData s = SceneForNewObject();
            go.m_Scene = s;
            s.m_Roots.Add(go);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (s_DontDestroy == null)
                s_DontDestroy = new SceneData("DontDestroyOnLoad") { m_Loaded = true };
            MoveRoot(go, s_DontDestroy);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Scene scene in GetAllLoadedScenes())
                foreach (GameObject root in scene.Data.m_Roots)
                    AddTree(root, all);
            return all;
        }

        static void AddTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children)
                AddTree(child.gameObject, all);
        }

        // Called by EngineLoop.RunFrame at the start of a frame, in the order the operations were asked for;
        // a load whose allowSceneActivation is false waits, and holds back those behind it.
        internal static void RunPending()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (p.Unload == null && !p.Op.allowSceneActivation)
                {
                    p.Op.progress = 0.9f;
                    return;
                }
                s_Pending.Remove(p);
                if (p.Unload != null)
                    Unload(p.Unload, true);
                else
                    Load(p.Name, p.Mode);
                // Progress goes from 0, or 0.9 while held, straight to 1 within one RunPending
                // call, since the whole load runs at once; Unity's progress climbs over the frames
                // a load takes.
                p.Op.progress = 1f;
                p.Op.isDone = true;
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in s_Scenes.ToArray())
                    Unload(s, false);
            SceneData data = new SceneData(name);
            s_Scenes.Add(data);
            SceneData outer = s_Building;
            s_Building = data;
            try
            {
                s_Builders[name]();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
            finally
            {
                s_Building = outer;
            }
            data.m_Loaded = true;
            if (mode == LoadSceneMode.Single || s_Active == null)
                SetActive(data);
            foreach (GameObject root in data.m_Roots.ToArray())
                EngineLoop.Activate(root);
            Raise(() => sceneLoaded?.Invoke(new Scene(data), mode));
        }

        static void Unload(SceneData s, bool pickActive)
        {
            if (!s.m_Loaded)
                return;
            foreach (GameObject root in s.m_Roots.ToArray())
                EngineLoop.DestroyNow(root);
            s.m_Loaded = false;
            s_Scenes.Remove(s);
            if (s_Active == s)
            {
                s_Active = null;
                if (pickActive && s_Scenes.Count > 0)
                    SetActive(s_Scenes[0]);
            }
            Raise(() => sceneUnloaded?.Invoke(new Scene(s)));
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Active = s_DontDestroy = s_Building = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
