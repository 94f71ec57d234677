using UnityEngine;

namespace LuaFramework {
    public class Util {
        /// <summary>
        /// 数据目录: where the resources are unpacked and updated.
        /// </summary>
        public static string DataPath {
            get { return Application.persistentDataPath + "/luaframework/"; }
        }

        /// <summary>
        /// 游戏包资源目录, with a trailing '/'.
        /// </summary>
        public static string AppContentPath() {
            return Application.streamingAssetsPath + "/";
        }

        /// <summary>
        /// Calls Lua module.func(args); null when Lua is not up or the function is missing.
        /// </summary>
        public static object[] CallMethod(string module, string func, params object[] args) {
            LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (luaMgr == null) return null;
            return luaMgr.CallFunction(module + "." + func, args);
        }
    }
}
