using System;
using System.Collections.Generic;

/// <summary>
/// A Dictionary that Unity can store in an asset; subclass it with fixed types.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
