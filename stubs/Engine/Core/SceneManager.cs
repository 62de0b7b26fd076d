// Stand-in for UnityEngine.SceneManagement: scenes are builder callbacks registered by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_Index;

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_Name == null ? -1 : m_Index; } }
        public bool isLoaded { get { return m_Name != null; } }
        public string path { get { return m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity"; } }
        public bool IsValid() { return m_Name != null; }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var g in Engine.Roots()) if (!g.m_DontDestroy) list.Add(g);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        class Pending
        {
            public AsyncOperation op;
            public string name;
            public LoadSceneMode mode;
        }

        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_Order = new List<string>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static Scene s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(string name, Action build)
        {
            if (!s_Order.Contains(name)) s_Order.Add(name);
            s_Builders[name] = build;
        }

        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>
        /// At most 1: scenes loaded additively are not counted here, unlike Unity.
        /// </summary>
        public static int sceneCount { get { return s_Active.m_Name == null ? 0 : 1; } }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex >= 0 && sceneBuildIndex < s_Order.Count ? s_Order[sceneBuildIndex] : "#" + sceneBuildIndex); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Action build;
            if (sceneName == null || !s_Builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // Unity finishes LoadScene in the next frame, but here the old scene's objects are
            // destroyed, the builder runs and sceneLoaded is raised before the call returns.
            Debug.Log("LoadScene " + sceneName);
            var scene = new Scene { m_Name = sceneName, m_Index = s_Order.IndexOf(sceneName) };
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroySceneObjects();
                s_Active = scene;
            }
            build();
            var h = sceneLoaded;
            if (h != null) h(scene, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex >= 0 && sceneBuildIndex < s_Order.Count ? s_Order[sceneBuildIndex] : "#" + sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation { m_Advancing = true };
            s_Pending.Add(new Pending { op = op, name = sceneName, mode = mode });
            return op;
        }

        internal static void UpdateAsync()
        {
            if (s_Pending.Count == 0) return;
            foreach (var p in s_Pending.ToArray())
            {
                // Progress is faked in steps of 0.3 per UpdateAsync, 0 to 0.3, 0.6 and then capped
                // at 0.9 on the third call. If allowSceneActivation is set, the fourth call loads
                // the scene synchronously through LoadScene.
                if (p.op.m_Progress >= 0.9f && p.op.allowSceneActivation)
                {
                    s_Pending.Remove(p);
                    LoadScene(p.name, p.mode);
                    p.op.Complete();
                }
                else if (p.op.m_Progress < 0.9f) p.op.m_Progress = Math.Min(0.9f, p.op.m_Progress + 0.3f);
            }
        }

        internal static void ResetState()
        {
            s_Pending.Clear();
            s_Active = default(Scene);
        }
    }
}
