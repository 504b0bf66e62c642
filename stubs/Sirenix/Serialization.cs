// Stand-in for Sirenix.Serialization: OdinSerialize, SerializationData and UnitySerializationUtility (fields stay in memory, so (de)serializing has nothing to do).
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }

    [Serializable]
    public struct SerializationData { }

    public interface ISupportsPrefabSerialization
    {
        SerializationData SerializationData { get; set; }
    }

    public static class UnitySerializationUtility
    {
        public static void SerializeUnityObject(UnityEngine.Object unityObject, ref SerializationData data) { }

        public static void DeserializeUnityObject(UnityEngine.Object unityObject, ref SerializationData data) { }
    }
}
