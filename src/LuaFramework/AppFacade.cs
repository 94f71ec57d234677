using System;
using System.Collections.Generic;
using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// Holds the managers by type name and the commands by message name.
    /// </summary>
    public class AppFacade {
        private static AppFacade instance;
        private Dictionary<string, object> m_Managers = new Dictionary<string, object>();
        private Dictionary<string, Action<object>> m_Commands = new Dictionary<string, Action<object>>();

        public static AppFacade Instance {
            get {
                if (instance == null) instance = new AppFacade();
                return instance;
            }
        }

        /// <summary>
        /// 启动框架: registers the commands and adds the managers to the GameManager object.
        /// </summary>
        public void StartUp() {
            m_Commands.Clear();
            m_Commands["DispatchMessage"] = OnDispatchMessage;

            m_Managers.Clear();
            GameObject go = GameObject.Find("GameManager");
            if (go == null) go = new GameObject("GameManager");
            AddManager<LuaManager>(go);
            AddManager<PanelManager>(go);
            AddManager<SoundManager>(go);
            AddManager<TimerManager>(go);
            AddManager<NetworkManager>(go);
            AddManager<ResourceManager>(go);
            AddManager<ThreadManager>(go);
            AddManager<GameManager>(go);
        }

        T AddManager<T>(GameObject go) where T : Component {
            T c = go.GetComponent<T>();
            if (c == null) c = go.AddComponent<T>();
            m_Managers[typeof(T).Name] = c;
            return c;
        }

        public T GetManager<T>(string typeName) where T : class {
            object manager;
            if (!m_Managers.TryGetValue(typeName, out manager)) return null;
            return manager as T;
        }

        /// <summary>
        /// Runs the command registered under name; a name without a command does nothing.
        /// </summary>
        public void SendMessageCommand(string name, object body) {
            Action<object> command;
            if (m_Commands.TryGetValue(name, out command)) command(body);
        }

        // Socket message -> Lua Network.OnSocket(id, buffer)
        void OnDispatchMessage(object body) {
            KeyValuePair<int, ByteBuffer> msg = (KeyValuePair<int, ByteBuffer>)body;
            LuaManager luaMgr = GetManager<LuaManager>("LuaManager");
            if (luaMgr == null) return;
            luaMgr.CallFunction("Network.OnSocket", msg.Key, msg.Value);
        }
    }
}
