/*
 * Runs LuaHelper from a chunk: Mathf_Lerp(0, 10, 0.25) gives 2.5, and MainDebug with no arguments
 * raises an error that pcall catches.
 */
using LuaFramework;

public class BuildTests
{
    [Fact]
    public void LuaChunkRunsInTheBoundStateAndWrongCountIsALuaError()
    {
        TestHost.StartFramework();
        object[] r = TestHost.Lua(@"
            local ok, err = pcall(LuaHelper.MainDebug)
            return LuaHelper.Mathf_Lerp(0, 10, 0.25), ok, err");
        Assert.Equal(2.5, (double)r[0]);
        Assert.Equal(false, r[1]);
        Assert.Contains("'0' arguments", (string)r[2]);
    }
}
