/*
 * Gives each manager derived from it cached access to the shared AppFacade and to the managers
 * that AppFacade.StartUp registers. Each property looks its target up on first read and keeps it.
 * A lookup that finds nothing returns null and is repeated on the next read.
 */
using UnityEngine;
using LuaFramework;

/// <summary>
/// Base of the managers: lazy lookups of the other managers through AppFacade.
/// </summary>
public class Base : MonoBehaviour {
    private AppFacade m_Facade;
    private LuaManager m_LuaMgr;
    private ResourceManager m_ResMgr;
    private NetworkManager m_NetMgr;
    private ThreadManager m_ThreadMgr;

    protected AppFacade facade {
        get {
            if (m_Facade == null) m_Facade = AppFacade.Instance;
            return m_Facade;
        }
    }

    protected LuaManager LuaManager {
        get {
            // The name must equal typeof(T).Name as stored by AppFacade.AddManager, or the result
            // is null.
            if (m_LuaMgr == null) m_LuaMgr = facade.GetManager<LuaManager>("LuaManager");
            return m_LuaMgr;
        }
    }

    protected ResourceManager ResManager {
        get {
            if (m_ResMgr == null) m_ResMgr = facade.GetManager<ResourceManager>("ResourceManager");
            return m_ResMgr;
        }
    }

    protected NetworkManager NetManager {
        get {
            if (m_NetMgr == null) m_NetMgr = facade.GetManager<NetworkManager>("NetworkManager");
            return m_NetMgr;
        }
    }

    protected ThreadManager ThreadManager {
        get {
            if (m_ThreadMgr == null) m_ThreadMgr = facade.GetManager<ThreadManager>("ThreadManager");
            return m_ThreadMgr;
        }
    }
}
