/*
 * Checks the LuaHelper bridge and the manager wrappers as Lua sees them. Each test starts the
 * framework, creates GameObjects and components in C#, hands them to a Lua function through Run,
 * fires UI, input or engine events from C#, and reads Lua globals back with TestHost.Lua. Values
 * crossing back follow the bridge's mapping: Lua integers arrive as long, tables as
 * Dictionary<object, object> with long keys, and C# objects as the same instances. Globals such as
 * got, n and t persist between chunks within a test because every chunk runs in one Lua state.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LuaBridgeTests
{
    // Runs body as a Lua function of (...) in the LuaManager's state, with C# objects as arguments.
    static object[] Run(string body, params object[] args)
    {
        return ((LuaFunction)TestHost.Lua("return function(...) " + body + " end")[0]).Call(args);
    }

    [Fact]
    public void ManagersFromLuaAreTheOnesStartUpAdded()
    {
        TestHost.StartFramework();
        object[] r = TestHost.Lua(@"
            local H = LuaHelper
            local pm = H.GetPanelManager()
            local eq = getmetatable(pm).__eq
            return pm, H.GetResManager(), H.GetNetManager(), H.GetTimerManager(), H.GetSoundManager(),
                H.GetGameManager(), H.GetSDKManager(), H.GetIAPHelper(), H.GetAiHelperManager(),
                pm == H.GetPanelManager(), eq(pm, H.GetPanelManager()), eq(pm, H.GetResManager()),
                tostring(H.GetSoundManager()), H.GetAiHelperManager() == AIhelpService.Instance");
        Assert.Same(TestHost.Manager<PanelManager>(), r[0]);
        Assert.Same(TestHost.Manager<ResourceManager>(), r[1]);
        Assert.Same(TestHost.Manager<NetworkManager>(), r[2]);
        Assert.Same(TestHost.Manager<TimerManager>(), r[3]);
        Assert.Same(TestHost.Manager<SoundManager>(), r[4]);
        Assert.Same(TestHost.Manager<GameManager>(), r[5]);
        Assert.Same(GameObject.Find("GameManager").GetComponent<SDK.SDKManager>(), r[6]);
        Assert.Same(SDK.IAPHelper.Instance, r[7]);
        Assert.Same(AIhelpService.Instance, r[8]);
        // r[9..12] holds the three comparisons: == and __eq on the same manager, then __eq against
        // the resource manager.
        Assert.Equal(new object[] { true, true, false }, r[9..12]);
        Assert.Contains("SoundManager", (string)r[12]);
        Assert.Equal(true, r[13]);
    }

    [Fact]
    public void UiEventsCallLuaWithTheObjectAndValue()
    {
        TestHost.StartFramework();
        GameObject go = new GameObject("ui");
        Button btn = go.AddComponent<Button>();
        Toggle toggle = go.AddComponent<Toggle>();
        Dropdown dropdown = go.AddComponent<Dropdown>();
        dropdown.AddOptions(new List<string> { "a", "b", "c" });
        InputField input = go.AddComponent<InputField>();
        // Trigger type 2 reacts to pointer down: the pointer-up call below leaves got.down nil.
        Run(@"local go = ...
            got = {}
            LuaHelper.AddClick(go, function(g) got.click = g end)
            LuaHelper.AddEventTrigger(go, 2, function(g, e) got.downGo, got.down = g, e end)
            LuaHelper.AddEventDropdownValueChanged(go, function(g, i) got.dropGo, got.drop = g, i end)
            LuaHelper.AddEventToggleValueChanged(go, function(g, on) got.toggleGo, got.toggle = g, on end)
            LuaHelper.AddEventInputEndEdit(go, function(g, s) got.inputGo, got.input = g, s end)", go);
        PointerEventData data = new PointerEventData(null);
        btn.OnPointerClick(data);
        go.GetComponent<EventTrigger>().OnPointerUp(data);
        Assert.Null(TestHost.Lua("return got.down")[0]);
        go.GetComponent<EventTrigger>().OnPointerDown(data);
        // The input handler is an end-edit one, so setting the text alone is followed by
        // DeactivateInputField to end the edit.
        dropdown.value = 2;
        toggle.isOn = true;
        input.text = "hello";
        input.DeactivateInputField();
        object[] r = TestHost.Lua(@"return got.click, got.downGo, got.down, got.dropGo, got.drop,
            got.toggleGo, got.toggle, got.inputGo, got.input");
        Assert.Same(go, r[0]);
        Assert.Same(go, r[1]);
        Assert.Same(data, r[2]);
        // The dropdown index comes back as the Lua integer 2L and the toggle state as a bool; each
        // handler also receives the same GameObject.
        Assert.Equal(new object[] { go, 2L, go, true, go, "hello" }, r[3..]);
    }

    [Fact]
    public void TriggersAreRemovedAndSoundFormsPlayTheClipOnce()
    {
        TestHost.StartFramework();
        // The sound name 'click' is loaded from Resources/click.wav under the data path.
        Directory.CreateDirectory(Application.dataPath + "/Resources");
        File.WriteAllText(Application.dataPath + "/Resources/click.wav", "x");
        GameObject go = new GameObject("ui");
        Toggle toggle = go.AddComponent<Toggle>();
        Transform sounds = TestHost.Manager<SoundManager>().transform;
        int before = sounds.childCount;
        // Type 4 fires on click. Three entries are added and the last removed, so one click adds 1
        // + 10 = 11 to n; the 'nosuch' sound on the toggle adds no source, but its callback still
        // runs.
        Run(@"local go = ...
            n = 0
            LuaHelper.AddEventTrigger(go, 4, function() n = n + 1 end)
            LuaHelper.AddEventTriggerWithSoundName(go, 4, function() n = n + 10 end, 'click')
            LuaHelper.AddEventTrigger(go, 4, function() n = n + 100 end)
            LuaHelper.RemoveLastEventTrigger(go)
            LuaHelper.AddEventToggleValueChangedWithSoundName(go, function(g, on) t = on end, 'nosuch')", go);
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        trigger.OnPointerClick(new PointerEventData(null));
        Assert.Equal(11L, TestHost.Lua("return n")[0]);
        Assert.Equal(before + 1, sounds.childCount);
        AudioSource src = sounds.Find("click").GetComponent<AudioSource>();
        Assert.True(src.isPlaying);
        Assert.False(src.loop);
        Assert.Equal("click", src.clip.name);
        toggle.isOn = true;
        Assert.Equal(true, TestHost.Lua("return t")[0]);
        Assert.Equal(before + 1, sounds.childCount);
        // The one-shot sound's child is removed by itself within 90 frames, leaving the
        // SoundManager with its original children.
        EngineHost.Frames(90);
        Assert.Equal(before, sounds.childCount);
        // After RemoveAllEventTrigger the list is empty and clicks no longer change n.
        Run("LuaHelper.RemoveAllEventTrigger(...)", go);
        trigger.OnPointerClick(new PointerEventData(null));
        Assert.Equal(11L, TestHost.Lua("return n")[0]);
        Assert.Empty(trigger.triggers);
    }

    [Fact]
    public void TypesComponentsAndListsFromLua()
    {
        TestHost.StartFramework();
        GameObject go = new GameObject("holder");
        // GetType accepts a full or short type name and gives nil for an unknown one;
        // AddComponentForLua likewise returns the added component or nil.
        object[] r = Run(@"local go = ...
            local c = LuaHelper.AddComponentForLua(go, 'LuaFramework.LuaBehaviour')
            return LuaHelper.GetType('LuaFramework.SoundManager'), LuaHelper.GetType('SoundManager'),
                LuaHelper.GetType('NoSuchType'), c, LuaHelper.AddComponentForLua(go, 'NoSuchType'),
                LuaHelper.newListString(), LuaHelper.newListString()", go);
        Assert.Equal(typeof(SoundManager), r[0]);
        Assert.Equal(typeof(SoundManager), r[1]);
        Assert.Null(r[2]);
        Assert.Same(go.GetComponent<LuaBehaviour>(), r[3]);
        Assert.NotNull(r[3]);
        Assert.Null(r[4]);
        Assert.IsType<List<string>>(r[5]);
        Assert.NotSame(r[5], r[6]);
    }

    [Fact]
    public void EngineUtilitiesFromLua()
    {
        TestHost.StartFramework();
        Application.platform = RuntimePlatform.IPhonePlayer;
        // Pixels is row-major with width 3: index 1 is (1, 0) and index 5 = 1 * 3 + 2 is (2, 1),
        // matching the GetPixel checks; unset pixels stay clear.
        RenderTexture rt = new RenderTexture(3, 2, 0);
        rt.Pixels[1] = Color.red;
        rt.Pixels[5] = Color.blue;
        GameObject prepare = GameObject.Find("UIRoot/CanvasTop/PrepareRes");
        Assert.True(prepare.activeSelf);
        // DebugDrawLine takes points as {x, y, z} or array tables and a colour whose missing alpha
        // becomes 1; HideUpdateLoading deactivates PrepareRes.
        object[] r = Run(@"local rt = ...
            LuaHelper.DebugDrawLine({x = 1, y = 2, z = 3}, {4, 5, 6}, {r = 1, g = 0, b = 0})
            LuaHelper.PlayMovie()
            LuaHelper.HideUpdateLoading()
            return LuaHelper.GetCurPlatform(), LuaHelper.renderTexture2Texture2D(rt)", rt);
        Assert.Equal((long)(int)RuntimePlatform.IPhonePlayer, r[0]);
        Texture2D tex = (Texture2D)r[1];
        Assert.Equal((3, 2), (tex.width, tex.height));
        Assert.Equal(Color.red, tex.GetPixel(1, 0));
        Assert.Equal(Color.blue, tex.GetPixel(2, 1));
        Assert.Equal(Color.clear, tex.GetPixel(0, 0));
        Assert.Equal((new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Color(1, 0, 0, 1)), Assert.Single(Debug.Lines));
        Assert.Equal(new[] { "newplayer.mp4" }, Handheld.Movies);
        Assert.False(prepare.activeSelf);

        GameObject kept = new GameObject("kept");
        Object.DontDestroyOnLoad(kept);
        GameObject temp = new GameObject("temp");
        // ChangeScene takes effect on the next frame: temp survives until then, and afterwards
        // only the object marked DontDestroyOnLoad remains. The null checks go through Object's
        // equality, which treats destroyed objects as null.
        TestHost.Lua("LuaHelper.ChangeScene('Login')");
        Assert.True(temp != null);
        EngineHost.Frame();
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
        Assert.True(temp == null);
        Assert.True(kept != null);
    }

    [Fact]
    public void MainDebugIsShownAndDataCallbacksReachLua()
    {
        TestHost.StartFramework();
        object[] r = TestHost.Lua(@"
            LuaHelper.MainDebug('one;')
            LuaHelper.MainDebug('two')
            local bytes, json
            LuaHelper.OnCallLuaFunc('a\0b', function(d) bytes = d end)
            LuaHelper.OnJsonCallFunc('{""k"":1}', function(s) json = s end)
            return bytes, json");
        // OnCallLuaFunc passes the string with its embedded NUL intact, and OnJsonCallFunc passes
        // the JSON text unchanged.
        Assert.Equal("a\0b", r[0]);
        Assert.Equal("{\"k\":1}", r[1]);
        // MainDebug appends each text to Main.strDebug; the next frame draws it as a GUI label.
        Assert.Equal("one;two", Main.strDebug);
        EngineHost.Frame();
        Assert.Contains("one;two", GUI.Labels);
    }

    [Fact]
    public void WrongArgumentsInEveryWrapAreCatchableLuaErrors()
    {
        TestHost.StartFramework();
        GameObject go = new GameObject("b");
        go.AddComponent<Button>();
        // try stores true on success or the error message on failure, so nine string values mean
        // all nine calls failed; res keys run from 1 to 9 in call order.
        object[] r = Run(@"local go, tm = ...
            local sm, ai = LuaHelper.GetSoundManager(), LuaHelper.GetAiHelperManager()
            local res = {}
            local function try(f, ...) local ok, e = pcall(f, ...) res[#res + 1] = ok or e end
            try(LuaHelper.AddClick, go, 'notfunc')
            try(LuaHelper.GetType, 5)
            try(LuaHelper.AddEventTrigger, go, 'x', print)
            try(sm.GotStringNotEmoji, sm)
            try(sm.PlaySound, sm, 'a', 'clip', 0, 1, 0)
            try(sm.GotStringNotEmoji, tm, 'x')
            try(tm.AddEvent, tm, 1, print)
            try(ai.Init, ai, 'k')
            try(ai.ShowElva, ai, 'd')
            return res, sm:GotStringNotEmoji('ok'), LuaHelper.GetCurPlatform()", go, TestHost.Manager<ThreadManager>());
        var res = (Dictionary<object, object>)r[0];
        Assert.Equal(9, res.Count);
        foreach (object e in res.Values)
        {
            Assert.IsType<string>(e);
        }
        // res[1] is AddClick given a string for its function, res[4] GotStringNotEmoji called with
        // only the manager, and res[9] ShowElva given a string.
        Assert.Contains("bad argument #2", (string)res[1L]);
        Assert.Contains("'1' arguments", (string)res[4L]);
        Assert.Contains("invalid arguments", (string)res[9L]);
        Assert.Equal("ok", r[1]);
        Assert.Equal((long)(int)RuntimePlatform.Android, r[2]);
        // The failed AddClick must leave the button clickable without an exception.
        go.GetComponent<Button>().OnPointerClick(new PointerEventData(null));
    }

    [Fact]
    public void SoundAndThreadManagerWrapsReachTheirManagers()
    {
        TestHost.StartFramework();
        string src = Path.Combine(TestHost.Dir, "src.txt"), dst = Path.Combine(TestHost.Dir, "out/dst.txt");
        File.WriteAllText(src, "payload");
        ThreadEvent ev = new ThreadEvent { Key = "UpdateDownload" };
        // A local file path serves as the source: the worker copies it to dst.
        ev.evParams.Add(src);
        ev.evParams.Add(dst);
        object[] r = Run(@"local tm, ev = ...
            tm:AddEvent(ev, function(data) got = data end)
            return LuaHelper.GetSoundManager():GotStringNotEmoji('a😀b')", TestHost.Manager<ThreadManager>(), ev);
        // GotStringNotEmoji drops the emoji, leaving "ab".
        Assert.Equal("ab", r[0]);
        // SpinWait polls without pumping frames: the worker writes the file on its own, but the
        // Lua callback stays pending until frames run.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(dst), 5000));
        Assert.Null(TestHost.Lua("return got")[0]);
        Assert.True(EngineHost.RunUntil(() => TestHost.Lua("return got")[0] != null));
        NotiData data = (NotiData)TestHost.Lua("return got")[0];
        Assert.Equal(("UpdateDownload", (object)dst), (data.evName, data.evParam));
        Assert.Equal("payload", File.ReadAllText(dst));
    }
}
