// Stand-in for UnityEngine.AI.NavMeshHit: the point a nav mesh query found.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }
}
