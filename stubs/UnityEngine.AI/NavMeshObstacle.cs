// Stand-in for UnityEngine.AI.NavMeshObstacle, a blocker that is switched on and off; agents walk straight.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
    }
}
