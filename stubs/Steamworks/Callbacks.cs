// Stand-in for Steamworks.NET's callbacks and their result structs (Steam is not available here); only the host dispatches them.
using System.Collections.Generic;

namespace Steamworks
{
    public abstract class Callback
    {
        internal static readonly List<Callback> s_Registered = new List<Callback>();

        internal abstract void Dispatch(object param);
    }

    public sealed class Callback<T> : Callback where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            s_Registered.Add(callback);
            return callback;
        }

        internal override void Dispatch(object param)
        {
            if (param is T value)
            {
                _func(value);
            }
        }
    }

    public abstract class CallResult
    {
    }

    public sealed class CallResult<T> : CallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate _func;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        /// <summary>
        /// func is never called here and there is no Set, whereas in Steamworks.NET a CallResult is
        /// bound to an API call with Set and receives its result.
        /// </summary>
        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct NumberOfCurrentPlayers_t
    {
        public byte m_bSuccess;
        public int m_cPlayers;
    }
}
