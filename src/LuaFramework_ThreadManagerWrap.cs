/// <summary>
/// Exposes LuaFramework.ThreadManager to Lua: Register binds AddEvent, equality and tostring under
/// a Lua class based on Manager. Each wrapper validates its argument count, reads the manager from
/// slot 1, forwards the typed arguments and turns exceptions into Lua errors.
/// </summary>
public class LuaFramework_ThreadManagerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(LuaFramework.ThreadManager), typeof(Manager), null);
		L.RegFunction("AddEvent", LuaFramework_ThreadManagerWrap.AddEvent);
		L.RegFunction("__eq", LuaFramework_ThreadManagerWrap.op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int AddEvent(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			LuaFramework.ThreadManager threadManager = (LuaFramework.ThreadManager)LuaInterface.ToLua.CheckObject<LuaFramework.ThreadManager>(L, 1);
			ThreadEvent threadEvent = (ThreadEvent)LuaInterface.ToLua.CheckObject<ThreadEvent>(L, 2);
			// CheckDelegate obtains from slot 3 an Action<NotiData> that AddEvent receives as the
			// event's callback.
			System.Action<NotiData> action = (System.Action<NotiData>)LuaInterface.ToLua.CheckDelegate<System.Action<NotiData>>(L, 3);
			threadManager.AddEvent(threadEvent, action);
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object first = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object second = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Unity's overloaded == makes a destroyed manager equal to nil.
			bool equal = first == second;
			LuaInterface.LuaDLL.lua_pushboolean(L, equal);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
	}
}
