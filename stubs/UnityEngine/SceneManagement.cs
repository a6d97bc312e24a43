// Stand-in for UnityEngine.SceneManagement: the host's one scene, `gamescene`, and scene loads that finish a frame later.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("gamescene");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>Holds at progress 0.9 while allowSceneActivation is false, else finishes on the next frame
        /// and raises sceneLoaded; a Single load makes the scene the active one.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            int frame = PlayerLoop.FrameCount;
            void Tick()
            {
                if (PlayerLoop.FrameCount <= frame) return;
                if (!op.allowSceneActivation) { op.m_Progress = 0.9f; return; }
                PlayerLoop.OnPosted -= Tick;
                var scene = new Scene(sceneName);
                if (mode == LoadSceneMode.Single) active = scene;
                sceneLoaded?.Invoke(scene, mode);
                op.Complete();
            }
            PlayerLoop.OnPosted += Tick;
            return op;
        }
    }
}
