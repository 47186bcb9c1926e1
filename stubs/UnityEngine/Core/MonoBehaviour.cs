// Stand-in for UnityEngine.MonoBehaviour (Unity is not available here): coroutines; messages are called by CoreRuntime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine logs an error and returns null in this stub, unlike Unity, which
            // throws a NullReferenceException.
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null (" + name + ").");
                return null;
            }
            if (m_Destroyed || m_GameObject == null || m_GameObject.m_IsAsset || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoreCoroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                CoreCoroutines.Stop(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                if (ReferenceEquals(co.m_Routine, routine))
                {
                    CoreCoroutines.Stop(co);
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                CoreCoroutines.Stop(co);
            }
        }
    }
}
