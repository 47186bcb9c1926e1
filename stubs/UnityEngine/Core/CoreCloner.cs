// Stand-in helper (Unity is not available here): Object.Instantiate, copying serialized fields and remapping references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class CoreCloner
    {
        internal enum Placement
        {
            World,
            Local,
            Pose
        }

        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly s_Stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, Placement placement, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (Object.IsNull(parent))
            {
                parent = null;
            }
            if (original is GameObject go)
            {
                return CloneGameObject(go, parent, placement, position, rotation, out _);
            }
            if (original is Component component)
            {
                CloneGameObject(component.m_GameObject, parent, placement, position, rotation, out Dictionary<object, object> map);
                return (Object)map[component];
            }
            return CloneAsset(original);
        }

        private static Object CloneAsset(Object original)
        {
            Dictionary<object, object> map = NewMap();
            Object copy = (Object)CreateInstance(original.GetType());
            if (copy.m_InstanceID == 0)
            {
                copy.m_InstanceID = Object.NextInstanceID();
            }
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.m_Name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                CoreMessages.Send(copy, CoreMessages.Awake);
                CoreMessages.Send(copy, CoreMessages.OnEnable);
            }
            return copy;
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, Placement placement, Vector3 position, Quaternion rotation, out Dictionary<object, object> map)
        {
            map = NewMap();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneTree(original, map, pairs, made);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            root.m_Name = original.m_Name + "(Clone)";
            foreach (GameObject go in made)
            {
                CoreRuntime.Register(go, true);
            }
            Transform rt = root.m_Transform;
            Transform ot = original.m_Transform;
            if (placement == Placement.World)
            {
                rt.m_LocalPosition = ot.position;
                rt.m_LocalRotation = ot.rotation;
                rt.m_LocalScale = ot.lossyScale;
                rt.SetParent(parent, true);
            }
            else
            {
                rt.SetParent(parent, false);
            }
            if (placement == Placement.Pose)
            {
                rt.position = position;
                rt.rotation = rotation;
            }
            if (!root.m_IsAsset)
            {
                CoreRuntime.ReleaseHeld(made);
                CoreRuntime.RefreshTree(root);
            }
            return root;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> made)
        {
            GameObject go = new GameObject(original.m_Name, true);
            go.m_ActiveSelf = original.m_ActiveSelf;
            go.m_Layer = original.m_Layer;
            go.m_Tag = original.m_Tag;
            map[original] = go;
            made.Add(go);
            foreach (Component c in original.m_Components)
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachRaw(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in original.m_Transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.m_GameObject, map, pairs, made);
                childCopy.m_Transform.AttachRaw(go.m_Transform);
            }
            return go;
        }

        private static Dictionary<object, object> NewMap()
        {
            return new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        private static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            if (!s_Fields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(FieldFlags))
                    {
                        if (IsCopied(f))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                s_Fields[type] = fields;
            }
            return fields;
        }

        private static bool IsCopied(FieldInfo f)
        {
            if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (f.DeclaringType.Assembly == s_Stubs)
            {
                return true;
            }
            if (f.IsInitOnly)
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializable(f.FieldType, true);
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
            {
                return false;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            }
            if (t.Assembly == s_Stubs)
            {
                return true;
            }
            if (t.IsInterface || t.IsAbstract || IsSystemType(t))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsSystemType(Type t)
        {
            string ns = t.Namespace;
            return ns != null && (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal));
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                object value = f.GetValue(source);
                if (value == null && !typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(target) != null)
                {
                    continue;
                }
                f.SetValue(target, CopyValue(value, map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            // Delegates in copied fields are carried over, with their targets and closures
            // remapped into the clone; Unity's serializer keeps no delegates, so a clone there has
            // none.
            if (value is Delegate d)
            {
                return RemapDelegate(d, map);
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_Stubs || IsSystemType(t))
                {
                    return value;
                }
                object boxed = Activator.CreateInstance(t);
                CopyFields(value, boxed, map);
                return boxed;
            }
            // A reference already copied is reused, so two fields sharing one serializable object
            // still share one copy in the clone and cycles end; Unity's serializer, without
            // SerializeReference, gives each field its own copy.
            if (map.TryGetValue(value, out object known))
            {
                return known;
            }
            if (value is Array array)
            {
                if (array.Rank != 1)
                {
                    return value;
                }
                Array arrayCopy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return arrayCopy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList listCopy = (IList)Activator.CreateInstance(t);
                map[value] = listCopy;
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CopyValue(item, map));
                }
                return listCopy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictCopy = (IDictionary)Activator.CreateInstance(t);
                map[value] = dictCopy;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    dictCopy[CopyValue(entry.Key, map)] = CopyValue(entry.Value, map);
                }
                return dictCopy;
            }
            if (IsSystemType(t) || !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return value;
            }
            // The copy takes the value's runtime type, so a subclass stored in a base-typed field
            // stays a subclass; Unity's serializer, without SerializeReference, rebuilds it as the
            // field's declared type.
            object copy = CreateInstance(t);
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }

        private static object RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] parts = d.GetInvocationList();
            if (parts.Length > 1)
            {
                Delegate combined = null;
                foreach (Delegate part in parts)
                {
                    combined = Delegate.Combine(combined, (Delegate)RemapDelegate(part, map));
                }
                return combined;
            }
            object target = d.Target;
            if (target == null)
            {
                return d;
            }
            object newTarget = target;
            if (target is Object obj)
            {
                if (map.TryGetValue(obj, out object mapped))
                {
                    newTarget = mapped;
                }
            }
            else if (IsClosure(target.GetType()))
            {
                newTarget = CloneClosure(target, map);
            }
            if (ReferenceEquals(newTarget, target))
            {
                return d;
            }
            return Delegate.CreateDelegate(d.GetType(), newTarget, d.Method);
        }

        private static bool IsClosure(Type t)
        {
            return t.IsClass && t.IsDefined(typeof(CompilerGeneratedAttribute), false) && t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0;
        }

        private static object CloneClosure(object closure, Dictionary<object, object> map)
        {
            if (map.TryGetValue(closure, out object known))
            {
                return known;
            }
            bool changes = false;
            FieldInfo[] fields = closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] values = new object[fields.Length];
            map[closure] = closure;
            for (int i = 0; i < fields.Length; i++)
            {
                object value = fields[i].GetValue(closure);
                object newValue = value;
                if (value is Object obj && map.TryGetValue(obj, out object mapped))
                {
                    newValue = mapped;
                }
                else if (value != null && IsClosure(value.GetType()))
                {
                    newValue = CloneClosure(value, map);
                }
                values[i] = newValue;
                changes |= !ReferenceEquals(value, newValue);
            }
            if (!changes)
            {
                return closure;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(closure.GetType());
            map[closure] = copy;
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].SetValue(copy, values[i]);
            }
            return copy;
        }
    }
}
