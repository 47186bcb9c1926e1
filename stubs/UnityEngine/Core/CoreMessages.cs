// Stand-in helper (Unity is not available here): finds and calls Unity messages (Awake, Update, ...) by name, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    internal static class CoreMessages
    {
        internal const int Awake = 0;
        internal const int OnEnable = 1;
        internal const int Start = 2;
        internal const int FixedUpdate = 3;
        internal const int Update = 4;
        internal const int LateUpdate = 5;
        internal const int OnDisable = 6;
        internal const int OnDestroy = 7;

        private static readonly string[] s_Names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        private static readonly Dictionary<Type, Func<object, object>[]> s_Tables = new Dictionary<Type, Func<object, object>[]>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Func<object, object>[] TableFor(Type type)
        {
            if (!s_Tables.TryGetValue(type, out Func<object, object>[] table))
            {
                table = new Func<object, object>[s_Names.Length];
                for (int i = 0; i < s_Names.Length; i++)
                {
                    MethodInfo method = FindMethod(type, s_Names[i], 0);
                    table[i] = method != null ? Compile(type, method) : null;
                }
                s_Tables[type] = table;
            }
            return table;
        }

        private static Func<object, object> Compile(Type type, MethodInfo method)
        {
            try
            {
                ParameterExpression target = Expression.Parameter(typeof(object), "target");
                Expression call = Expression.Call(Expression.Convert(target, type), method);
                Expression body = method.ReturnType == typeof(void)
                    ? Expression.Block(call, Expression.Constant(null, typeof(object)))
                    : Expression.Convert(call, typeof(object));
                return Expression.Lambda<Func<object, object>>(body, target).Compile();
            }
            catch (Exception)
            {
                return target => method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        internal static MethodInfo FindWithArgument(Type type, string name, object arg, out bool passArg)
        {
            if (!s_Named.TryGetValue((type, name), out MethodInfo[] pair))
            {
                pair = new[] { FindMethod(type, name, 1), FindMethod(type, name, 0) };
                s_Named[(type, name)] = pair;
            }
            MethodInfo withArg = pair[0];
            if (withArg != null && (arg == null ? !withArg.GetParameters()[0].ParameterType.IsValueType : withArg.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
            {
                passArg = true;
                return withArg;
            }
            passArg = false;
            return pair[1];
        }

        internal static void Send(Object target, int message)
        {
            Func<object, object>[] table = target is Component c ? c.Messages : TableFor(target.GetType());
            Func<object, object> call = table[message];
            if (call == null)
            {
                return;
            }
            try
            {
                object result = call(target);
                // Any message method returning IEnumerator becomes a coroutine here; Unity runs
                // Start that way but reports an error for Update, LateUpdate or FixedUpdate
                // written as coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Host.ReportException(e);
            }
        }

        internal static void Invoke(Object target, MethodInfo method, object[] args)
        {
            try
            {
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Host.ReportException(e);
            }
        }
    }
}
