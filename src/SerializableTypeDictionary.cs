using System;

/// <summary>
/// A SerializableDictionary keyed by a type; subclass it with a fixed value type.
/// </summary>
[Serializable]
public class SerializableTypeDictionary<TValue> : SerializableDictionary<Type, TValue>
{
}
