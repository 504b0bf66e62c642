// Stand-in for Unity's UnityEngine API: internal deep copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var soMap = new Dictionary<object, object> { [so] = copy };
                (so as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                CopyFields(so, copy, soMap, typeof(ScriptableObject));
                (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                copy.name = so.name + "(Clone)";
                Lifecycle.Call(copy, "Awake");
                Lifecycle.Call(copy, "OnEnable");
                return copy;
            }
            if (!(original is GameObject) && !(original is Component)) return original.CloneAsset();
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Build(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                (pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                if (pair.Key is RectTransform) CopyFields(pair.Key, pair.Value, map, typeof(Transform));
                else if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, typeof(Component));
            }
            foreach (var copy in map.Values.OfType<ISerializationCallbackReceiver>()) copy.OnAfterDeserialize();
            var t = root.transform;
            if (parent != null) t.SetParent(parent, false);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            var before = Lifecycle.Snapshot(root);
            root.SetActiveSilently(source.activeSelf);
            Lifecycle.Apply(before);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject Build(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            map[source] = go;
            var st = source.transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            t.Attach(go);
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (var child in st.children)
            {
                var cgo = Build(child.gameObject, map);
                cgo.transform.AttachToParent(t);
                cgo.SetActiveSilently(child.gameObject.activeSelf);
            }
            return go;
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
            && (f.IsPublic || f.IsDefined(typeof(SerializeField))
                || f.GetCustomAttributes().Any(a => a.GetType().Name == "OdinSerializeAttribute"));

        private static void CopyFields(object from, object to, Dictionary<object, object> map, Type stopAt)
        {
            for (var type = from.GetType(); type != stopAt && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(Flags))
                {
                    if (!IsSerialized(f) && !(engine && !f.IsStatic && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
                    if (TryCopy(f.GetValue(from), map, 0, out var copy)) f.SetValue(to, copy);
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            // A null field of a [Serializable] class type stays null in the copy here; Unity's
            // serializer has no null for such fields and gives the copy a new instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return true;
            if (value is Object uo) { copy = map.TryGetValue(uo, out var m) ? m : uo; return true; }
            if (depth > 10) return false;
            var type = value.GetType();
            // Unity does not serialize multidimensional arrays, so its copy keeps what the new
            // object's constructor set; here the array is shallow-copied.
            if (value is Array multi && multi.Rank > 1)
            {
                copy = multi.Clone();
                return true;
            }
            if (value is Array array)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) if (TryCopy(array.GetValue(i), map, depth + 1, out var e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            // Unity serializes List<T> but not dictionaries; here any generic list or dictionary
            // with a parameterless constructor is copied.
            if (type.IsGenericType && (value is IList || value is IDictionary) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var c = Activator.CreateInstance(type);
                if (value is IDictionary d)
                {
                    foreach (DictionaryEntry e in d)
                    {
                        TryCopy(e.Key, map, depth + 1, out var k);
                        TryCopy(e.Value, map, depth + 1, out var v);
                        ((IDictionary)c).Add(k, v);
                    }
                }
                else
                {
                    foreach (var e in (IList)value) { TryCopy(e, map, depth + 1, out var v); ((IList)c).Add(v); }
                }
                copy = c;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type)) return type.IsValueType;
            var target = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic) continue;
                    if (type.IsValueType || IsSerialized(f))
                    {
                        if (TryCopy(f.GetValue(value), map, depth + 1, out var v)) f.SetValue(target, v);
                    }
                }
            }
            copy = target;
            return true;
        }
    }
}
