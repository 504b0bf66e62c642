// Stand-in for UnityEngine.SceneManagement.SceneManager. There are no scene files: a load records the
// scene as open, finishes at once and raises sceneLoaded, where the host builds the scene's objects.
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
            };
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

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
            scenes.RemoveAll(s => s.path == sceneName || s.name == sceneName);
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
