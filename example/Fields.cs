using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Sets serialized fields the way Unity's loader does, by reflection (private fields of base types too).
/// </summary>
public static class Fields
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Sets one field; an array or list value fills a List field of another element type.</summary>
    public static void Set(object target, string field, object value)
    {
        var info = Find(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
        info.SetValue(target, Convert(value, info.FieldType));
    }

    /// <summary>Sets fields given as name, value, name, value, … and returns the target.</summary>
    public static T With<T>(this T target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2) Set(target, (string)namesAndValues[i], namesAndValues[i + 1]);
        return target;
    }

    /// <summary>A plain serialized object (an effect, a recipe, a reward) with the given fields.</summary>
    public static T New<T>(params object[] namesAndValues) => ((T)Activator.CreateInstance(typeof(T), true)).With(namesAndValues);

    public static object Get(object target, string field) => Find(target.GetType(), field).GetValue(target);

    /// <summary>Calls a message (Awake, OnEnable, …) that the type or a base type declares, if any.</summary>
    public static void Send(object target, string message)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == message && x.GetParameters().Length == 0);
            if (m == null) continue;
            m.Invoke(target, null);
            return;
        }
    }

    private static FieldInfo Find(Type type, string field)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var info = t.GetField(field, Flags);
            if (info != null) return info;
        }
        return null;
    }

    private static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IEnumerable items)
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (var item in items) list.Add(item);
            return list;
        }
        return value;
    }
}
