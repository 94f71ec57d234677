namespace LuaFramework {
    /// <summary>
    /// Timer manager slot; Lua reaches it through LuaHelper.GetTimerManager.
    /// </summary>
    public class TimerManager : Manager {
    }
}
