/*
 * Exercises PanelManager and SoundManager end to end. Each test calls TestHost.StartFramework for
 * a running framework and issues requests. It then advances simulated time with EngineHost (Frame,
 * Frames, or RunUntil with a frame limit) and inspects the scene objects that result. Panel
 * callbacks are Lua functions made by Recorder, so the Lua table made is also a log of what was
 * created and in what order. Sound checks read the AudioSource children under the SoundManager's
 * transform; a child appears when a sound starts and is gone once it ends or is stopped.
 */
using System;
using System.IO;
using System.Linq;
using LuaFramework;
using LuaInterface;
using UnityEngine;

public class PanelSoundTests
{
    /// <summary>
    /// Each call redefines the global Lua table made as empty and returns onPanel, which appends
    /// its argument to made. The tests therefore count callbacks with #made and read the created
    /// objects back by index.
    /// </summary>
    static LuaFunction Recorder()
    {
        TestHost.Lua("made = {} function onPanel(go) made[#made + 1] = go end");
        return TestHost.Manager<LuaManager>().LuaState.GetFunction("onPanel");
    }

    [Fact]
    public void CreatePanelInstantiatesQueuedRequestsInOrderUnderCanvas()
    {
        TestHost.StartFramework();
        // The bundle file names the assets it holds, one per line: LoginPanel and NoticeBox. The
        // name Missing used below is deliberately absent from it.
        File.WriteAllText(Util.DataPath + "login.unity3d", "LoginPanel\nNoticeBox\n");
        PanelManager panels = TestHost.Manager<PanelManager>();
        LuaFunction f = Recorder();
        // Both requests are queued before any frame runs. The created object's name is the asset
        // name plus the suffix, so these become LoginPanel_a and NoticeBox_b.
        panels.CreatePanel("Login", "LoginPanel", f, "_a");
        panels.CreatePanel("Login", "NoticeBox", f, "_b");
        Func<long> count = () => (long)TestHost.Lua("return #made")[0];
        Transform canvas = GameObject.Find("UIRoot/Canvas").transform;
        // Waiting for only the first callback leaves _b still in flight when _c is queued.
        Assert.True(EngineHost.RunUntil(() => count() == 1, 20));
        // _b is loading as the follow-up: _c waits behind it.
        panels.CreatePanel("Login", "LoginPanel", f, "_c");
        Assert.True(EngineHost.RunUntil(() => count() == 3, 20));
        EngineHost.Frames(5);
        // Three requests give three canvas children; none was dropped or doubled by the queueing.
        Assert.Equal(3, canvas.childCount);
        object[] made = TestHost.Lua("return made[1], made[2], made[3]");
        string[] names = { "LoginPanel_a", "NoticeBox_b", "LoginPanel_c" };
        for (int i = 0; i < 3; i++)
        {
            GameObject go = canvas.Find(names[i]).gameObject;
            // The callback receives the very GameObject placed under the canvas, in request order.
            Assert.Same(go, made[i]);
            Assert.Equal(LayerMask.NameToLayer("UI"), go.layer);
            Assert.Equal("Login", go.GetComponent<LuaBehaviour>().abname);
        }
        // The bundle's reference count rises once per created panel: three panels, count 3.
        Assert.Equal(3, TestHost.Manager<ResourceManager>().GetLoadedAssetBundle("login.unity3d").m_ReferencedCount);
        // A missing asset or a panel already there ends its turn, first or follow-up: the next request loads.
        panels.CreatePanel("Login", "Missing", f, "");
        panels.CreatePanel("Login", "LoginPanel", f, "_a");
        panels.CreatePanel("Login", "Missing", f, "");
        panels.CreatePanel("Login", "NoticeBox", f, "_d");
        // Trace: Missing fails, LoginPanel_a already exists, Missing fails again, and NoticeBox_d
        // is made, so the fourth callback comes from the fourth request.
        Assert.True(EngineHost.RunUntil(() => count() == 4, 20));
        panels.CreatePanel("Login", "NoticeBox", f, "_d");
        panels.CreatePanel("Login", "LoginPanel", f, "_e");
        // The repeated NoticeBox_d is skipped as already present, so the fifth callback is
        // LoginPanel_e.
        Assert.True(EngineHost.RunUntil(() => count() == 5, 20));
        EngineHost.Frames(5);
        // Child order equals creation order, and the skipped and failed requests added nothing.
        Assert.Equal(new[] { "LoginPanel_a", "NoticeBox_b", "LoginPanel_c", "NoticeBox_d", "LoginPanel_e" },
            Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).name));
    }

    [Fact]
    public void ClosePanelTriesCanvasThenTopAndCreateUIIsOncePerNameAndCanvas()
    {
        TestHost.StartFramework();
        PanelManager panels = TestHost.Manager<PanelManager>();
        Transform canvas = GameObject.Find("UIRoot/Canvas").transform;
        Transform top = GameObject.Find("UIRoot/CanvasTop").transform;
        GameObject prefab = new GameObject("prefab");
        prefab.AddComponent<RectTransform>();
        LuaFunction f = Recorder();
        // The second identical call must be ignored: CreateUI runs only once per name on a given
        // canvas.
        panels.CreateUI("Shop", prefab, f, true);
        panels.CreateUI("Shop", prefab, f, true);
        // The last argument picks the canvas: true puts the copy on CanvasTop, false on Canvas.
        // This call therefore makes a second Shop beside the first, with no callback.
        panels.CreateUI("Shop", prefab, null, false);
        // Only the first call ran the callback; the duplicate did nothing and the third passed
        // null.
        Assert.Equal(1L, TestHost.Lua("return #made")[0]);
        Assert.Same(top.Find("Shop").gameObject, TestHost.Lua("return made[1]")[0]);
        // The flag bSeltaZa is set on the copy created on CanvasTop.
        Assert.True(top.Find("Shop").GetComponent<LuaBehaviour>().bSeltaZa);
        Assert.NotNull(canvas.Find("Shop"));
        // Removal is seen only after a frame, hence the Frame after each close.
        panels.ClosePanel("Shop");
        EngineHost.Frame();
        Assert.Null(canvas.Find("Shop"));
        Assert.NotNull(top.Find("Shop"));
        // With false, CloseUI targets Canvas, where no Shop remains, so the top copy stays.
        panels.CloseUI("Shop", false);
        EngineHost.Frame();
        Assert.NotNull(top.Find("Shop"));
        // Now that Canvas holds no Shop, ClosePanel falls through to CanvasTop.
        panels.ClosePanel("Shop");
        EngineHost.Frame();
        Assert.Null(top.Find("Shop"));
        panels.CreateUI("Bag", prefab, null, true);
        // With true, CloseUI removes the copy on CanvasTop directly.
        panels.CloseUI("Bag", true);
        EngineHost.Frame();
        Assert.Null(top.Find("Bag"));
    }

    static AudioSource[] Sources(SoundManager sm)
    {
        // Gathers every child of the SoundManager that carries an AudioSource, in child order.
        return Enumerable.Range(0, sm.transform.childCount).Select(i => sm.transform.GetChild(i).GetComponent<AudioSource>())
            .Where(s => s != null).ToArray();
    }

    static AudioSource Source(SoundManager sm, string name)
    {
        // SingleOrDefault returns null when no source has the name and throws if two do.
        return Sources(sm).SingleOrDefault(s => s.gameObject.name == name);
    }

    /// <summary>
    /// 44100 samples at 44100 Hz on one channel make a clip exactly 1 s long, which fixes every
    /// timing below.
    /// </summary>
    static readonly AudioClip Clip = AudioClip.Create("beep", 44100, 1, 44100, false);

    [Fact]
    public void PlaySoundFollowsEachPlayType()
    {
        TestHost.StartFramework();
        SoundManager sm = TestHost.Manager<SoundManager>();
        EngineHost.Frame(10f); // a custom loop's first restart waits until Time.time passes the interval
        sm.PlaySound("once", Clip, (int)ESoundPlayType.eSimpleOnce, 0, 0);
        sm.PlaySound("loop", Clip, (int)ESoundPlayType.eSimpleLoop, 0, 0);
        // Overlay plays do not reuse a source: the two hit calls make two separate sources.
        sm.PlaySound("hit", Clip, (int)ESoundPlayType.eOverlayOnce, 0, 0);
        sm.PlaySound("hit", Clip, (int)ESoundPlayType.eOverlayOnce, 0, 0);
        sm.PlaySound("bell", Clip, (int)ESoundPlayType.eCustomLoop, 5, 2);
        Assert.Equal(5, Sources(sm).Count(s => s.isPlaying));
        // The two overlay sources are the only ones not named once, loop or bell.
        Assert.Equal(2, Sources(sm).Select(s => s.gameObject.name).Except(new[] { "once", "loop", "bell" }).Count());
        AudioSource bell = Source(sm, "bell");
        // 6 frames of 0.25 s reach 1.5 s, past the 1 s clip. The once and overlay sources have
        // finished and been removed, leaving loop and bell.
        EngineHost.Frames(6, 0.25f);
        Assert.Equal(new[] { "bell", "loop" }, Sources(sm).Select(s => s.gameObject.name).OrderBy(n => n));
        // With arguments 5 and 2, the bell is playing at 1.5 s, silent at 2.5 s, playing again at
        // 3.5 s, and removed by 5.5 s.
        Assert.True(bell.isPlaying);
        EngineHost.Frames(4, 0.25f);
        Assert.False(bell.isPlaying);
        EngineHost.Frames(4, 0.25f);
        Assert.True(bell.isPlaying);
        EngineHost.Frames(8, 0.25f);
        // Only the simple loop outlives everything, still playing at 5.5 s.
        Assert.Equal(new[] { "loop" }, Sources(sm).Select(s => s.gameObject.name));
        Assert.True(Source(sm, "loop").isPlaying);
        sm.StopSound("loop");
        Assert.Empty(Sources(sm));
    }

    [Fact]
    public void SameTypeRestartsOtherTypeReplacesAndVolumeAndEmojiRules()
    {
        TestHost.StartFramework();
        SoundManager sm = TestHost.Manager<SoundManager>();
        sm.PlaySound("a", Clip, 0, 0, 0);
        AudioSource first = Source(sm, "a");
        // 0.75 s in; a replay with the same type restarts the existing source.
        EngineHost.Frames(3, 0.25f);
        sm.PlaySound("a", Clip, 0, 0, 0);
        EngineHost.Frames(3, 0.25f);
        Assert.Same(first, Source(sm, "a"));
        // Still playing at 1.5 s, past the 1 s clip end, which shows the replay restarted it
        // rather than being ignored.
        Assert.True(first.isPlaying);
        // A different play type replaces the source with a new, looping one.
        sm.PlaySound("a", Clip, (int)ESoundPlayType.eSimpleLoop, 0, 0);
        AudioSource second = Source(sm, "a");
        Assert.NotSame(first, second);
        Assert.True(second.loop);
        sm.SetVolume("a", 0.25f);
        Assert.Equal(0.25f, second.volume);
        sm.StopSound("nothing");
        // Stopping an unknown name changes nothing, and the replacement left a single source.
        Assert.Single(Sources(sm));
        // U+1F600, which C# strings store as a surrogate pair, is removed, while U+263A is kept.
        Assert.Equal("ab\u263A", sm.GotStringNotEmoji("a\U0001F600b\u263A"));
    }

    [Fact]
    public void SoundManagerWrapPlaysFromLuaAndChecksArguments()
    {
        TestHost.StartFramework();
        SoundManager sm = TestHost.Manager<SoundManager>();
        // Runs the manager's calls through the Lua wrapper. The pcall lines capture the error text
        // from a call with too few arguments, a string given where a number is expected, and a
        // string given where a clip is expected.
        TestHost.Lua(@"
            sm = LuaHelper.GetSoundManager()
            function play(clip)
                sm:PlaySound('music', clip, 1, 0, 0)
                sm:PlaySound('tap', clip, 0, 0, 0)
                sm:SetVolume('music', 0.5)
                sm:StopSound('tap')
                local _, e1 = pcall(sm.PlaySound, sm, 'x', clip, 1)
                local _, e2 = pcall(sm.SetVolume, sm, 'music', 'loud')
                local _, e3 = pcall(sm.PlaySound, sm, 'x', 'clip', 0, 0, 0)
                return sm:GotStringNotEmoji('o\u{1F600}k'), e1, e2, e3
            end");
        // The clip is passed in from C# because the Lua chunk cannot build one itself.
        object[] r = TestHost.Manager<LuaManager>().LuaState.GetFunction("play").Call(new object[] { Clip });
        Assert.Equal("ok", r[0]);
        // The message counts self: sm, 'x', clip and 1 make four arguments.
        Assert.Contains("'4' arguments", (string)r[1]);
        Assert.Contains("expected number", (string)r[2]);
        Assert.Contains("expected AudioClip", (string)r[3]);
        // tap was stopped, and the failed calls left no x source, so only music remains. It keeps
        // the 0.5 volume and the loop from type 1.
        Assert.Equal(new[] { "music" }, Sources(sm).Select(s => s.gameObject.name));
        Assert.Equal(0.5f, Source(sm, "music").volume);
        Assert.True(Source(sm, "music").loop);
        Assert.DoesNotContain(Sources(sm), s => s.gameObject.name == "x");
    }
}
