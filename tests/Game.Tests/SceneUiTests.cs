/*
 * Tests UI and scene helper components by building small hierarchies in code and advancing
 * EngineHost frames. They then check positions, sizes, active flags, colours and the Lua calls
 * made. Ui, P, Lua and Int are shared shortcuts. They make a positioned RectTransform child, a
 * pointer event at an x coordinate, and the first value of a Lua expression, either raw or as an
 * int. Tests that call into Lua start the full framework and record calls in Lua tables; the rest
 * use TestHost.Fresh. Vector comparisons with == use Unity's approximate equality, so decimal
 * results such as 2.28 match without exact float agreement.
 */
using System;
using System.Reflection;
using LuaFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class SceneUiTests
{
    /// <summary>
    /// Creates a RectTransform under parent at (x, 0). With false, SetParent keeps local values, so
    /// anchoredPosition stays relative to the parent.
    /// </summary>
    static RectTransform Ui(string name, Transform parent, float x)
    {
        RectTransform rt = new GameObject(name).AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.anchoredPosition = new Vector2(x, 0);
        return rt;
    }

    static PointerEventData P(float x) => new PointerEventData(null) { position = new Vector2(x, 0) };

    static object Lua(string expr) => TestHost.Lua("return " + expr)[0];

    /// <summary>
    /// Convert handles whichever numeric type the Lua value comes back as.
    /// </summary>
    static int Int(string expr) => Convert.ToInt32(Lua(expr));

    [Fact]
    public void DrawSectionCreatesTheTwelveMainSectionsAtTheirCentres()
    {
        TestHost.Fresh();
        GameObject root = new GameObject("map");
        // The root's own offset must not change the sections' anchored positions checked below.
        root.transform.localPosition = new Vector3(5, 5, 0);
        root.AddComponent<DrawSection>();
        EngineHost.Frame();
        // One frame builds the twelve sections as children named 1 to 12, each with an Image.
        Assert.Equal(12, root.transform.childCount);
        RectTransform s1 = root.transform.Find("1") as RectTransform;
        RectTransform s12 = root.transform.Find("12") as RectTransform;
        Assert.NotNull(s1.GetComponent<Image>());
        Assert.NotNull(s12.GetComponent<Image>());
        Assert.True(s1.anchoredPosition == new Vector2(36.3f, 27.0f));
        Assert.True(s1.sizeDelta == new Vector2(33f, 14.11f));
        Assert.True(s12.anchoredPosition == new Vector2(-49.6f, 0f));
        Assert.True(s12.sizeDelta == new Vector2(6.05f, 20.16f));
    }

    [Fact]
    public void AutoCanvasMatchesHeightOnlyOnScreensWiderThan178()
    {
        TestHost.Fresh();
        // 1624 / 768 is about 2.11, wider than 1.78, so this scaler switches to matching height
        // (1).
        Screen.width = 1624;
        Screen.height = 768;
        CanvasScaler wide = new GameObject("wide").AddComponent<CanvasScaler>();
        wide.matchWidthOrHeight = 0.5f;
        wide.gameObject.AddComponent<AutoCanvas>();
        EngineHost.Frame();
        // 1280 / 720 is about 1.778, not wider than 1.78, so this scaler keeps its 0.5 match.
        Screen.width = 1280;
        Screen.height = 720;
        CanvasScaler narrow = new GameObject("narrow").AddComponent<CanvasScaler>();
        narrow.matchWidthOrHeight = 0.5f;
        narrow.gameObject.AddComponent<AutoCanvas>();
        EngineHost.Frame();
        Assert.Equal(1f, wide.matchWidthOrHeight);
        Assert.Equal(0.5f, narrow.matchWidthOrHeight);
    }

    [Fact]
    public void AutoHeightGrowsTheBackgroundByWholeTextHeights()
    {
        TestHost.Fresh();
        Func<string, RectTransform> background = lines =>
        {
            GameObject bg = new GameObject("bg");
            // Each background starts 200 by 40, with a text box 30 high at font size 28.
            bg.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(200, 40);
            Text text = new GameObject("txt").AddComponent<Text>();
            text.transform.SetParent(bg.transform, false);
            text.rectTransform.sizeDelta = new Vector2(100, 30);
            text.fontSize = 28;
            text.text = lines;
            bg.AddComponent<AutoHeight>().text = text;
            return (RectTransform)bg.transform;
        };
        RectTransform three = background("one\ntwo\nthree"), one = background("one");
        EngineHost.Frame();
        // preferred height 3 * 28 = 84 holds 2 whole heights of 30: one more than the first.
        Assert.Equal(70f, three.sizeDelta.y);
        // 28 is under one height of 30: the background keeps its size.
        Assert.Equal(40f, one.sizeDelta.y);
    }

    [Fact]
    public void TogglesSwitchBackgroundObjectsAndTextColours()
    {
        TestHost.Fresh();
        GameObject go = new GameObject("toggle");
        Toggle toggle = go.AddComponent<Toggle>();
        toggle.isOn = true;
        Text label = new GameObject("label").AddComponent<Text>();
        Text caption = new GameObject("caption").AddComponent<Text>();
        ChangeBgImg bg = go.AddComponent<ChangeBgImg>();
        bg.toggle = toggle;
        bg.txt = label;
        bg.goOn = new GameObject("on");
        bg.goOff = new GameObject("off");
        bg.trueColor = Color.red;
        bg.FalseColor = Color.blue;
        ChangeTxtColor tc = go.AddComponent<ChangeTxtColor>();
        tc._toggle = toggle;
        tc._txt = caption;
        tc._OnColor = Color.green;
        tc._OffColor = Color.black;
        // The toggle's listeners are wired here. Each change of isOn runs both handlers at once,
        // with no frame needed.
        toggle.onValueChanged.AddListener(_ => bg.OnValueChanged());
        toggle.onValueChanged.AddListener(_ => tc.SetMyColor());
        EngineHost.Frame();
        // The first frame applies the on state: goOff hidden and the label red.
        Assert.False(bg.goOff.activeSelf);
        Assert.True(label.color == Color.red);

        toggle.isOn = false;
        Assert.True(bg.goOff.activeSelf);
        Assert.False(bg.goOn.activeSelf);
        Assert.True(label.color == Color.blue);
        // Off switches the objects, gives the label its false colour, and gives the caption its
        // off colour.
        Assert.True(caption.color == Color.black);
        toggle.isOn = true;
        Assert.True(bg.goOn.activeSelf);
        Assert.False(bg.goOff.activeSelf);
        Assert.True(caption.color == Color.green);
    }

    [Fact]
    public void SettingManagerCallsLuaWithTheCaptionOnlyAfterCallBack()
    {
        LuaManager lua = TestHost.StartFramework();
        TestHost.Lua("got = {} function onLang(self, text) got[#got + 1] = self .. '=' .. text end");
        Dropdown drop = new GameObject("drop").AddComponent<Dropdown>();
        drop.captionText = new GameObject("caption").AddComponent<Text>();
        drop.AddOptions(new System.Collections.Generic.List<string> { "English", "中文" });
        // Value 1 selects the second option, so its text becomes the caption.
        drop.value = 1;
        SettingManager sm = drop.gameObject.AddComponent<SettingManager>();
        sm.Drop = drop;
        EngineHost.Frame();
        // Before CallBack registers a function, Call reaches no Lua.
        sm.Call();
        Assert.Equal(0, Int("#got"));
        sm.CallBack("setting", lua.LuaState.GetFunction("onLang"));
        sm.Call();
        Assert.Equal(1, Int("#got"));
        // The Lua function gets the name given to CallBack as self and the caption text, joined
        // here as setting=中文.
        Assert.Equal("setting=中文", Lua("got[1]"));
    }

    [Fact]
    public void BillboardCopiesCameraRotationAndConstrainedCameraFollowsClampedTarget()
    {
        TestHost.Fresh();
        // BillboardObj finds this camera by the ClubMainCamera tag.
        GameObject cam = new GameObject("cam") { tag = "ClubMainCamera" };
        cam.transform.rotation = Quaternion.Euler(10, 20, 0);
        BillboardObj board = new GameObject("board").AddComponent<BillboardObj>();
        ConstrainedCamera follow = cam.AddComponent<ConstrainedCamera>();
        follow.target = new GameObject("target").transform;
        // Raw follow point (100, 15, -10) is clamped to max x 50 and max y 12.
        follow.target.position = new Vector3(100, 5, 0);
        follow.offset = new Vector3(0, 10, -10);
        follow.min = new Vector3(-50, 0, -20);
        follow.max = new Vector3(50, 12, 20);
        EngineHost.Frame(0.02f);
        Assert.Equal(cam.transform, board._trCamera);
        Assert.True(board.transform.rotation.eulerAngles == new Vector3(10, 20, 0));
        // Target (50, 12, -10) after clamping; smoothing 5 * 0.02 s closes a tenth of the gap.
        Assert.True(cam.transform.position == new Vector3(5f, 1.2f, -1f));
        EngineHost.Frame(0.02f);
        // The gap from (5, 1.2, -1) is (45, 10.8, -9). A tenth of it, (4.5, 1.08, -0.9), gives
        // (9.5, 2.28, -1.9).
        Assert.True(cam.transform.position == new Vector3(9.5f, 2.28f, -1.9f));
    }

    [Fact]
    public void AdsorbSnapsDragsToPagesAndCallsLuaWhenSettled()
    {
        LuaManager lua = TestHost.StartFramework();
        TestHost.Lua(@"Pages = {got = {}}
            function Pages.onPage(go, i) table.insert(Pages.got, tostring(go):match('^%S+') .. '#' .. i) end
            function onSet(self, i) table.insert(Pages.got, self .. ':' .. i) end");
        GameObject root = new GameObject("sr");
        // Kept inactive until the pages, Lua module and function names are set.
        root.SetActive(false);
        ScrollRect sr = root.AddComponent<ScrollRect>();
        sr.viewport = Ui("viewport", root.transform, 0);
        sr.content = Ui("content", sr.viewport, 0);
        for (int i = 0; i < 3; i++)
        {
            // Three pages sit 200 apart, at x 0, 200 and 400.
            Ui("p" + i, sr.content, i * 200);
        }
        Adsorb adsorb = root.AddComponent<Adsorb>();
        adsorb.strLuaModule = "Pages";
        adsorb.strLuaFunc = "onPage";
        root.SetActive(true);
        adsorb.SetLuaCallBack("me", lua.LuaState.GetFunction("onSet"));
        // Adsorb listens to drag events on an EventTrigger on the viewport, so the test drives
        // that trigger directly.
        EventTrigger trigger = sr.viewport.GetComponent<EventTrigger>();

        void Drag(float to)
        {
            trigger.OnBeginDrag(P(500));
            trigger.OnDrag(P(to));
            trigger.OnEndDrag(P(to));
        }

        // A 150-unit drag to the left moves to page 1. Nothing is reported until the snap settles,
        // hence the 0 right after.
        Drag(350);
        Assert.Equal(0, Int("#Pages.got"));
        // Each settle makes two calls: the module function with the page object and index, then
        // the SetLuaCallBack function with its name and index.
        Assert.True(EngineHost.RunUntil(() => Int("#Pages.got") == 2));
        Assert.Equal(-200f, sr.content.anchoredPosition.x, 3);
        Assert.Equal("p1#1", Lua("Pages.got[1]"));
        Assert.Equal("me:1", Lua("Pages.got[2]"));

        // A 60-unit drag to the right is too short, so the snap settles back on page 1 and still
        // reports both calls.
        Drag(560);
        Assert.True(EngineHost.RunUntil(() => Int("#Pages.got") == 4));
        Assert.Equal(-200f, sr.content.anchoredPosition.x, 3);
        Assert.Equal("p1#1", Lua("Pages.got[3]"));

        // A 120-unit drag to the right goes back to page 0 at content x 0.
        Drag(620);
        Assert.True(EngineHost.RunUntil(() => Int("#Pages.got") == 6));
        Assert.Equal(0f, sr.content.anchoredPosition.x, 3);
        Assert.Equal("p0#0", Lua("Pages.got[5]"));
    }

    [Fact]
    public void EarthCentresChaptersWrapsClicksAndSnapsAfterDrag()
    {
        TestHost.StartFramework();
        TestHost.Lua(@"Earth = {names = 0, pve = 0, got = {}}
            function Earth.setChapterName(t) Earth.names = Earth.names + 1 end
            function Earth.setPveResChapterName(t) Earth.pve = Earth.pve + 1 end
            function Earth.onCenter(c) table.insert(Earth.got, c) end");
        GameObject sv = new GameObject("sv");
        ScrollRect sr = sv.AddComponent<ScrollRect>();
        ((RectTransform)sv.transform).sizeDelta = new Vector2(300, 100);
        sr.viewport = Ui("viewport", sv.transform, 0);
        sr.content = Ui("content", sr.viewport, 0);
        RectTransform[] groups = new RectTransform[6];
        for (int g = 0; g < 6; g++)
        {
            // Six groups, 300 wide, at x -300 to 1200, each holding chapters 1 to 3 at -100, 0 and
            // 100. Globe child i goes with chapter i + 1.
            groups[g] = Ui("g" + g, sr.content, (g - 1) * 300);
            for (int id = 1; id <= 3; id++)
            {
                Ui(id.ToString(), groups[g], (id - 2) * 100);
            }
        }
        Transform globe = new GameObject("globe").transform;
        for (int i = 0; i < 3; i++)
        {
            new GameObject("e" + i).transform.SetParent(globe);
        }
        GameObject host = new GameObject("earth");
        // Kept inactive until the fields are set, including testChapterId 3 as the first chapter
        // to centre.
        host.SetActive(false);
        earth e = host.AddComponent<earth>();
        e.trEarth = globe;
        e.goScrollView = sv;
        e.fCenterSpeed = 20;
        e.strLuaModule = "Earth";
        e.strLuaFunc = "onCenter";
        e.testChapterId = 3;
        host.SetActive(true);
        Func<int> got = () => Int("#Earth.got");
        Func<int, bool> onlyGlobe = i => globe.GetChild(i).gameObject.activeSelf && globe.GetChild(0).gameObject.activeSelf == (i == 0)
            && globe.GetChild(1).gameObject.activeSelf == (i == 1) && globe.GetChild(2).gameObject.activeSelf == (i == 2);

        // Activation names every chapter in every group: 6 groups times 3 chapters make 18 calls.
        Assert.Equal(18, Int("Earth.names"));
        Assert.True(EngineHost.RunUntil(() => got() == 1));
        Assert.Equal(3, Int("Earth.got[1]"));
        // Chapter 3 of the group at 0 sits at x 100, so content -100 centres it. The globe turns
        // 100 * 360 / 600 = 60 degrees and only its third child is shown.
        Assert.Equal(-100f, sr.content.anchoredPosition.x, 3);
        Assert.Equal(60f, globe.localRotation.eulerAngles.y, 2);
        Assert.True(onlyGlobe(2));

        sr.OnBeginDrag(P(0));
        e.OnBeginDrag();
        sr.OnDrag(P(-670));
        e.OnDrag();
        sr.OnEndDrag(P(-670));
        // Content at -770 turns the globe 770 * 360 / 600 = 462 degrees; group 0 went past -2.5 widths.
        Assert.Equal(102f, globe.localRotation.eulerAngles.y, 2);
        // Group 0 jumped by six widths, from -300 to 1500, to stay ahead of the scroll.
        Assert.Equal(1500f, groups[0].anchoredPosition.x, 3);
        e.OnEndDrag();
        Assert.True(EngineHost.RunUntil(() => got() == 2));
        Assert.Equal(1, Int("Earth.got[2]"));
        // The settle centres chapter 1 of the group at 900, whose chapter sits at 800, so content
        // x is -800.
        Assert.Equal(-800f, sr.content.anchoredPosition.x, 3);
        Assert.True(onlyGlobe(0));

        // Limiting groups to 2 chapters renames 6 times 2 = 12 and hides chapter 3 in each group.
        // Centring then reports chapter 1.
        e.InitPveRes(2);
        Assert.Equal(12, Int("Earth.pve"));
        Assert.False(groups[0].Find("3").gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => got() == 3));
        Assert.Equal(1, Int("Earth.got[3]"));
        // false steps forward to chapter 2; true below steps back to chapter 1.
        e.OnClickLastNextChapter(false);
        Assert.True(EngineHost.RunUntil(() => got() == 4));
        Assert.Equal(2, Int("Earth.got[4]"));
        Assert.True(onlyGlobe(1));
        e.OnClickLastNextChapter(true);
        Assert.True(EngineHost.RunUntil(() => got() == 5));
        Assert.Equal(1, Int("Earth.got[5]"));

        // A drag stops the centering that a click started.
        e.OnClickLastNextChapter(true);
        EngineHost.Frame();
        float x = sr.content.anchoredPosition.x;
        e.OnBeginDrag();
        EngineHost.Frames(60);
        // Sixty frames after OnBeginDrag, content has not moved and no new chapter was reported.
        Assert.Equal(x, sr.content.anchoredPosition.x);
        Assert.Equal(5, got());
    }

    /// <summary>
    /// Reads a private float field by name; a wrong name makes GetField return null and the call
    /// throw.
    /// </summary>
    static float Field(object o, string name) =>
        (float)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    [Fact]
    public void SysInfoDebugMeasuresMemoryAndFpsOnlyWhenUsed()
    {
        TestHost.Fresh();
        // The given memory sizes are divided by 1024: 3072 becomes 3, 6144 becomes 6, and 10 *
        // 1024 * 1024 Mono bytes become 10.
        SystemInfo.graphicsMemorySize = 3072;
        SystemInfo.systemMemorySize = 6144;
        Profiler.MonoUsedSize = 10L * 1024 * 1024;
        SysInfoDebug on = new GameObject("on").AddComponent<SysInfoDebug>();
        on.bUse = true;
        SysInfoDebug off = new GameObject("off").AddComponent<SysInfoDebug>();
        EngineHost.Frames(4, 0.125f);
        // After 4 frames of 0.125 s, 0.5 s has not yet passed, so fps is still 0.
        Assert.Equal(0f, Field(on, "fps"));
        EngineHost.Frame(0.125f);
        // 5 frames counted over the 0.5 s since Start.
        Assert.Equal(10f, Field(on, "fps"), 3);
        Assert.Equal(3f, Field(on, "fTotalGphMemoSize"));
        Assert.Equal(6f, Field(on, "fTotalSysMemoSize"));
        Assert.Equal(10f, Field(on, "fMonoUsedMemo"));
        // The one enabled instance draws the single label; the other draws nothing.
        Assert.Contains("FPS:10.00", Assert.Single(GUI.Labels));
        // Without bUse, the second instance measures nothing and its fields stay 0.
        Assert.Equal(0f, Field(off, "fps"));
        Assert.Equal(0f, Field(off, "fTotalSysMemoSize"));
        Assert.Equal(0f, Field(off, "fMonoUsedMemo"));
    }

    [Fact]
    public void HomeposPlacesPlayersAndEditMovesBallAndFollowsEachMode()
    {
        TestHost.Fresh();
        GameObject ball = new GameObject("ball");
        // The ball starts off the grid; the up-arrow step below snaps it to (7, 0, 40).
        ball.transform.localPosition = new Vector3(7.2f, 0, 39.8f);
        GameObject player = new GameObject("p");
        player.AddComponent<homeposUnit>();
        homeposUnit other = new GameObject("q").AddComponent<homeposUnit>();
        other.xUid = 3;
        other.zUid = 2;
        homeposEdit edit = new GameObject("edit").AddComponent<homeposEdit>();
        edit.BallPre = ball;
        edit.playerList.Add(player);
        Input.SetKey(KeyCode.RightArrow, true);
        // One frame with the right arrow places every player from its uid pair. The default unit
        // gets (-28, 0, -40) and the name player1_1; uid pair 3, 2 gets (0, 0, -23).
        EngineHost.Frame();
        Input.SetKey(KeyCode.RightArrow, false);
        Assert.True(player.GetComponent<homeposUnit>().basePos == new Vector3(-28, 0, -40));
        Assert.Equal("player1_1", player.name);
        Assert.True(other.basePos == new Vector3(0, 0, -23));
        Input.SetKey(KeyCode.UpArrow, true);
        EngineHost.Frame();
        Input.SetKey(KeyCode.UpArrow, false);
        Assert.True(ball.transform.localPosition == new Vector3(7, 0, 40));
        // Mode 1, ball z 40, row 1: ((-28 + 35 / 3.5) * 0.7 * 1.07, (-40 + 80 / 2.6) - 40 / 16).
        Assert.Equal(-13.482f, player.transform.localPosition.x, 3);
        Assert.Equal(-11.7308f, player.transform.localPosition.z, 3);

        Input.SetKey(KeyCode.D, true);
        EngineHost.Frame();
        // Mode 2, row 1, column 1: ((-18 * (0.7 + 2 * 0.18) + 35 * 0.22) * 0.8, 2 - 16).
        Assert.Equal(-9.104f, player.transform.localPosition.x, 3);
        Assert.Equal(-14f, player.transform.localPosition.z, 3);
        // Holding D across a second frame changes nothing; only a new press after release switches
        // the mode.
        EngineHost.Frame();
        Input.SetKey(KeyCode.D, false);
        EngineHost.Frame();
        Input.SetKey(KeyCode.D, true);
        EngineHost.Frame();
        // The next press of D brings back the mode-1 position.
        Assert.Equal(-13.482f, player.transform.localPosition.x, 3);
    }
}
