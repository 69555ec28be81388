// Stand-in for UnityEngine.SceneManagement: no scene content exists; loading a scene unloads what is not kept
// (DontDestroyOnLoad) at the end of the frame, renames the active scene and raises sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_Index;

        public string name { get { return m_Name; } }
        public bool IsValid() { return m_Name != null; }
    }

    public static class SceneManager
    {
        const string k_FirstScene = "Main";
        static Scene s_Active = new Scene { m_Name = k_FirstScene };
        static readonly List<KeyValuePair<Scene, LoadSceneMode>> s_Pending = new List<KeyValuePair<Scene, LoadSceneMode>>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_Active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        /// <summary>
        /// A build index becomes the scene name as digits here; Unity names the scene after its
        /// scene asset.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(new Scene { m_Name = sceneBuildIndex.ToString(), m_Index = sceneBuildIndex }, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(new Scene { m_Name = sceneName, m_Index = -1 }, mode); }

        static void Queue(Scene scene, LoadSceneMode mode)
        {
            s_Pending.Add(new KeyValuePair<Scene, LoadSceneMode>(scene, mode));
        }

        internal static void RunPendingLoad()
        {
            while (s_Pending.Count > 0)
            {
                var next = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (next.Value == LoadSceneMode.Single)
                {
                    foreach (GameObject go in Host.s_Objects.ToArray())
                    {
                        if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_Kept) Object.DestroyImmediate(go);
                    }
                    s_Active = next.Key;
                }
                sceneLoaded?.Invoke(next.Key, next.Value);
            }
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Active = new Scene { m_Name = k_FirstScene };
        }
    }
}
