// Test host: a fresh engine and stand-ins, the app's folders in a temp dir, and the boot scene
// with the framework started the way Main starts it.
using System;
using System.IO;
using System.Reflection;
using LuaFramework;
using UnityEngine;

public static class TestHost
{
    public static string Dir;

    public static void Fresh()
    {
        EngineHost.Reset();
        Facebook.Unity.FB.Reset();
        AppsFlyer.Reset();
        com.adjust.sdk.Adjust.TrackedEvents.Clear();
        GooglePlayGames.PlayGamesPlatform.Reset();
        AIHelp.AIHelpSupport.Reset();
        Main.strDebug = string.Empty;
        // A new process: the game has not started yet (GameManager.GAME_RUN).
        typeof(GameManager).GetField("initialize", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Application.dataPath = Dir + "/data";
        Application.persistentDataPath = Dir + "/persistent";
        Application.streamingAssetsPath = Dir + "/streaming";
        Directory.CreateDirectory(Application.dataPath);
        Directory.CreateDirectory(Util.DataPath + "lua");
        Directory.CreateDirectory(Application.streamingAssetsPath);
    }

    /// <summary>
    /// Boot scene plus Main; one frame runs Main.Start (AppFacade.StartUp). The resource update
    /// finds no packaged files.txt and stops, so the managers just serve the test.
    /// </summary>
    public static LuaManager StartFramework()
    {
        Fresh();
        BootScene.Build();
        GameObject.Find("GameManager").AddComponent<Main>();
        EngineHost.Frame();
        return AppFacade.Instance.GetManager<LuaManager>("LuaManager");
    }

    public static object[] Lua(string chunk)
    {
        return AppFacade.Instance.GetManager<LuaManager>("LuaManager").LuaState.DoString(chunk);
    }

    public static T Manager<T>() where T : class
    {
        return AppFacade.Instance.GetManager<T>(typeof(T).Name);
    }
}
