// Stand-in for the Unity engine's serializer: which fields Unity serializes, the non-null defaults it
// gives them (strings, lists, arrays, [Serializable] classes such as UnityEvents) and the field copy
// that Instantiate makes, with references inside the copied hierarchy pointing at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        private static readonly Assembly Own = typeof(Serializer).Assembly;

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true);

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray) return IsSerializable(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0], false);
            return !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        /// <summary>Gives null serialized fields the values Unity's serializer would: "", empty collections, new instances.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Filling stops past nesting depth 7 here, while Unity's serializer allows ten levels.
            if (target.GetType().Assembly == Own || depth > 7) return;
            foreach (var f in Fields(target.GetType()).Where(IsSerialized))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object value;
                if (f.FieldType == typeof(string)) value = string.Empty;
                else if (f.FieldType.IsArray) value = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                else if (f.FieldType.IsValueType) continue;
                else
                {
                    value = Activator.CreateInstance(f.FieldType, true);
                    if (!(value is IList)) FillDefaults(value, depth + 1);
                }
                f.SetValue(target, value);
            }
        }

        /// <summary>Copies what Unity would serialize (for the stand-in's own types, every field not marked [NonSerialized]).</summary>
        internal static void CopyFields(object from, object to, IDictionary<object, object> map)
        {
            bool own = from.GetType().Assembly == Own;
            foreach (var f in Fields(from.GetType()))
                if (own ? !f.IsInitOnly : IsSerialized(f))
                    f.SetValue(to, Map(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
        }

        private static object Map(object value, IDictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case UnityEventBase ev: return ev.Copy(map);
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Map(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType || type.Assembly == Own || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
