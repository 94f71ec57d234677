namespace SDK {
    /// <summary>
    /// The in-app store helper. ReleaseTool copies the chosen variant (ios, android or google)
    /// over this file; Lua reaches it through LuaHelper.GetIAPHelper.
    /// </summary>
    public class IAPHelper {
        public static IAPHelper Instance { get; } = new IAPHelper();
    }
}
