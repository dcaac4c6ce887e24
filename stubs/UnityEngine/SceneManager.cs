// Stand-in for Unity's UnityEngine.SceneManagement, written from this game's calls; the scenes are what the host registered.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; private set; }
        public int buildIndex { get; private set; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public static bool operator ==(Scene a, Scene b) { return a.name == b.name && a.buildIndex == b.buildIndex; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return buildIndex; }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Engine.loaded.Count; } }
        public static Scene GetSceneAt(int index) { return Engine.loaded[index]; }
        // The most recently loaded scene that is still loaded.
        public static Scene GetActiveScene() { return Engine.loaded.LastOrDefault(); }
        // Loads at the end of the frame.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.loadQueue.Add(new System.Collections.Generic.KeyValuePair<string, LoadSceneMode>(sceneName, mode)); }
        public static void UnloadScene(int sceneBuildIndex) { Engine.Unload(sceneBuildIndex); }
    }
}
