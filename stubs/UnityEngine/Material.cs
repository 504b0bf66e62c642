// Stand-in for Unity's UnityEngine API: Material, a plain reference (nothing is drawn).
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
