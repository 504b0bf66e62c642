// Stand-in for Unity's UnityEngine API: Camera, with an orthographic mapping between world and screen.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float orthographicSize { get; set; } = 5f;
        private static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Always orthographic here; Unity's also handles perspective cameras.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                local.x / (2f * orthographicSize * Aspect) * Screen.width + Screen.width * 0.5f,
                local.y / (2f * orthographicSize) * Screen.height + Screen.height * 0.5f,
                local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3(
                (position.x - Screen.width * 0.5f) / Screen.width * 2f * orthographicSize * Aspect,
                (position.y - Screen.height * 0.5f) / Screen.height * 2f * orthographicSize,
                position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed here; Unity's Screen.width and height give the current display or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }
}
