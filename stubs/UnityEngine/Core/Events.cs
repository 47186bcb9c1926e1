// Stand-in for UnityEngine.Events (Unity is not available here): UnityAction delegates and UnityEvents with persistent (inspector) and runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Persistent calls are kept as plain delegates in this stub, unlike Unity, which stores
        /// them as serialized target-and-method entries set up in the inspector.
        /// </summary>
        private List<Delegate> m_PersistentCalls = new List<Delegate>();
        [NonSerialized] private List<Delegate> m_Calls = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        internal void AddPersistent(Delegate call)
        {
            if (call != null)
            {
                m_PersistentCalls.Add(call);
            }
        }

        internal void AddRuntime(Delegate call)
        {
            if (call != null)
            {
                m_Calls.Add(call);
            }
        }

        internal void RemoveRuntime(Delegate call)
        {
            m_Calls.RemoveAll(d => d.Equals(call));
        }

        internal List<Delegate> Snapshot()
        {
            List<Delegate> all = new List<Delegate>(m_PersistentCalls.Count + m_Calls.Count);
            all.AddRange(m_PersistentCalls);
            all.AddRange(m_Calls);
            all.RemoveAll(d => d.Target is Object target && Object.IsNull(target));
            return all;
        }

        public override string ToString()
        {
            return base.ToString() + " " + GetType().FullName;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddRuntime(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveRuntime(call);
        }

        /// <summary>
        /// Public on the event in this stub, unlike Unity, whose UnityEvent has no such member and
        /// adds persistent listeners only through the editor-side UnityEventTools.
        /// </summary>
        public void AddPersistentListener(UnityAction call)
        {
            AddPersistent(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddRuntime(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveRuntime(call);
        }

        public void AddPersistentListener(UnityAction<T0> call)
        {
            AddPersistent(call);
        }

        public void AddPersistentListener(UnityAction call)
        {
            AddPersistent(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Snapshot())
            {
                if (call is UnityAction<T0> withArg)
                {
                    withArg(arg0);
                }
                else
                {
                    ((UnityAction)call)();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddRuntime(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveRuntime(call);
        }

        public void AddPersistentListener(UnityAction<T0, T1> call)
        {
            AddPersistent(call);
        }

        public void AddPersistentListener(UnityAction call)
        {
            AddPersistent(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Snapshot())
            {
                if (call is UnityAction<T0, T1> withArgs)
                {
                    withArgs(arg0, arg1);
                }
                else
                {
                    ((UnityAction)call)();
                }
            }
        }
    }
}
