// Stand-in for the engine's Instantiate: copies a hierarchy and its components' serialized fields, remapping references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Instantiation
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> _Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly _EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original)
        {
            if (ReferenceEquals(original, null) || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component comp = original as Component;
            GameObject go = comp != null ? comp._gameObject : original as GameObject;
            if (go == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(go, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component src = pair.Key as Component;
                if (src != null && !(src is Transform))
                {
                    CopyFields(src, pair.Value, map, 0);
                }
            }
            copy.name = go.name + "(Clone)";
            // The copy is a root that keeps the original's pose in the world.
            Transform t = copy._transform;
            Transform o = go._transform;
            t.position = o.position;
            t.rotation = o.rotation;
            t.localScale = o.lossyScale;
            Lifecycle.Reconcile(copy);
            return map[original] as Object;
        }

        // Builds the copy's objects and components, no messages yet; map gets original -> copy for each.
        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst._activeSelf = src._activeSelf;
            RectTransform st = src._transform;
            RectTransform dt = dst._transform;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            dt.sizeDelta = st.sizeDelta;
            foreach (Component c in src._components)
            {
                if (!(c is Transform))
                {
                    Component cc = Lifecycle.AddComponent(dst, c.GetType(), false);
                    if (c is Behaviour)
                    {
                        ((Behaviour)cc).SetEnabledQuietly(((Behaviour)c).enabled);
                    }
                    map[c] = cc;
                }
            }
            foreach (Transform child in src._transform._children)
            {
                GameObject cc = CopyTree(child._gameObject, map);
                cc._transform._parent = dt;
                dt._children.Add(cc._transform);
            }
            return dst;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)NewInstance(original.GetType());
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Fields copied for a type: all instance fields of the engine's own classes (they hold its serialized
        // state), and the public or [SerializeField] fields of the scripts' classes.
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                bool engine = t.Assembly == _EngineAssembly;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsLiteral || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            _Fields[type] = fields;
            return fields;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            bool engine = src.GetType().Assembly == _EngineAssembly;
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                bool strict = !engine && f.DeclaringType.Assembly != _EngineAssembly;
                object value;
                if (CopyValue(f.GetValue(src), f.FieldType, strict, map, depth, out value))
                {
                    f.SetValue(dst, value);
                }
            }
        }

        // Copies one serialized value: engine objects are remapped into the copy (or kept when outside it),
        // lists, arrays and plain serializable classes are copied deep. False when the value is not serialized.
        private static bool CopyValue(object v, Type declared, bool strict, Dictionary<object, object> map, int depth, out object result)
        {
            result = null;
            if (typeof(Delegate).IsAssignableFrom(declared))
            {
                return false;
            }
            if (v == null)
            {
                return !strict || IsSerializable(declared);
            }
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string)
            {
                result = v;
                return true;
            }
            if (type.IsValueType)
            {
                if (type.Assembly == _EngineAssembly)
                {
                    result = v;
                    return true;
                }
                if (strict && !type.IsDefined(typeof(SerializableAttribute), false))
                {
                    return false;
                }
                // v is a boxed copy already: fill its fields in place.
                CopyFields(v, v, map, depth + 1);
                result = v;
                return true;
            }
            if (v is Object)
            {
                object mapped;
                result = map.TryGetValue(v, out mapped) ? mapped : v;
                return true;
            }
            if (depth >= MaxDepth)
            {
                return false;
            }
            // Arrays of arrays and lists of lists get a deep copy here, though Unity's serializer
            // does not support such nested collections and leaves them out of the clone.
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et))
                {
                    return false;
                }
                Array a = (Array)v;
                if (a.Rank != 1)
                {
                    return false;
                }
                Array copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    if (!CopyValue(a.GetValue(i), et, strict, map, depth + 1, out e))
                    {
                        return false;
                    }
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et))
                {
                    return false;
                }
                IList list = (IList)v;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    object e;
                    if (!CopyValue(item, et, strict, map, depth + 1, out e))
                    {
                        return false;
                    }
                    copy.Add(e);
                }
                result = copy;
                return true;
            }
            if (strict && !type.IsDefined(typeof(SerializableAttribute), false))
            {
                return false;
            }
            // Dictionaries get a one-level copy that shares keys and values; Unity's serializer
            // skips dictionary fields, so its clone keeps the field's initial value.
            if (v is IDictionary)
            {
                IDictionary d = (IDictionary)v;
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in d)
                {
                    copy[e.Key] = e.Value;
                }
                result = copy;
                return true;
            }
            object obj;
            // A plain object met twice maps to one copy, so sharing between fields survives; Unity
            // serializes such classes by value and gives each field its own copy.
            if (map.TryGetValue(v, out obj))
            {
                result = obj;
                return true;
            }
            // The copy takes the value's runtime type, so a subclass in a base-typed or
            // interface-typed field survives; Unity without SerializeReference serializes by the
            // declared field type and skips interface fields.
            obj = NewInstance(type);
            map[v] = obj;
            CopyFields(v, obj, map, depth + 1);
            result = obj;
            return true;
        }

        private static object NewInstance(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return type.GetConstructor(flags, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }
    }
}
