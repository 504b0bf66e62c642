// Stand-in for Unity's UnityEngine API: Sprite, a blank placeholder for missing art.
namespace UnityEngine
{
    public sealed class Sprite : Object { }
}
