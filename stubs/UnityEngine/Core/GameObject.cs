// Stand-in for UnityEngine.GameObject (Unity is not available here): components, activation, hierarchy search.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal bool m_Pending;
        [NonSerialized] internal bool m_Destroying;
        [NonSerialized] internal SceneData m_Scene;
        [NonSerialized] internal int m_Layer;
        [NonSerialized] internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object", null)
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            AttachRaw(rect ? new RectTransform() : new Transform());
            CoreRuntime.Register(this, false);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (type != typeof(Transform) && type != typeof(RectTransform))
                    {
                        AddComponent(type);
                    }
                }
            }
        }

        internal GameObject(string name, bool raw)
        {
            m_Name = name;
        }

        internal void AttachRaw(Component component)
        {
            CoreRuntime.Changed();
            component.m_GameObject = this;
            if (component is Transform t)
            {
                m_Transform = t;
                m_Components.Insert(0, t);
            }
            else
            {
                m_Components.Add(component);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an
            // error for other values.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored as the tag here, whereas Unity throws when the tag is not
            // defined in the project's tag list.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // A tag that is not defined simply compares unequal here, while Unity reports an error
            // for it.
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Scene scene
        {
            get { return new Scene(SceneOf()); }
        }

        internal SceneData SceneOf()
        {
            Transform t = m_Transform;
            while (t != null && t.m_Parent != null)
            {
                t = t.m_Parent;
            }
            return t != null ? t.m_GameObject.m_Scene : m_Scene;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            CoreRuntime.RefreshTree(this);
        }

        public static GameObject Find(string name)
        {
            return CoreRuntime.FindGameObject(name);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null)
            {
                throw new ArgumentNullException(nameof(componentType));
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType.Name + "' is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return ToRectTransform();
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachRaw(component);
            CoreRuntime.RefreshComponent(component);
            return component;
        }

        private RectTransform ToRectTransform()
        {
            if (m_Transform is RectTransform existing)
            {
                return existing;
            }
            Transform old = m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children)
            {
                child.m_Parent = rt;
            }
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            CoreRuntime.Changed();
            return rt;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            CollectOwn(type, result, false);
            return result.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return CoreRuntime.ToTypedArray<T>(GetComponents(typeof(T)));
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result, true);
            return result.Count > 0 ? result[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result, false);
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return CoreRuntime.ToTypedArray<T>(GetComponentsInChildren(typeof(T), false));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return CoreRuntime.ToTypedArray<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentInParent(type, false);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectInParents(type, includeInactive, result, true);
            return result.Count > 0 ? result[0] : null;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T), false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            CollectInParents(type, includeInactive, result, false);
            return result.ToArray();
        }

        public T[] GetComponentsInParent<T>()
        {
            return CoreRuntime.ToTypedArray<T>(GetComponentsInParent(typeof(T), false));
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return CoreRuntime.ToTypedArray<T>(GetComponentsInParent(typeof(T), includeInactive));
        }

        private bool CollectOwn(Type type, List<Component> result, bool firstOnly)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    result.Add(c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool CollectInChildren(Type type, bool includeInactive, List<Component> result, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            if (CollectOwn(type, result, firstOnly))
            {
                return true;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (child.m_GameObject.CollectInChildren(type, includeInactive, result, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        private void CollectInParents(Type type, bool includeInactive, List<Component> result, bool firstOnly)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (go.CollectOwn(type, result, firstOnly))
                {
                    return;
                }
            }
        }

        internal void SendEngineMessage(string methodName, object arg)
        {
            if (m_Destroyed || m_IsAsset || m_Pending)
            {
                return;
            }
            foreach (Component c in m_Components.ToArray())
            {
                // Components whose m_EnabledState is false are skipped here, whereas Unity also
                // sends collision and trigger messages to disabled MonoBehaviours.
                if (c.m_Destroyed || !c.m_EnabledState)
                {
                    continue;
                }
                MethodInfo method = CoreMessages.FindWithArgument(c.GetType(), methodName, arg, out bool passArg);
                if (method != null)
                {
                    CoreMessages.Invoke(c, method, passArg ? new object[] { arg } : null);
                }
            }
        }
    }
}
