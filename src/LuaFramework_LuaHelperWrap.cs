/// <summary>
/// Exposes the static helpers of LuaFramework.LuaHelper to Lua as one library table named
/// LuaHelper, so Lua scripts can reach the managers, UI event hooks, scene changes, tracking calls
/// and small utilities. Register must run against a LuaState once, before any script calls these
/// names. Each Lua call then comes in through one of the static callbacks. Each callback checks the
/// exact argument count, reads arguments by 1-based stack position, calls the matching LuaHelper
/// method, and pushes any result. It returns how many values it pushed. Any managed exception is
/// turned into a Lua error instead of escaping into native code.
/// </summary>
public class LuaFramework_LuaHelperWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Opens the LuaHelper library table. Every RegFunction below is stored into that table, so
		// they must stay between this call and EndStaticLibs.
		L.BeginStaticLibs("LuaHelper");
		// Each string is the key Lua code calls, such as LuaHelper.GetType("..."). Renaming a key
		// breaks the Lua scripts that use it, even if the C# callback keeps its name.
		L.RegFunction("GetType", GetType);
		L.RegFunction("GetPanelManager", GetPanelManager);
		L.RegFunction("GetIAPHelper", GetIAPHelper);
		L.RegFunction("GetResManager", GetResManager);
		L.RegFunction("GetNetManager", GetNetManager);
		L.RegFunction("GetTimerManager", GetTimerManager);
		L.RegFunction("GetSoundManager", GetSoundManager);
		L.RegFunction("GetGameManager", GetGameManager);
		L.RegFunction("GetSDKManager", GetSDKManager);
		L.RegFunction("GetAiHelperManager", GetAiHelperManager);
		// OnCallLuaFunc and OnJsonCallFunc both take a Lua function as their last argument. That
		// function is handed on to LuaHelper, which decides when or whether to call it.
		L.RegFunction("OnCallLuaFunc", OnCallLuaFunc);
		L.RegFunction("OnJsonCallFunc", OnJsonCallFunc);
		L.RegFunction("MainDebug", MainDebug);
		L.RegFunction("AddClick", AddClick);
		L.RegFunction("AddEventTrigger", AddEventTrigger);
		L.RegFunction("RemoveLastEventTrigger", RemoveLastEventTrigger);
		L.RegFunction("RemoveAllEventTrigger", RemoveAllEventTrigger);
		L.RegFunction("AddEventTriggerWithSoundName", AddEventTriggerWithSoundName);
		L.RegFunction("AddEventDropdownValueChanged", AddEventDropdownValueChanged);
		L.RegFunction("AddEventToggleValueChanged", AddEventToggleValueChanged);
		L.RegFunction("AddEventToggleValueChangedWithSoundName", AddEventToggleValueChangedWithSoundName);
		L.RegFunction("AddEventInputEndEdit", AddEventInputEndEdit);
		L.RegFunction("ChangeScene", ChangeScene);
		L.RegFunction("DebugDrawLine", DebugDrawLine);
		L.RegFunction("AddComponentForLua", AddComponentForLua);
		L.RegFunction("newListString", newListString);
		L.RegFunction("Mathf_Lerp", Mathf_Lerp);
		L.RegFunction("PlayMovie", PlayMovie);
		L.RegFunction("HideUpdateLoading", HideUpdateLoading);
		L.RegFunction("renderTexture2Texture2D", renderTexture2Texture2D);
		L.RegFunction("AF_TrackEvent", AF_TrackEvent);
		L.RegFunction("FB_CompletedRegistrationEvent", FB_CompletedRegistrationEvent);
		L.RegFunction("FB_TrackLevelUp", FB_TrackLevelUp);
		L.RegFunction("AF_TrackPurchase", AF_TrackPurchase);
		L.RegFunction("FB_TrackEvent", FB_TrackEvent);
		L.RegFunction("FB_TrackPurchase", FB_TrackPurchase);
		L.RegFunction("FB_Login", FB_Login);
		L.RegFunction("FB_Login_callback", FB_Login_callback);
		L.RegFunction("FB_Logout", FB_Logout);
		L.RegFunction("GetCurPlatform", GetCurPlatform);
		L.RegFunction("ADJ_TrackEvent", ADJ_TrackEvent);
		// Closes the table opened by BeginStaticLibs. Registrations made after this point would
		// not land in the LuaHelper table.
		L.EndStaticLibs();
	}

	/// <summary>
	/// Marks the method as a native callback of the LuaCSFunction shape. This lets it be handed to
	/// the Lua runtime as a function pointer under ahead-of-time compilation. Every callback in
	/// this class carries the same attribute for that reason.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetType(System.IntPtr L)
	{
		// The try/catch wraps the whole body, argument checks included. A failed check or a throw
		// inside LuaHelper therefore ends up in the same catch.
		try
		{
			// Demands exactly one argument; a call with fewer or extra arguments is rejected
			// rather than ignoring the extras. Every callback here fixes its count this way: zero
			// for the getters, up to four for the tracking calls.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckString rejects a non-string at position 1 instead of converting it to null.
			// LuaHelper.GetType therefore never receives a missing name from this path.
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			System.Type o = LuaFramework.LuaHelper.GetType(arg0);
			// Push picks the Lua representation from the overload for System.Type. A null result,
			// such as a name that resolves to no type, is pushed as a value too, so Lua still
			// receives exactly one result.
			LuaInterface.ToLua.Push(L, o);
			// The return count tells Lua how many values on the stack are results: 1 here, 0 for
			// the void helpers.
			return 1;
		}
		catch (System.Exception e)
		{
			// toluaL_exception raises the exception as a Lua error. Its return value is passed
			// back because the callback must still return an int on that path.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetPanelManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.PanelManager o = LuaFramework.LuaHelper.GetPanelManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetIAPHelper(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			SDK.IAPHelper o = LuaFramework.LuaHelper.GetIAPHelper();
			// The IAP helper goes through PushObject rather than the typed Push used for the other
			// managers. The same holds for the AIhelpService result in GetAiHelperManager.
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetResManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.ResourceManager o = LuaFramework.LuaHelper.GetResManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetNetManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.NetworkManager o = LuaFramework.LuaHelper.GetNetManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetTimerManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.TimerManager o = LuaFramework.LuaHelper.GetTimerManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetSoundManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.SoundManager o = LuaFramework.LuaHelper.GetSoundManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetGameManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.GameManager o = LuaFramework.LuaHelper.GetGameManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetSDKManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			SDK.SDKManager o = LuaFramework.LuaHelper.GetSDKManager();
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetAiHelperManager(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			AIhelpService o = LuaFramework.LuaHelper.GetAiHelperManager();
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnCallLuaFunc(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// CheckByteBuffer reads argument 1 as raw bytes, so binary data with embedded zero
			// bytes survives. The bytes are then wrapped in a LuaByteBuffer before being handed to
			// LuaHelper.
			LuaInterface.LuaByteBuffer arg0 = new LuaInterface.LuaByteBuffer(LuaInterface.ToLua.CheckByteBuffer(L, 1));
			// The Lua function is captured as a LuaFunction reference. It stays callable from C#
			// after this callback returns, which the void result relies on.
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			LuaFramework.LuaHelper.OnCallLuaFunc(arg0, arg1);
			// Returns 0 because the work is handed off with the callback function. Lua receives no
			// direct result.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnJsonCallFunc(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			LuaFramework.LuaHelper.OnJsonCallFunc(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int MainDebug(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			LuaFramework.LuaHelper.MainDebug(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddClick(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// CheckObject rejects a value at position 1 that is not a GameObject. Every UI hook
			// below reads its target GameObject the same way.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			LuaFramework.LuaHelper.AddClick(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEventTrigger(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			// The event id arrives as a Lua number and is cast to int, which truncates toward
			// zero. For example, 2.9 becomes 2 and -1.5 becomes -1, so fractional ids silently
			// select a different value.
			int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			LuaInterface.LuaFunction arg2 = LuaInterface.ToLua.CheckLuaFunction(L, 3);
			LuaFramework.LuaHelper.AddEventTrigger(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int RemoveLastEventTrigger(System.IntPtr L)
	{
		try
		{
			// RemoveLastEventTrigger and RemoveAllEventTrigger take only the GameObject. Which
			// handlers count as last or all is decided inside LuaHelper.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaFramework.LuaHelper.RemoveLastEventTrigger(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int RemoveAllEventTrigger(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaFramework.LuaHelper.RemoveAllEventTrigger(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEventTriggerWithSoundName(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			LuaInterface.LuaFunction arg2 = LuaInterface.ToLua.CheckLuaFunction(L, 3);
			// The sound name is the fourth argument, after the callback. Lua callers must pass it
			// last, matching the order LuaHelper expects.
			string arg3 = LuaInterface.ToLua.CheckString(L, 4);
			LuaFramework.LuaHelper.AddEventTriggerWithSoundName(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEventDropdownValueChanged(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			LuaFramework.LuaHelper.AddEventDropdownValueChanged(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEventToggleValueChanged(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			LuaFramework.LuaHelper.AddEventToggleValueChanged(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEventToggleValueChangedWithSoundName(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			string arg2 = LuaInterface.ToLua.CheckString(L, 3);
			LuaFramework.LuaHelper.AddEventToggleValueChangedWithSoundName(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEventInputEndEdit(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			LuaInterface.LuaFunction arg1 = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			LuaFramework.LuaHelper.AddEventInputEndEdit(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ChangeScene(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			LuaFramework.LuaHelper.ChangeScene(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int DebugDrawLine(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			// Unlike the other callbacks, DebugDrawLine reads its arguments with To* readers
			// rather than Check* readers. Positions 1 and 2 are read as Vector3 and position 3 as
			// Color.
			UnityEngine.Vector3 arg0 = LuaInterface.ToLua.ToVector3(L, 1);
			UnityEngine.Vector3 arg1 = LuaInterface.ToLua.ToVector3(L, 2);
			UnityEngine.Color arg2 = LuaInterface.ToLua.ToColor(L, 3);
			LuaFramework.LuaHelper.DebugDrawLine(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddComponentForLua(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			// The component type arrives as a string name. The result is typed as
			// UnityEngine.Object and pushed through the general Push overload for that type.
			UnityEngine.Object o = LuaFramework.LuaHelper.AddComponentForLua(arg0, arg1);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int newListString(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			System.Collections.Generic.List<string> o = LuaFramework.LuaHelper.newListString();
			// PushSealed is used for List<string>, and again for Texture2D in
			// renderTexture2Texture2D. It takes the Lua metatable from the static type argument
			// rather than from the object's runtime type.
			LuaInterface.ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Mathf_Lerp(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			// Lua numbers are doubles; each of the three arguments is narrowed to float before the
			// call. For example, 0.1 loses precision beyond float range.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			float o = LuaFramework.LuaHelper.Mathf_Lerp(arg0, arg1, arg2);
			// The float result is pushed back as a Lua number. Lua sees it widened to a double
			// without the lost precision coming back.
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int PlayMovie(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.LuaHelper.PlayMovie();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int HideUpdateLoading(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.LuaHelper.HideUpdateLoading();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int renderTexture2Texture2D(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// Uses the generic CheckObject form. A value at position 1 that is not a RenderTexture
			// is rejected before LuaHelper runs.
			UnityEngine.RenderTexture arg0 = (UnityEngine.RenderTexture)LuaInterface.ToLua.CheckObject<UnityEngine.RenderTexture>(L, 1);
			UnityEngine.Texture2D o = LuaFramework.LuaHelper.renderTexture2Texture2D(arg0);
			// The Texture2D returned by LuaHelper is pushed as one result, so Lua always gets a
			// single value back.
			LuaInterface.ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AF_TrackEvent(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			LuaFramework.LuaHelper.AF_TrackEvent(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_CompletedRegistrationEvent(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			LuaFramework.LuaHelper.FB_CompletedRegistrationEvent(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_TrackLevelUp(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			LuaFramework.LuaHelper.FB_TrackLevelUp(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AF_TrackPurchase(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			string arg2 = LuaInterface.ToLua.CheckString(L, 3);
			string arg3 = LuaInterface.ToLua.CheckString(L, 4);
			LuaFramework.LuaHelper.AF_TrackPurchase(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_TrackEvent(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			// The value at position 2 is narrowed from a Lua double to float.
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			// Argument 3 is checked as a Dictionary<string, object> object. The map Lua passes
			// must therefore be of that C# type on arrival.
			System.Collections.Generic.Dictionary<string, object> arg2 = (System.Collections.Generic.Dictionary<string, object>)LuaInterface.ToLua.CheckObject(L, 3, typeof(System.Collections.Generic.Dictionary<string, object>));
			LuaFramework.LuaHelper.FB_TrackEvent(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_TrackPurchase(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			// In FB_TrackPurchase only the third argument is numeric, narrowed to float. The other
			// three are checked as strings, so argument order matters to callers.
			float arg2 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			string arg3 = LuaInterface.ToLua.CheckString(L, 4);
			LuaFramework.LuaHelper.FB_TrackPurchase(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_Login(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.LuaHelper.FB_Login();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_Login_callback(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			LuaFramework.LuaHelper.FB_Login_callback(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int FB_Logout(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			LuaFramework.LuaHelper.FB_Logout();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetCurPlatform(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			int o = LuaFramework.LuaHelper.GetCurPlatform();
			// GetCurPlatform's int result is pushed with lua_pushinteger rather than
			// lua_pushnumber.
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ADJ_TrackEvent(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// The first argument is a Lua number truncated to int before the call. For example,
			// 7.8 becomes 7.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			LuaFramework.LuaHelper.ADJ_TrackEvent(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
