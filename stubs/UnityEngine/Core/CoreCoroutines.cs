// Stand-in helper (Unity is not available here): the coroutine scheduler behind MonoBehaviour.StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoreCoroutines
    {
        internal const double TimeEpsilon = 1e-5;

        internal enum WaitKind
        {
            None,
            Frame,
            Seconds,
            FixedUpdate,
            EndOfFrame,
            Coroutine,
            Async
        }

        private static readonly List<Coroutine> s_All = new List<Coroutine>();
        private static int s_Pass;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            s_All.Add(co);
            owner.m_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co.m_Done || co.m_Stopped)
            {
                return;
            }
            co.m_Stopped = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        internal static void StopAllOn(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour mb && mb.m_Coroutines.Count > 0)
                {
                    mb.StopAllCoroutines();
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in s_All)
            {
                co.m_Stopped = true;
            }
            s_All.Clear();
        }

        private static void Advance(Coroutine co)
        {
            if (co.m_Running || co.m_Done || co.m_Stopped)
            {
                return;
            }
            co.m_Wait = WaitKind.None;
            co.m_WaitObject = null;
            bool finished = false;
            co.m_Running = true;
            try
            {
                while (true)
                {
                    IEnumerator top = co.m_Stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Host.ReportException(e);
                        finished = true;
                        break;
                    }
                    if (co.m_Stopped)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        co.m_Stack.Pop();
                        if (co.m_Stack.Count == 0)
                        {
                            finished = true;
                            break;
                        }
                        continue;
                    }
                    if (SetWait(co, top.Current))
                    {
                        return;
                    }
                }
            }
            finally
            {
                co.m_Running = false;
            }
            if (finished)
            {
                Finish(co);
            }
        }

        private static bool SetWait(Coroutine co, object yielded)
        {
            co.m_YieldFrame = Time.s_FrameCount;
            co.m_YieldPass = s_Pass;
            co.m_WaitObject = yielded;
            switch (yielded)
            {
                case null:
                    co.m_Wait = WaitKind.Frame;
                    return true;
                case WaitForSeconds wait:
                    co.m_Wait = WaitKind.Seconds;
                    co.m_WaitUntil = Time.s_Time + wait.m_Seconds;
                    return true;
                case WaitForFixedUpdate _:
                    co.m_Wait = WaitKind.FixedUpdate;
                    return true;
                case WaitForEndOfFrame _:
                    co.m_Wait = WaitKind.EndOfFrame;
                    return true;
                case Coroutine other:
                    if (other.m_Done)
                    {
                        return false;
                    }
                    co.m_Wait = WaitKind.Coroutine;
                    if (other.m_Waiters == null)
                    {
                        other.m_Waiters = new List<Coroutine>();
                    }
                    other.m_Waiters.Add(co);
                    return true;
                case AsyncOperation op:
                    if (op.isDone)
                    {
                        return false;
                    }
                    co.m_Wait = WaitKind.Async;
                    return true;
                case CustomYieldInstruction custom:
                    // As in Unity, a yielded WaitUntil (or any custom instruction) is first checked on the next frame.
                    co.m_Stack.Push(custom);
                    co.m_Wait = WaitKind.Frame;
                    return true;
                case IEnumerator nested:
                    if (co.m_Stack.Count > 500)
                    {
                        Host.ReportException(new InvalidOperationException("Coroutine nesting is too deep (a routine yields itself?)."));
                        co.m_Wait = WaitKind.Frame;
                        return true;
                    }
                    co.m_Stack.Push(nested);
                    return false;
                default:
                    co.m_Wait = WaitKind.Frame;
                    return true;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            List<Coroutine> waiters = co.m_Waiters;
            co.m_Waiters = null;
            if (waiters == null)
            {
                return;
            }
            foreach (Coroutine waiter in waiters)
            {
                if (waiter.m_Wait == WaitKind.Coroutine && ReferenceEquals(waiter.m_WaitObject, co))
                {
                    Advance(waiter);
                }
            }
        }

        internal static void ResumeFixedUpdate()
        {
            ResumePass(WaitKind.FixedUpdate);
        }

        internal static void ResumeFrame()
        {
            ResumePass(WaitKind.Frame);
        }

        internal static void ResumeEndOfFrame()
        {
            ResumePass(WaitKind.EndOfFrame);
        }

        private static void ResumePass(WaitKind phase)
        {
            s_Pass++;
            int pass = s_Pass;
            Coroutine[] snapshot = s_All.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.m_Done || co.m_Stopped || co.m_Running)
                {
                    continue;
                }
                if (Object.IsNull(co.m_Owner) || co.m_Owner.m_GameObject == null || !co.m_Owner.m_GameObject.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                if (Ready(co, phase, pass))
                {
                    Advance(co);
                }
            }
            s_All.RemoveAll(c => c.m_Done || c.m_Stopped);
        }

        private static bool Ready(Coroutine co, WaitKind phase, int pass)
        {
            switch (co.m_Wait)
            {
                case WaitKind.Frame:
                    return phase == WaitKind.Frame && Time.s_FrameCount > co.m_YieldFrame;
                case WaitKind.Seconds:
                    return phase == WaitKind.Frame && Time.s_FrameCount > co.m_YieldFrame && Time.s_Time >= co.m_WaitUntil - TimeEpsilon;
                case WaitKind.Async:
                    return phase == WaitKind.Frame && ((AsyncOperation)co.m_WaitObject).isDone;
                case WaitKind.FixedUpdate:
                    return phase == WaitKind.FixedUpdate && co.m_YieldPass < pass;
                case WaitKind.EndOfFrame:
                    return phase == WaitKind.EndOfFrame && co.m_YieldPass < pass;
                default:
                    return false;
            }
        }
    }
}
