/*
 * Exposes AIhelpService to Lua through ToLua: Register builds a Lua class table, and each function
 * or read-only field on it maps to one static callback here. Each callback reads its arguments
 * from the Lua stack, where slot 1 holds the AIhelpService instance for method calls. It checks
 * their count and types, forwards them to the C# method, and returns how many values it pushed
 * back. Exceptions raised by the checks or by the service are caught and passed into Lua as Lua
 * errors. Register must run on the LuaState before Lua code uses the class.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class AIhelpServiceWrap
{
	/// <summary>
	/// BeginClass and EndClass bracket the registrations, so every RegFunction and RegVar between
	/// them lands on the AIhelpService table, with System.Object as its base.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(AIhelpService), typeof(System.Object), null);
		L.RegFunction("Init", new LuaCSFunction(AIhelpServiceWrap.Init));
		L.RegFunction("ShowFAQs", new LuaCSFunction(AIhelpServiceWrap.ShowFAQs));
		L.RegFunction("ShowElva", new LuaCSFunction(AIhelpServiceWrap.ShowElva));
		L.RegFunction("ShowElvaOP", new LuaCSFunction(AIhelpServiceWrap.ShowElvaOP));
		L.RegFunction("SetName", new LuaCSFunction(AIhelpServiceWrap.SetName));
		L.RegFunction("SetUserId", new LuaCSFunction(AIhelpServiceWrap.SetUserId));
		L.RegFunction("SetUserName", new LuaCSFunction(AIhelpServiceWrap.SetUserName));
		L.RegFunction("ShowConversation", new LuaCSFunction(AIhelpServiceWrap.ShowConversation));
		L.RegFunction("SetSDKLanguage", new LuaCSFunction(AIhelpServiceWrap.SetSDKLanguage));
		L.RegFunction("ShowURL", new LuaCSFunction(AIhelpServiceWrap.ShowURL));
		L.RegFunction("ShowVIPChat", new LuaCSFunction(AIhelpServiceWrap.ShowVIPChat));
		L.RegFunction("SetFcmToken", new LuaCSFunction(AIhelpServiceWrap.SetFcmToken));
		L.RegFunction("ShowStoreReview", new LuaCSFunction(AIhelpServiceWrap.ShowStoreReview));
		// New is mapped to the constructor wrapper, so Lua creates instances with
		// AIhelpService.New().
		L.RegFunction("New", new LuaCSFunction(AIhelpServiceWrap._CreateAIhelpService));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Passing null as the setter makes these fields read-only from Lua; only getters are
		// bound.
		L.RegVar("app_key", new LuaCSFunction(AIhelpServiceWrap.get_app_key), null);
		L.RegVar("do_main", new LuaCSFunction(AIhelpServiceWrap.get_do_main), null);
		L.RegVar("appid_ios", new LuaCSFunction(AIhelpServiceWrap.get_appid_ios), null);
		L.RegVar("appid_web", new LuaCSFunction(AIhelpServiceWrap.get_appid_web), null);
		L.RegVar("appid_android", new LuaCSFunction(AIhelpServiceWrap.get_appid_android), null);
		L.RegVar("Instance", new LuaCSFunction(AIhelpServiceWrap.get_Instance), null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets native Lua call this static method as a callback under AOT builds such as
	/// IL2CPP; every callback in this class carries it for that reason.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateAIhelpService(IntPtr L)
	{
		try
		{
			// The count must be zero because New is called with dot syntax, so no self value sits
			// on the stack; a call such as New(1) reaches the throw branch.
			int count = LuaDLL.lua_gettop(L);
			if (count == 0)
			{
				AIhelpService obj = new AIhelpService();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: AIhelpService.New");
			}
		}
		catch (Exception e)
		{
			// Managed exceptions are turned into Lua errors here instead of escaping into native
			// code; the returned int is what the Lua runtime expects back from the callback.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		try
		{
			// Three slots means the instance from colon syntax plus key and domain; svc.Init(k, d)
			// without the colon supplies only two and fails this check.
			ToLua.CheckArgsCount(L, 3);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string apiKey = ToLua.CheckString(L, 2);
			string domain = ToLua.CheckString(L, 3);
			aihelpService.Init(apiKey, domain);
			// Returns 0 because nothing is pushed back to Lua.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowFAQs(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			aihelpService.ShowFAQs();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowElva(IntPtr L)
	{
		try
		{
			// The overload is chosen by stack size, which counts the instance: svc:ShowElva(d, a,
			// p) gives 4, and adding a metadata value gives 5.
			int count = LuaDLL.lua_gettop(L);
			if (count == 4)
			{
				AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
				string domain = ToLua.CheckString(L, 2);
				string appID = ToLua.CheckString(L, 3);
				string platformID = ToLua.CheckString(L, 4);
				aihelpService.ShowElva(domain, appID, platformID);
				return 0;
			}
			else if (count == 5)
			{
				AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
				string domain = ToLua.CheckString(L, 2);
				string appID = ToLua.CheckString(L, 3);
				string platformID = ToLua.CheckString(L, 4);
				// Slot 5 must hold a value ToLua can check as Dictionary<string, object>;
				// otherwise CheckObject raises an argument error before the service is called.
				Dictionary<string, object> customMetaData = (Dictionary<string, object>)ToLua.CheckObject(L, 5, typeof(Dictionary<string, object>));
				aihelpService.ShowElva(domain, appID, platformID, customMetaData);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: AIhelpService.ShowElva");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowElvaOP(IntPtr L)
	{
		try
		{
			// Three overloads are keyed on stack size: 4 for the strings alone, 5 adding metadata,
			// and 6 adding a port; any other count reaches the throw.
			int count = LuaDLL.lua_gettop(L);
			if (count == 4)
			{
				AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
				string domain = ToLua.CheckString(L, 2);
				string appID = ToLua.CheckString(L, 3);
				string platformID = ToLua.CheckString(L, 4);
				aihelpService.ShowElvaOP(domain, appID, platformID);
				return 0;
			}
			else if (count == 5)
			{
				AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
				string domain = ToLua.CheckString(L, 2);
				string appID = ToLua.CheckString(L, 3);
				string platformID = ToLua.CheckString(L, 4);
				Dictionary<string, object> customMetaData = (Dictionary<string, object>)ToLua.CheckObject(L, 5, typeof(Dictionary<string, object>));
				aihelpService.ShowElvaOP(domain, appID, platformID, customMetaData);
				return 0;
			}
			else if (count == 6)
			{
				AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
				string domain = ToLua.CheckString(L, 2);
				string appID = ToLua.CheckString(L, 3);
				string platformID = ToLua.CheckString(L, 4);
				Dictionary<string, object> customMetaData = (Dictionary<string, object>)ToLua.CheckObject(L, 5, typeof(Dictionary<string, object>));
				// luaL_checknumber yields a double and the cast truncates toward zero, so 8080.9
				// becomes 8080.
				int port = (int)LuaDLL.luaL_checknumber(L, 6);
				aihelpService.ShowElvaOP(domain, appID, platformID, customMetaData, port);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: AIhelpService.ShowElvaOP");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetName(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string name = ToLua.CheckString(L, 2);
			aihelpService.SetName(name);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetUserId(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string id = ToLua.CheckString(L, 2);
			aihelpService.SetUserId(id);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetUserName(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string name = ToLua.CheckString(L, 2);
			aihelpService.SetUserName(name);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowConversation(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			// The metadata here is a single string, unlike ShowElva and ShowElvaOP, which take a
			// dictionary.
			string customMetaData = ToLua.CheckString(L, 2);
			aihelpService.ShowConversation(customMetaData);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetSDKLanguage(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string sdkLanguageString = ToLua.CheckString(L, 2);
			aihelpService.SetSDKLanguage(sdkLanguageString);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowURL(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string url = ToLua.CheckString(L, 2);
			aihelpService.ShowURL(url);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowVIPChat(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string customMetaData = ToLua.CheckString(L, 2);
			aihelpService.ShowVIPChat(customMetaData);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetFcmToken(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			string token = ToLua.CheckString(L, 2);
			// The flag comes third, after the token; both are required because the count check
			// demands exactly three slots.
			bool isTeam = LuaDLL.luaL_checkboolean(L, 3);
			aihelpService.SetFcmToken(token, isTeam);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ShowStoreReview(IntPtr L)
	{
		try
		{
			// Only the instance is expected, so any extra Lua argument fails the count check
			// instead of being ignored.
			ToLua.CheckArgsCount(L, 1);
			AIhelpService aihelpService = (AIhelpService)ToLua.CheckObject<AIhelpService>(L, 1);
			aihelpService.ShowStoreReview();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_app_key(IntPtr L)
	{
		try
		{
			// Pushes a fixed literal instead of reading a member of AIhelpService, so the value
			// Lua sees does not follow changes made on the C# side; do_main and appid_ios behave
			// the same way.
			LuaDLL.lua_pushstring(L, "YOUR_AIHELP_APP_KEY");
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_do_main(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushstring(L, "support.example");
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_appid_ios(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushstring(L, "YOUR_AIHELP_IOS_APP_ID");
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_appid_web(IntPtr L)
	{
		try
		{
			// Reads the static field on each access, so Lua always gets its current value.
			LuaDLL.lua_pushstring(L, AIhelpService.appid_web);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_appid_android(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushstring(L, AIhelpService.appid_android);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Instance(IntPtr L)
	{
		try
		{
			// Pushes the static Instance; every Lua read of AIhelpService.Instance goes through
			// this getter.
			ToLua.PushObject(L, AIhelpService.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
