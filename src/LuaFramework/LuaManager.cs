using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Owns the Lua state: binds the wraps, finds scripts under Util.DataPath + "lua/", runs Main.lua
    /// and calls Lua functions for the C# side. Lua errors are logged, never thrown into the frame loop.
    /// </summary>
    public class LuaManager : Manager
    {
        private LuaState lua;

        public LuaState LuaState
        {
            get { return lua; }
        }

        void Awake()
        {
            lua = new LuaState();
            LuaBinder.Bind(lua);
            lua.AddSearchPath(Util.DataPath + "lua/");
            lua.Start();
        }

        /// <summary>
        /// Runs Main.lua, then the Lua function Main().
        /// </summary>
        public void InitStart()
        {
            if (lua == null)
            {
                return;
            }
            try
            {
                lua.DoFile("Main.lua");
            }
            catch (LuaException e)
            {
                Debug.LogError(e.Message);
                return;
            }
            CallFunction("Main");
        }

        /// <summary>
        /// Calls a global or dotted (Module.func) Lua function; nothing (null) when it is missing.
        /// </summary>
        public object[] CallFunction(string funcName, params object[] args)
        {
            LuaFunction func = lua == null ? null : lua.GetFunction(funcName);
            if (func == null)
            {
                return null;
            }
            try
            {
                return func.Call(args);
            }
            catch (LuaException e)
            {
                Debug.LogError(e.Message);
                return null;
            }
            finally
            {
                func.Dispose();
            }
        }

        public void Close()
        {
            if (lua != null)
            {
                lua.Dispose();
                lua = null;
            }
        }
    }
}
