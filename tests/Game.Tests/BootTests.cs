/*
 * Drives the game's boot sequence end to end. Each boot test starts a fresh host with the packaged
 * resources, prepares a server folder, builds the boot scene, adds Main to GameManager, then pumps
 * frames with EngineHost.RunUntil until the loading text or the notice panel shows an expected
 * AppConst.arrTEXT entry. Boot sets the shared notice field that NoticeShown and Click read, so it
 * must run first. Clicking the notice's button makes the boot try again, so a test can change the
 * server's files in between. The last two tests skip the boot and check Escape handling and
 * download events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameServerStandIn;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

public class BootTests
{
    /// <summary>
    /// Replaced by each Boot call, so after EngineHost.Reset the helpers read the new scene's
    /// panel.
    /// </summary>
    static UpdateNotice notice;     // the boot scene's; its button hides it until the next notice

    // A fresh host whose streaming-assets folder holds the example's packaged resources.
    static void Fresh()
    {
        TestHost.Fresh();
        // Copied over the fresh host's streaming-assets path so every boot starts from the same
        // packaged files.
        Copy(AppContext.BaseDirectory + "StreamingAssets", Application.streamingAssetsPath);
    }

    static void Copy(string from, string to)
    {
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(f, dest, true);
        }
    }

    // A server folder in the test's dir, with version.json when given.
    static string Server(string resVersion, string appUrl = "")
    {
        string dir = Path.Combine(TestHost.Dir, "server");
        Directory.CreateDirectory(dir);
        // Null writes no version.json, so the version check fails and notice 3 appears.
        if (resVersion != null)
        {
            SetVersion(dir, resVersion, appUrl);
        }
        return dir;
    }

    static void SetVersion(string dir, string resVersion, string appUrl = "")
    {
        File.WriteAllText(dir + "/version.json", "[{\"name\":\"t\",\"res_version\":\"" + resVersion + "\",\"appurl\":\"" + appUrl + "\"}]");
    }

    // The boot scene plus Main, as the example starts it; returns the loading text.
    static Text Boot(out UpProgress progress)
    {
        // The Find calls look up objects that BootScene.Build created, and Main is added only
        // after the scene exists.
        Text txt = BootScene.Build();
        progress = GameObject.Find("UIRoot/CanvasTop/UpdateRes").GetComponent<UpProgress>();
        notice = GameObject.Find("UIRoot/CanvasTop/NoticePanel").GetComponent<UpdateNotice>();
        GameObject.Find("GameManager").AddComponent<Main>();
        return txt;
    }

    static bool Logged(string s) => Debug.Logs.Exists(l => l.Contains(s));

    static bool NoticeShown(int n) => notice.NoticeText == AppConst.arrTEXT[n];

    static void Click() => notice.transform.Find("btnOK").GetComponent<Button>().OnPointerClick(null);

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text, the form each "name|md5" listing entry carries.
    /// </summary>
    static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

    [Fact]
    public void MainBootsTheExampleToLuaMainAndASecondStartDownloadsNothing()
    {
        Fresh();
        string srv = Path.Combine(TestHost.Dir, "server");
        Copy(AppContext.BaseDirectory + "server", srv);
        using GameServer server = BootScene.StartServer(srv);
        Text txt = Boot(out UpProgress progress);
        // Pumps frames until the loading text reaches arrTEXT[11], with 5000 as RunUntil's limit.
        Assert.True(EngineHost.RunUntil(() => txt.text == AppConst.arrTEXT[11], 5000));
        Assert.True(GameManager.GAME_RUN);
        Assert.True(Logged("Main.lua: Main() is running (resources 1.8.1, downloaded)"));
        Assert.True(Logged("Game.Start(): the game is up"));
        // Progress counts the files fetched in the latest update pass: 2 of 2 here, 0 of 0 on the
        // second start.
        Assert.Equal("2/2", progress.ProgressText);
        GameObject gm = GameObject.Find("GameManager");
        foreach (Type t in new[] { typeof(LuaManager), typeof(PanelManager), typeof(SoundManager), typeof(TimerManager),
            typeof(NetworkManager), typeof(ResourceManager), typeof(ThreadManager), typeof(GameManager) })
        {
            Assert.Same(gm.GetComponent(t), AppFacade.Instance.GetManager<Component>(t.Name));
        }

        // The data paths are saved before EngineHost.Reset and set back after it, so the second
        // boot sees the persistent files the first one wrote.
        string persistent = Application.persistentDataPath, streaming = Application.streamingAssetsPath;
        EngineHost.Reset();
        Application.persistentDataPath = persistent;
        Application.streamingAssetsPath = streaming;
        txt = Boot(out progress);
        Assert.True(EngineHost.RunUntil(() => txt.text == AppConst.arrTEXT[11], 5000));
        Assert.True(Logged("Main.lua: Main() is running (resources 1.8.1, downloaded)"));
        Assert.Equal("0/0", progress.ProgressText);
        // No unpacking log line on the second start: the resources extracted by the first run are
        // reused.
        Assert.False(Logged("开始解压"));
    }

    [Fact]
    public void VersionCheckHttpErrorAndEmptyVersionRetryAndOtherMinorVersionOpensAppUrlAndQuits()
    {
        Fresh();
        string srv = Server(null);
        using GameServer server = BootScene.StartServer(srv);
        Boot(out _);
        Assert.True(EngineHost.RunUntil(() => NoticeShown(3)));
        Assert.Equal(AppConst.arrTEXT[3], notice.transform.Find("txtNotice").GetComponent<Text>().text);
        // Each click retries the version check against whatever version.json holds at that moment:
        // an empty res_version gives notice 1, and 1.7.3, whose minor part differs from the
        // packaged 1.8.0, gives notice 4.
        SetVersion(srv, "");
        Click();
        Assert.True(EngineHost.RunUntil(() => NoticeShown(1)));
        SetVersion(srv, "1.7.3", "http://127.0.0.1/new.apk");
        Click();
        Assert.True(EngineHost.RunUntil(() => NoticeShown(4)));
        // Opening the app url and quitting happen only on the click, not when the notice appears.
        Assert.False(Application.QuitCalled);
        Click();
        Assert.Equal(new[] { "http://127.0.0.1/new.apk" }, Application.OpenedUrls);
        Assert.True(Application.QuitCalled);
        Assert.False(File.Exists(Application.persistentDataPath + "/StreamingAssetsZip.upk"));
    }

    [Fact]
    public void FirstRunCopiesAndUnpacksThePackagedResourcesShowingAPercentage()
    {
        Fresh();
        using GameServer server = BootScene.StartServer(Server("1.8.9"));
        Text txt = Boot(out _);
        List<string> shown = new List<string>();
        Assert.True(EngineHost.RunUntil(() =>
        {
            shown.Add(txt.text);
            return NoticeShown(5);      // the server has no 1.8.9/files.txt: the update stops after unpacking
        }));
        // A percentage reading is arrTEXT[8] followed by at least one digit and a percent sign;
        // the length check rules out the prefix with a bare "%".
        Assert.Contains(shown, t => t.StartsWith(AppConst.arrTEXT[8]) && t.EndsWith("%") && t.Length > AppConst.arrTEXT[8].Length + 1);
        Assert.True(File.Exists(Application.persistentDataPath + "/lua_zip.upk"));
        // The unpacked listing keeps the packaged version line, ver:1.8.0, since the update to
        // 1.8.9 stopped.
        Assert.Equal("ver:1.8.0", File.ReadAllLines(Util.DataPath + "files.txt")[0]);
        Assert.True(File.Exists(Util.DataPath + "login.unity3d"));
        Assert.Contains("packaged resources 1.8.0", File.ReadAllText(Util.DataPath + "lua/Main.lua"));
    }

    [Fact]
    public void UpdateDownloadsOnlyMissingOrChangedFilesRetriesAFailedOneThenRunsMain()
    {
        Fresh();
        string srv = Server("1.8.2"), res = srv + "/1.8.2/";
        string main = "function Main() print('update test: Main ran') end";
        // Five remote entries, but only the first four are written, so d.txt is listed on the
        // server yet missing there.
        var remote = new (string Name, string Text)[] { ("a.txt", "A2"), ("b.txt", "B"), ("c.txt", "C"), ("lua/Main.lua", main), ("d.txt", "D") };
        Directory.CreateDirectory(res + "lua");
        foreach (var f in remote.Take(4))
        {
            File.WriteAllText(res + f.Name, f.Text);
        }
        string[] lines = remote.Select(f => f.Name + "|" + Md5(f.Text)).ToArray();
        File.WriteAllText(res + "files.txt", "ver:1.8.2\n" + string.Join("\n", lines));
        // Local: a.txt changed, b.txt listed with the server's md5 (so kept as it is), c.txt listed but
        // missing (so listed once after its download), d.txt missing.
        File.WriteAllText(Util.DataPath + "files.txt", "ver:1.8.0\na.txt|" + Md5("A1") + "\n" + lines[1] + "\n" + lines[2] + "\n" + lines[3] + "\n");
        File.WriteAllText(Util.DataPath + "a.txt", "A1");
        // The update goes by the local listing: b.txt's content is never hashed, so "LOCAL"
        // survives.
        File.WriteAllText(Util.DataPath + "b.txt", "LOCAL");
        File.WriteAllText(Util.DataPath + "lua/Main.lua", main);
        using GameServer server = BootScene.StartServer(srv);
        Text txt = Boot(out UpProgress progress);

        Assert.True(EngineHost.RunUntil(() => NoticeShown(6)));     // d.txt is not on the server
        Assert.Equal("A2", File.ReadAllText(Util.DataPath + "a.txt"));
        Assert.Equal("C", File.ReadAllText(Util.DataPath + "c.txt"));
        Assert.Equal("LOCAL", File.ReadAllText(Util.DataPath + "b.txt"));
        Assert.False(Logged("update test: Main ran"));

        File.WriteAllText(res + "d.txt", "D");
        // Once d.txt exists on the server the click retries, and only d.txt is left to fetch,
        // hence 1/1.
        Click();
        Assert.True(EngineHost.RunUntil(() => txt.text == AppConst.arrTEXT[11]));
        Assert.Equal("1/1", progress.ProgressText);
        Assert.Equal("D", File.ReadAllText(Util.DataPath + "d.txt"));
        Assert.True(Logged("update test: Main ran"));
        string[] written = File.ReadAllLines(Util.DataPath + "files.txt");
        Assert.Equal("ver:1.8.2", written[0]);
        // Order-insensitive, yet the counts must match, so every server entry is written exactly
        // once, including c.txt, which was listed before its download.
        Assert.Equal(lines.OrderBy(l => l), written.Skip(1).OrderBy(l => l));
    }

    [Fact]
    public void OldExtractedPackIsDeletedOnlyWhenThePackagedOneIsTheAppVersionAndNewer()
    {
        (bool, bool) Kept(string packaged, string extracted)
        {
            // Each case starts fresh, writes the packaged and extracted version lines and a dummy
            // outer archive, then boots until the version check fails.
            Fresh();
            File.WriteAllText(Application.streamingAssetsPath + "/files.txt", "ver:" + packaged + "\n");
            File.WriteAllText(Util.DataPath + "files.txt", "ver:" + extracted + "\n");
            string outer = Application.persistentDataPath + "/StreamingAssetsZip.upk";
            File.WriteAllText(outer, "old");
            using GameServer server = BootScene.StartServer(Server(null));   // no version.json: stops at notice 3
            Boot(out _);
            Assert.True(EngineHost.RunUntil(() => NoticeShown(3)));
            return (File.Exists(Util.DataPath + "files.txt"), File.Exists(outer));
        }

        // Packaged 1.8.0 over extracted 1.7.5 removes both files; equal versions keep both;
        // packaged 1.9.0 over 1.7.5 also keeps both.
        Assert.Equal((false, false), Kept("1.8.0", "1.7.5"));
        Assert.Equal((true, true), Kept("1.8.0", "1.8.0"));
        Assert.Equal((true, true), Kept("1.9.0", "1.7.5"));
    }

    [Fact]
    public void ReleasingEscapeCallsLuaOnEscap()
    {
        TestHost.StartFramework();
        TestHost.Lua("escapes = 0 function OnEscap() escapes = escapes + 1 end");
        Input.SetKey(KeyCode.Escape, true);
        // A frame with Escape held does not call OnEscap; the call comes on the frame after the
        // key is released.
        EngineHost.Frame();
        Assert.Equal(0, Convert.ToInt32(TestHost.Lua("return escapes")[0]));
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Frame();
        Assert.Equal(1, Convert.ToInt32(TestHost.Lua("return escapes")[0]));
    }

    [Fact]
    public void UpdateDownloadEventDownloadsOnAWorkerAndCallsBackOnTheMainThreadFromCSharpAndLua()
    {
        TestHost.StartFramework();
        string srv = Server(null);
        File.WriteAllText(srv + "/f.bin", "payload");
        using GameServer server = BootScene.StartServer(srv);
        ThreadManager tm = TestHost.Manager<ThreadManager>();
        ThreadEvent Event(string file)
        {
            ThreadEvent ev = new ThreadEvent { Key = "UpdateDownload" };
            ev.evParams.AddRange(new object[] { server.HttpUrl + "f.bin", TestHost.Dir + file });
            return ev;
        }

        NotiData got = null;
        int thread = 0;
        // Recording the thread id shows the callback ran on the thread pumping frames, not on the
        // download worker.
        tm.AddEvent(Event("/cs/f.bin"), d =>
        {
            got = d;
            thread = Environment.CurrentManagedThreadId;
        });
        Assert.True(EngineHost.RunUntil(() => got != null));
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        Assert.Equal("UpdateDownload", got.evName);
        // evParam carries the destination path, not the url.
        Assert.Equal(TestHost.Dir + "/cs/f.bin", got.evParam);
        Assert.Equal("payload", File.ReadAllText(TestHost.Dir + "/cs/f.bin"));

        ((LuaFunction)TestHost.Lua("return function(tm, ev) TM, EV = tm, ev end")[0]).Call(tm, Event("/lua/f.bin"));
        // The previous call stored tm and the event in the Lua globals TM and EV, so this chunk
        // can register a Lua callback on the same manager.
        TestHost.Lua("TM:AddEvent(EV, function(data) GOT = data end)");
        Assert.True(EngineHost.RunUntil(() => TestHost.Lua("return GOT")[0] != null));
        Assert.Equal(TestHost.Dir + "/lua/f.bin", ((NotiData)TestHost.Lua("return GOT")[0]).evParam);
        Assert.Equal("payload", File.ReadAllText(TestHost.Dir + "/lua/f.bin"));
    }
}
