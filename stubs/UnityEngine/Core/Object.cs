// Stand-in for UnityEngine.Object (Unity is not available here): names, fake null, Destroy, Instantiate, FindObjectsOfType.
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;

        [NonSerialized] internal int m_InstanceID;
        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = NextInstanceID();
        }

        internal static int NextInstanceID()
        {
            return ++s_NextInstanceID;
        }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        /// <summary>
        /// Returns the stored name even after the object is destroyed, whereas Unity throws when a
        /// destroyed object's name is read.
        /// </summary>
        internal virtual string GetObjectName()
        {
            return m_Name;
        }

        internal virtual void SetObjectName(string value)
        {
            m_Name = value;
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Compares references only, so a destroyed object does not Equal null here, while Unity's
        /// Equals applies the same destroyed-is-null rule as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static void Destroy(Object obj)
        {
            CoreRuntime.QueueDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            CoreRuntime.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            CoreRuntime.DestroyNow(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so this acts like the one-argument overload, while
        /// Unity refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            CoreRuntime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            SceneManagement.SceneManager.MoveToDontDestroyOnLoad(target);
        }

        public static Object Instantiate(Object original)
        {
            return CoreCloner.Instantiate(original, null, CoreCloner.Placement.World, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return CoreCloner.Instantiate(original, parent, CoreCloner.Placement.Local, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return CoreCloner.Instantiate(original, parent, instantiateInWorldSpace ? CoreCloner.Placement.World : CoreCloner.Placement.Local, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return CoreCloner.Instantiate(original, null, CoreCloner.Placement.Pose, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return CoreCloner.Instantiate(original, parent, CoreCloner.Placement.Pose, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return CoreRuntime.FindObjects(type, false);
        }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            return CoreRuntime.FindObjects(type, includeInactive);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            System.Collections.Generic.List<Object> found = CoreRuntime.FindObjectList(typeof(T), includeInactive);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        public static Object FindObjectOfType(Type type)
        {
            System.Collections.Generic.List<Object> found = CoreRuntime.FindObjectList(type, false);
            return found.Count > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }
}
