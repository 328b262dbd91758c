// Stand-in for the Unity engine: UnityEngine.SceneManagement over the scenes the host registers
// with Engine.RegisterScene.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public int handle { get { return data != null ? data.handle : 0; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.AllObjects())
                if (go.sceneData == data && go.transform.parent == null) roots.Add(go);
            return roots.ToArray();
        }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        /// <summary>
        /// Only an exact scene name matches here, where Unity also accepts a scene's path.
        /// </summary>
        public static Scene GetSceneByName(string name) { return new Scene(Engine.loadedScenes.Find(s => s.name == name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.QueueLoad(sceneName, mode); }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
        internal static void ClearListeners() { sceneLoaded = null; }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) { return Engine.BuildIndexOf(scenePath); }
    }
}
