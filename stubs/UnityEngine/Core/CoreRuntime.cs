// Stand-in helper (Unity is not available here): the object registry, activation (Awake/OnEnable/OnDisable), Start, update phases and destruction.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class CoreRuntime
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal static readonly List<GameObject> s_Assets = new List<GameObject>();
        private static readonly List<GameObject> s_Deferred = new List<GameObject>();
        private static readonly List<Component> s_PendingStarts = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<Component> s_Scratch = new List<Component>();
        internal static int s_BuildDepth;
        internal static int s_PrefabDepth;
        private static int s_Version;
        private static readonly Dictionary<Type, KeyValuePair<int, List<Component>>> s_ByType = new Dictionary<Type, KeyValuePair<int, List<Component>>>();

        internal static void Register(GameObject go, bool hold)
        {
            s_Version++;
            if (s_PrefabDepth > 0)
            {
                go.m_IsAsset = true;
                s_Assets.Add(go);
                return;
            }
            go.m_Scene = SceneManager.TargetScene;
            s_Live.Add(go);
            if (s_BuildDepth > 0)
            {
                go.m_Pending = true;
                s_Deferred.Add(go);
            }
            else if (hold)
            {
                go.m_Pending = true;
            }
        }

        internal static void ReleaseHeld(List<GameObject> objects)
        {
            if (s_BuildDepth > 0)
            {
                return;
            }
            foreach (GameObject go in objects)
            {
                go.m_Pending = false;
            }
        }

        internal static void BeginBuild()
        {
            s_BuildDepth++;
        }

        internal static void EndBuild()
        {
            if (--s_BuildDepth > 0)
            {
                return;
            }
            GameObject[] built = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (GameObject go in built)
            {
                go.m_Pending = false;
            }
            foreach (GameObject go in built)
            {
                RefreshOne(go);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset || go.m_Destroying)
            {
                return;
            }
            RefreshOne(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_Parent == go.m_Transform)
                {
                    RefreshTree(child.m_GameObject);
                }
            }
        }

        private static void RefreshOne(GameObject go)
        {
            if (go.m_Destroyed || go.m_IsAsset || go.m_Pending || go.m_Destroying)
            {
                return;
            }
            if (!go.activeInHierarchy)
            {
                CoreCoroutines.StopAllOn(go);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                RefreshComponent(c);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || go == null || go.m_Destroyed || go.m_IsAsset || go.m_Pending || go.m_Destroying)
            {
                return;
            }
            if (!go.activeInHierarchy)
            {
                if (c.m_EnabledState)
                {
                    c.m_EnabledState = false;
                    CoreMessages.Send(c, CoreMessages.OnDisable);
                }
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                CoreMessages.Send(c, CoreMessages.Awake);
                if (c.m_Destroyed || !go.activeInHierarchy || go.m_Destroying)
                {
                    return;
                }
            }
            bool wanted = c.WantsEnabled;
            if (wanted && !c.m_EnabledState)
            {
                c.m_EnabledState = true;
                if (!c.m_Started && !c.m_StartQueued)
                {
                    c.m_StartQueued = true;
                    s_PendingStarts.Add(c);
                }
                CoreMessages.Send(c, CoreMessages.OnEnable);
            }
            else if (!wanted && c.m_EnabledState)
            {
                c.m_EnabledState = false;
                CoreMessages.Send(c, CoreMessages.OnDisable);
            }
        }

        internal static void RunPendingStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStarts.Count > 0; guard++)
            {
                Component[] batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledState)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    CoreMessages.Send(c, CoreMessages.Start);
                }
            }
        }

        internal static void RunPhase(int message)
        {
            s_Scratch.Clear();
            int count = s_Live.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject go = s_Live[i];
                if (go.m_Destroyed)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (c.m_EnabledState && c.m_Started && c.Messages[message] != null)
                    {
                        s_Scratch.Add(c);
                    }
                }
            }
            Component[] snapshot = s_Scratch.ToArray();
            s_Scratch.Clear();
            foreach (Component c in snapshot)
            {
                if (!c.m_Destroyed && c.m_EnabledState)
                {
                    CoreMessages.Send(c, message);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_PendingDestroys.Count - 1; i >= 0; i--)
                {
                    KeyValuePair<Object, double> entry = s_PendingDestroys[i];
                    if (Object.IsNull(entry.Key))
                    {
                        s_PendingDestroys.RemoveAt(i);
                    }
                    else if (entry.Value <= Time.s_Time + CoreCoroutines.TimeEpsilon)
                    {
                        s_PendingDestroys.RemoveAt(i);
                        due.Insert(0, entry.Key);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                // Any other object is only flagged as destroyed and gets no OnDestroy here,
                // whereas Unity sends OnDestroy to a ScriptableObject when it is destroyed.
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root.m_Destroying)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            CollectTree(root, all);
            foreach (GameObject go in all)
            {
                go.m_Destroying = true;
            }
            foreach (GameObject go in all)
            {
                CoreCoroutines.StopAllOn(go);
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && c.m_EnabledState)
                    {
                        c.m_EnabledState = false;
                        CoreMessages.Send(c, CoreMessages.OnDisable);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && c.m_Awoken)
                    {
                        CoreMessages.Send(c, CoreMessages.OnDestroy);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                CoreCoroutines.StopAllOn(go);
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
            }
            root.m_Transform.AttachRaw(null);
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectTree(child.m_GameObject, all);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
            if (c.m_EnabledState)
            {
                c.m_EnabledState = false;
                CoreMessages.Send(c, CoreMessages.OnDisable);
            }
            if (c.m_Awoken && !c.m_Destroyed)
            {
                CoreMessages.Send(c, CoreMessages.OnDestroy);
            }
            c.m_Destroyed = true;
            if (c.m_GameObject != null)
            {
                c.m_GameObject.m_Components.Remove(c);
            }
        }

        internal static void Compact()
        {
            if (s_Live.RemoveAll(go => go.m_Destroyed) > 0)
            {
                s_Version++;
            }
            s_Assets.RemoveAll(go => go.m_Destroyed);
        }

        internal static void Clear()
        {
            foreach (GameObject go in s_Live)
            {
                MarkDestroyed(go);
            }
            foreach (GameObject go in s_Assets)
            {
                MarkDestroyed(go);
            }
            s_Live.Clear();
            s_Assets.Clear();
            s_Deferred.Clear();
            s_PendingStarts.Clear();
            s_PendingDestroys.Clear();
            s_BuildDepth = 0;
            s_PrefabDepth = 0;
            s_ByType.Clear();
            s_Version++;
            CoreCoroutines.Clear();
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                c.m_EnabledState = false;
            }
            go.m_Destroyed = true;
        }

        internal static void Changed()
        {
            s_Version++;
        }

        private static List<Component> ComponentsOfType(Type type)
        {
            if (s_ByType.TryGetValue(type, out KeyValuePair<int, List<Component>> cached) && cached.Key == s_Version)
            {
                return cached.Value;
            }
            List<Component> list = new List<Component>();
            foreach (GameObject go in s_Live)
            {
                if (go.m_Destroyed)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        list.Add(c);
                    }
                }
            }
            s_ByType[type] = new KeyValuePair<int, List<Component>>(s_Version, list);
            return list;
        }

        internal static List<Object> FindObjectList(Type type, bool includeInactive)
        {
            List<Object> result = new List<Object>();
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in s_Live)
                {
                    if (!go.m_Destroyed && (includeInactive || go.activeInHierarchy))
                    {
                        result.Add(go);
                    }
                }
                if (type == typeof(GameObject))
                {
                    return result;
                }
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
            {
                foreach (Component c in ComponentsOfType(type))
                {
                    if (!c.m_Destroyed && c.m_GameObject.m_Transform != null && (includeInactive || c.m_GameObject.activeInHierarchy))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = FindObjectList(type, includeInactive);
            Object[] result = type.IsInterface || type == typeof(Object) ? new Object[found.Count] : (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains("/"))
            {
                string trimmed = name.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                foreach (GameObject go in s_Live)
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Name == rootName)
                    {
                        Transform found = slash < 0 ? go.m_Transform : go.m_Transform.Find(trimmed.Substring(slash + 1));
                        if (found != null && found.m_GameObject.activeInHierarchy)
                        {
                            return found.m_GameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in s_Live)
            {
                if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal static T[] ToTypedArray<T>(Component[] components)
        {
            T[] result = new T[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                result[i] = (T)(object)components[i];
            }
            return result;
        }
    }
}
