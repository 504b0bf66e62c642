// Stand-in for UnityEngine.SceneManagement.SceneManager. There are no scene files: a load records the
// scene as open, finishes at once and raises sceneLoaded, where the host builds the scene's objects; an unload
// raises sceneUnloaded, where the host destroys them. Host.Reset drops the handlers with the scenes.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<Scene> scenes = new List<Scene> { new Scene("") };

        static SceneManager()
        {
            Host.OnReset += () =>
            {
                scenes.Clear();
                scenes.Add(new Scene(""));
                sceneLoaded = null;
                sceneUnloaded = null;
            };
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => scenes.Count;

        public static Scene GetSceneAt(int index) => scenes[index];

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) scenes.Clear();
            var scene = new Scene(sceneName);
            scenes.Add(scene);
            var operation = new AsyncOperation();
            operation.Complete();
            sceneLoaded?.Invoke(scene, mode);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            foreach (var scene in scenes.FindAll(s => s.path == sceneName || s.name == sceneName))
            {
                scenes.Remove(scene);
                sceneUnloaded?.Invoke(scene);
            }
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
