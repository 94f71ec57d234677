using LuaInterface;

/// <summary>
/// Registers the generated wraps with a LuaState, base classes before derived ones.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        BaseWrap.Register(L);
        LuaFramework_LuaHelperWrap.Register(L);
        LuaFramework_SoundManagerWrap.Register(L);
        LuaFramework_ThreadManagerWrap.Register(L);
        AIhelpServiceWrap.Register(L);
    }
}
