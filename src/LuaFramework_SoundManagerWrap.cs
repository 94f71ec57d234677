/// <summary>
/// Exposes LuaFramework.SoundManager to Lua through ToLua: Register declares the Lua class with
/// Manager as its base and binds each wrapper below to a Lua name. Each wrapper checks the exact
/// argument count and reads the SoundManager from stack slot 1, so Lua calls it with colon syntax.
/// It then reads the remaining typed arguments, calls the matching C# method, pushes any result and
/// returns how many values it pushed. Any exception is handed to toluaL_exception, which reports it
/// as a Lua error instead of letting it cross the native boundary.
/// </summary>
public class LuaFramework_SoundManagerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every RegFunction call must sit between BeginClass and EndClass so it lands on this
		// class's table.
		L.BeginClass(typeof(LuaFramework.SoundManager), typeof(Manager), null);
		L.RegFunction("GotStringNotEmoji", LuaFramework_SoundManagerWrap.GotStringNotEmoji);
		L.RegFunction("PlaySound", LuaFramework_SoundManagerWrap.PlaySound);
		L.RegFunction("StopSound", LuaFramework_SoundManagerWrap.StopSound);
		L.RegFunction("SetVolume", LuaFramework_SoundManagerWrap.SetVolume);
		L.RegFunction("__eq", LuaFramework_SoundManagerWrap.op_Equality);
		// __tostring reuses the shared ToLua.op_ToString helper rather than a wrapper from this
		// class.
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GotStringNotEmoji(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.SoundManager soundManager = (LuaFramework.SoundManager)LuaInterface.ToLua.CheckObject<LuaFramework.SoundManager>(L, 1);
			string str = LuaInterface.ToLua.CheckString(L, 2);
			string o = soundManager.GotStringNotEmoji(str);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			// Returning 1 tells Lua that the one pushed string is the call's result.
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PlaySound(System.IntPtr L)
	{
		try
		{
			// Six slots: self, id, clip, playType, duration and interval, in that order.
			LuaInterface.ToLua.CheckArgsCount(L, 6);
			LuaFramework.SoundManager soundManager = (LuaFramework.SoundManager)LuaInterface.ToLua.CheckObject<LuaFramework.SoundManager>(L, 1);
			string id = LuaInterface.ToLua.CheckString(L, 2);
			UnityEngine.AudioClip ac = (UnityEngine.AudioClip)LuaInterface.ToLua.CheckObject(L, 3, typeof(UnityEngine.AudioClip));
			// luaL_checknumber yields a double, so the int cast truncates toward zero; for
			// example, 2.9 becomes 2.
			int playType = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			float duration = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
			float interval = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 6);
			soundManager.PlaySound(id, ac, playType, duration, interval);
			// Returns 0 because PlaySound produces no Lua-visible result.
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int StopSound(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			LuaFramework.SoundManager soundManager = (LuaFramework.SoundManager)LuaInterface.ToLua.CheckObject<LuaFramework.SoundManager>(L, 1);
			string id = LuaInterface.ToLua.CheckString(L, 2);
			soundManager.StopSound(id);
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, null);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetVolume(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			LuaFramework.SoundManager soundManager = (LuaFramework.SoundManager)LuaInterface.ToLua.CheckObject<LuaFramework.SoundManager>(L, 1);
			string id = LuaInterface.ToLua.CheckString(L, 2);
			float volume = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			soundManager.SetVolume(id, volume);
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
			// ToObject does not type-check, so either operand may be nil; a non-UnityEngine.Object
			// value makes the cast throw, and the catch turns that into a Lua error. The == below
			// is Unity's overloaded operator, so a destroyed object compares equal to nil.
			UnityEngine.Object first = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object second = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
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
