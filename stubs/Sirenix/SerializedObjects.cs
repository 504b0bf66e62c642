// Stand-in for Sirenix.OdinInspector's SerializedScriptableObject and SerializedMonoBehaviour: Unity bases whose fields Odin would serialize.
namespace Sirenix.OdinInspector
{
    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject { }

    public abstract class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
}
