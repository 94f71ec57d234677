// Stand-in for tolua's LuaInterface.ToLua and LuaDLL (stack helpers of the generated wraps) over KeraLua.
using System;
using System.Linq.Expressions;
using System.Reflection;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public static class ToLua
    {
        public static void CheckArgsCount(IntPtr L, int count)
        {
            int c = LuaDLL.lua_gettop(L);
            if (c != count)
            {
                throw new LuaException("no overload for method takes '" + c + "' arguments");
            }
        }

        public static object ToObject(IntPtr L, int stackPos) => LuaState.Get(L, out KeraLua.Lua l).ToCs(l, stackPos);

        // nil gives null; otherwise a pushed C# object of type t.
        public static object CheckObject(IntPtr L, int stackPos, Type t)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            if (IsNil(l, stackPos))
            {
                return null;
            }
            object o = s.UserObject(l, stackPos);
            if (t.IsInstanceOfType(o))
            {
                return o;
            }
            throw ArgError(L, stackPos, t.Name);
        }

        public static object CheckObject<T>(IntPtr L, int stackPos) => CheckObject(L, stackPos, typeof(T));

        // As in tolua: a Lua string, or nil (null); numbers are rejected.
        public static string CheckString(IntPtr L, int stackPos)
        {
            KeraLua.Lua l = LuaState.Wrap(L);
            if (IsNil(l, stackPos))
            {
                return null;
            }
            if (l.Type(stackPos) == LuaType.String)
            {
                return l.ToString(stackPos, false);
            }
            throw ArgError(L, stackPos, "string");
        }

        public static byte[] CheckByteBuffer(IntPtr L, int stackPos)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            if (IsNil(l, stackPos))
            {
                return null;
            }
            if (l.Type(stackPos) == LuaType.String)
            {
                return l.ToBuffer(stackPos, false);
            }
            switch (s.UserObject(l, stackPos))
            {
                case byte[] b:
                    return b;
                case LuaByteBuffer bb:
                    return bb.buffer;
            }
            throw ArgError(L, stackPos, "string");
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int stackPos)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            if (IsNil(l, stackPos))
            {
                return null;
            }
            if (l.Type(stackPos) == LuaType.Function)
            {
                return s.NewFunction(l, stackPos);
            }
            throw ArgError(L, stackPos, "function");
        }

        // A Lua function becomes a delegate of type T that calls it (the first Lua result is the return value).
        public static Delegate CheckDelegate<T>(IntPtr L, int stackPos)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            if (IsNil(l, stackPos))
            {
                return null;
            }
            if (l.Type(stackPos) == LuaType.Function)
            {
                return MakeDelegate(typeof(T), s.NewFunction(l, stackPos));
            }
            if (s.UserObject(l, stackPos) is T d)
            {
                return d as Delegate;
            }
            throw ArgError(L, stackPos, typeof(T).Name);
        }

        // From a table {x=, y=, z=} (or {1, 2, 3}) or a pushed Vector3; anything else gives zero.
        public static Vector3 ToVector3(IntPtr L, int stackPos)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            if (l.Type(stackPos) == LuaType.Table)
            {
                return new Vector3(Field(l, stackPos, "x", 1, 0), Field(l, stackPos, "y", 2, 0), Field(l, stackPos, "z", 3, 0));
            }
            return s.UserObject(l, stackPos) is Vector3 v ? v : default;
        }

        // From a table {r=, g=, b=, a=} (or {r, g, b, a}; a defaults to 1) or a pushed Color.
        public static Color ToColor(IntPtr L, int stackPos)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            if (l.Type(stackPos) == LuaType.Table)
            {
                return new Color(Field(l, stackPos, "r", 1, 0), Field(l, stackPos, "g", 2, 0), Field(l, stackPos, "b", 3, 0), Field(l, stackPos, "a", 4, 1));
            }
            return s.UserObject(l, stackPos) is Color c ? c : default;
        }

        public static void Push(IntPtr L, object o) => LuaState.Get(L, out KeraLua.Lua l).Push(l, o);

        public static void PushObject(IntPtr L, object o) => LuaState.Get(L, out KeraLua.Lua l).Push(l, o);

        public static void PushSealed<T>(IntPtr L, T o) => LuaState.Get(L, out KeraLua.Lua l).Push(l, o);

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, o == null ? "null" : o.ToString());
            return 1;
        }

        internal static LuaException ArgError(IntPtr L, int stackPos, string expected)
        {
            LuaState s = LuaState.Get(L, out KeraLua.Lua l);
            object o = s.UserObject(l, stackPos);
            string got = o != null ? o.GetType().Name : l.TypeName(l.Type(stackPos));
            return new LuaException("bad argument #" + stackPos + " (expected " + expected + ", got " + got + ")");
        }

        static bool IsNil(KeraLua.Lua l, int stackPos)
        {
            LuaType t = l.Type(stackPos);
            return t == LuaType.Nil || t == LuaType.None;
        }

        static float Field(KeraLua.Lua l, int index, string key, int n, float def)
        {
            index = l.AbsIndex(index);
            l.PushString(key);
            if (l.RawGet(index) == LuaType.Nil)
            {
                l.Pop(1);
                l.RawGetInteger(index, n);
            }
            float v = l.IsNumber(-1) ? (float)l.ToNumber(-1) : def;
            l.Pop(1);
            return v;
        }

        static Delegate MakeDelegate(Type t, LuaFunction f)
        {
            MethodInfo invoke = t.GetMethod("Invoke");
            ParameterExpression[] ps = Array.ConvertAll(invoke.GetParameters(), p => Expression.Parameter(p.ParameterType, p.Name));
            Expression body = Expression.Call(Expression.Constant(f), typeof(LuaFunction).GetMethod("Call", new[] { typeof(object[]) }),
                Expression.NewArrayInit(typeof(object), Array.ConvertAll(ps, p => (Expression)Expression.Convert(p, typeof(object)))));
            if (invoke.ReturnType != typeof(void))
            {
                body = Expression.Call(typeof(ToLua).GetMethod(nameof(First), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(invoke.ReturnType), body);
            }
            return Expression.Lambda(t, body, ps).Compile();
        }

        static R First<R>(object[] results)
        {
            object o = results.Length > 0 ? results[0] : null;
            return o == null ? default : o is R r ? r : (R)Convert.ChangeType(o, typeof(R));
        }
    }

    public static class LuaDLL
    {
        public static void lua_pushboolean(IntPtr L, bool value) => LuaState.Wrap(L).PushBoolean(value);

        public static void lua_pushstring(IntPtr L, string str)
        {
            if (str == null)
            {
                LuaState.Wrap(L).PushNil();
            }
            else
            {
                LuaState.Wrap(L).PushString(str);
            }
        }

        public static void lua_pushnumber(IntPtr L, double number) => LuaState.Wrap(L).PushNumber(number);

        public static void lua_pushinteger(IntPtr L, long n) => LuaState.Wrap(L).PushInteger(n);

        public static int lua_gettop(IntPtr L) => LuaState.Wrap(L).GetTop();

        // Numbers and numeric strings, as luaL_checknumber.
        public static double luaL_checknumber(IntPtr L, int stackPos)
        {
            KeraLua.Lua l = LuaState.Wrap(L);
            if (!l.IsNumber(stackPos))
            {
                // The native luaL_checknumber raises a Lua error and never returns to its caller;
                // this stub throws a LuaException into the C# caller instead.
                throw ToLua.ArgError(L, stackPos, "number");
            }
            return l.ToNumber(stackPos);
        }

        public static bool luaL_checkboolean(IntPtr L, int stackPos)
        {
            KeraLua.Lua l = LuaState.Wrap(L);
            if (l.Type(stackPos) != LuaType.Boolean)
            {
                throw ToLua.ArgError(L, stackPos, "boolean");
            }
            return l.ToBoolean(stackPos);
        }

        // Records the error and returns a sentinel; the caller's Lua wrapper raises it (no longjmp through C#).
        public static int luaL_throw(IntPtr L, string message) => LuaState.Fail(message);

        public static int toluaL_exception(IntPtr L, Exception e, object o = null) => LuaState.Fail(e.Message);
    }
}
