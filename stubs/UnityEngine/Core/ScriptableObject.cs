// Stand-in for UnityEngine.ScriptableObject (Unity is not available here): a data asset; CreateInstance calls Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            CoreMessages.Send(instance, CoreMessages.Awake);
            CoreMessages.Send(instance, CoreMessages.OnEnable);
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
