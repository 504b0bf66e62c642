/*
 * Turns an object's fields, as picked by the binding flags, into two dictionaries keyed by field
 * name: one holds each value's ToString text (null stays null), the other holds the raw value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class ObjectExtensions
{
    public static Tuple<Dictionary<string, string>, Dictionary<string, object>> AsStringAndObjectDictionary(
        this object source,
        BindingFlags bindingAttr = BindingFlags.Public | BindingFlags.Instance)
    {
        var objValues = new Dictionary<string, string>();
        var objValuesOri = new Dictionary<string, object>();

        Type type = source.GetType();

        // Only fields are read, never properties; with the default flags these are public instance
        // fields of the runtime type.
        foreach (var pi in type.GetFields(bindingAttr))
        {
            object value = pi.GetValue(source);
            objValues[pi.Name] = value != null ? value.ToString() : null;
            objValuesOri[pi.Name] = value;
        }

        return new Tuple<Dictionary<string, string>, Dictionary<string, object>>(objValues, objValuesOri);
    }
}
