/*
 * Null-tolerant invocation for Action delegates with zero to four arguments, written as extension
 * calls such as callback.SafeInvoke(). A null delegate is simply skipped. Exceptions thrown by the
 * delegate still propagate to the caller.
 */
using System;

namespace Ext
{
    public static class ActionUtility
    {
        public static void SafeInvoke(this Action act)
        {
            if (act != null)
            {
                act();
            }
        }

        public static void SafeInvoke<T>(this Action<T> act, T arg1)
        {
            if (act != null)
            {
                act(arg1);
            }
        }

        public static void SafeInvoke<T, T2>(this Action <T, T2> act, T arg1, T2 arg2)
        {
            if (act != null)
            {
                act(arg1, arg2);
            }
        }

        public static void SafeInvoke<T, T2, T3>(this Action <T, T2, T3> act, T arg1, T2 arg2, T3 arg3)
        {
            if (act != null)
            {
                act(arg1, arg2, arg3);
            }
        }

        public static void SafeInvoke<T, T2, T3, T4>(this Action <T, T2, T3, T4> act, T arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            if (act != null)
            {
                act(arg1, arg2, arg3, arg4);
            }
        }
    }
}
