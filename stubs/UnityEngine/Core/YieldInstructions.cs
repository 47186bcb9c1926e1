// Stand-in for Unity's coroutine yield instructions (Unity is not available here); CoreCoroutines interprets them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal CoreCoroutines.WaitKind m_Wait;
        internal object m_WaitObject;
        internal double m_WaitUntil;
        internal int m_YieldFrame;
        internal int m_YieldPass;
        internal bool m_Running;
        internal bool m_Done;
        internal bool m_Stopped;
        internal List<Coroutine> m_Waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double m_WaitUntilTime = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0)
                {
                    m_WaitUntilTime = Time.s_UnscaledTime + waitTime;
                }
                bool wait = Time.s_UnscaledTime < m_WaitUntilTime - CoreCoroutines.TimeEpsilon;
                if (!wait)
                {
                    Reset();
                }
                return wait;
            }
        }

        public override void Reset()
        {
            m_WaitUntilTime = -1;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;
        private bool m_AllowSceneActivation = true;

        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        /// <summary>
        /// priority is only stored, and nothing in this class reads it. Unity uses it to order
        /// pending loads.
        /// </summary>
        public int priority { get; set; }

        /// <summary>
        /// allowSceneActivation is only stored here, and Complete ignores it. In Unity, a scene
        /// load held with false stays at progress 0.9, and isDone stays false until the flag is set
        /// back to true.
        /// </summary>
        public bool allowSceneActivation
        {
            get { return m_AllowSceneActivation; }
            set { m_AllowSceneActivation = value; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove
            {
                m_Completed -= value;
            }
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            if (handlers != null)
            {
                foreach (Action<AsyncOperation> handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler(this);
                    }
                    catch (Exception e)
                    {
                        Host.ReportException(e);
                    }
                }
            }
        }
    }
}
