namespace LuaFramework {
    /// <summary>
    /// Element type of GameManager's (unused) pool callbacks.
    /// </summary>
    public class TestObjectClass {
    }
}
