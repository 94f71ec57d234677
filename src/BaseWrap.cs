/*
 * Exposes the Base MonoBehaviour class to Lua, registering an equality metamethod and a string
 * conversion metamethod.
 */
using System;
using LuaInterface;
using UnityEngine;

public class BaseWrap
{
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object first = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object second = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// Unity's overloaded == is used, so a destroyed Unity object compares equal to null.
			bool equal = first == second;
			LuaDLL.lua_pushboolean(L, equal);
			return 1;
		}
		catch (Exception ex)
		{
			// Turns the exception into a Lua error instead of letting it escape the native
			// callback.
			return LuaDLL.toluaL_exception(L, ex);
		}
	}

	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Base), typeof(MonoBehaviour), null);
		L.RegFunction("__eq", new LuaCSFunction(BaseWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}
}
