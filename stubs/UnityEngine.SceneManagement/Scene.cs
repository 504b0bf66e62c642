// Stand-in for UnityEngine.SceneManagement.Scene: an open scene, known by its path.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string path)
        {
            this.path = path;
        }

        public string path { get; }
        public string name => System.IO.Path.GetFileNameWithoutExtension(path ?? "");
    }
}
