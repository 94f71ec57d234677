/*
 * Checks a range of scene components, one per test, mostly on a clean host from TestHost.Fresh.
 * Each test builds objects in code, sets public fields, and steps EngineHost frames with chosen
 * time deltas. Plist and Emitter build particle emitters from generated property lists, and Live
 * reports which particles are shown. The later tests cover Lua event forwarding, button and key
 * animation changes, delayed animator start, and Spine show/hide timing. They also cover
 * input-to-model mapping, recording-helper choice, the Android activity wrapper, and ReleaseTool's
 * file copying and Lua rewrites. Several tests create objects inactive and activate them only
 * after setting fields, so each component starts with its setup complete.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames;
using LuaFramework;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SceneAnimTests
{
    /// <summary>
    /// Builds a plist dict holding every key the emitter is given. Numeric keys default to 0 and
    /// all sixteen colour channels to 1. Entries in set then override the defaults, and omit
    /// removes one key so a missing-key case can be tested.
    /// </summary>
    static string Plist(Dictionary<string, string> set, string omit = null)
    {
        var keys = new Dictionary<string, string>();
        string names = "maxParticles angle angleVariance duration blendFuncSource blendFuncDestination startParticleSize "
            + "startParticleSizeVariance finishParticleSize finishParticleSizeVariance sourcePositionVariancex "
            + "sourcePositionVariancey rotationStart rotationStartVariance rotationEnd rotationEndVariance emitterType "
            + "gravityx gravityy speed speedVariance radialAcceleration radialAccelVariance tangentialAcceleration "
            + "tangentialAccelVariance maxRadius maxRadiusVariance minRadius rotatePerSecond rotatePerSecondVariance "
            + "particleLifespan particleLifespanVariance";
        foreach (string k in names.Split(' '))
        {
            keys[k] = "0";
        }
        foreach (string c in new[] { "startColor", "startColorVariance", "finishColor", "finishColorVariance" })
        {
            foreach (string ch in new[] { "Red", "Green", "Blue", "Alpha" })
            {
                keys[c + ch] = "1";
            }
        }
        foreach (var kv in set)
        {
            keys[kv.Key] = kv.Value;
        }
        // With omit null, the empty key is removed, which is a no-op because no key is empty.
        keys.Remove(omit ?? "");
        return "<plist><dict>" + string.Concat(keys.Select(kv => "<key>" + kv.Key + "</key><real>" + kv.Value + "</real>")) + "</dict></plist>";
    }

    static GameObject Emitter(string plist)
    {
        var go = new GameObject("fx");
        // The emitter reads its settings from this TextAsset.
        go.AddComponent<Particle2D>().plistfile = new TextAsset(plist);
        return go;
    }

    static Transform[] Live(GameObject go)
    {
        // The emitter creates a ParticleNode child that holds the particle objects. Dead particles
        // stay there inactive, so only active children count as live.
        Transform node = go.transform.Find("ParticleNode");
        return Enumerable.Range(0, node.childCount).Select(node.GetChild).Where(t => t.gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void Particle2DEmitsAtPoolRateMovesHidesDeadAndDestroysItself()
    {
        TestHost.Fresh();
        // 20 particles over a 0.5 s life: 40 per second, emitting for 0.25 s.
        var gravity = Emitter(Plist(new Dictionary<string, string>
        {
            ["maxParticles"] = "20", ["particleLifespan"] = "0.5", ["duration"] = "0.25", ["gravityy"] = "-100"
        }));
        var radius = Emitter(Plist(new Dictionary<string, string>
        {
            ["maxParticles"] = "40", ["particleLifespan"] = "2", ["duration"] = "-1", ["emitterType"] = "1",
            ["maxRadius"] = "50", ["minRadius"] = "50", ["rotatePerSecond"] = "90"
        }));
        // Played under a culture with a comma before decimals: the plists' dots still read as decimals.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // 13 frames of 0.02 s reach 0.26 s, just past the 0.25 s emission time. At 40 per second
        // that is about 10 particles, hence the 9 to 11 range.
        EngineHost.Frames(13, 0.02f);
        // The culture is restored so that later tests parse under the usual settings.
        CultureInfo.CurrentCulture = culture;
        Transform[] live = Live(gravity);
        Assert.InRange(live.Length, 9, 11);
        Assert.All(live, t => Assert.NotNull(t.GetComponent<Image>()));
        // Angle, speed and the position variances are all 0, so only gravityy moves particles:
        // straight down, with x left at 0.
        Assert.All(live, t => Assert.True(t.localPosition.y < 0 && t.localPosition.x == 0));
        Vector3 p = Live(radius)[0].localPosition;
        // emitterType 1 with min and max radius both 50 puts each particle 50 units from the
        // centre.
        Assert.Equal(50f, p.magnitude, 2);
        EngineHost.Frames(17, 0.02f);
        Assert.Equal(50f, Live(radius)[0].localPosition.magnitude, 2);
        // At 0.6 s the radius is still 50 but the point has moved, turned by rotatePerSecond.
        Assert.NotEqual(p, Live(radius)[0].localPosition);
        Transform node = gravity.transform.Find("ParticleNode");
        // By 0.6 s the first particles, with their 0.5 s life, have died and are hidden, while
        // later ones still show. At least one is live and at least one is hidden.
        Assert.InRange(Live(gravity).Length, 1, node.childCount - 1);
        // The finite-duration emitter destroys itself once its particles are gone. Unity's
        // overloaded == reports the destroyed object as null.
        Assert.True(EngineHost.RunUntil(() => gravity == null, 20, 0.02f));
        // A duration of -1 keeps the radial emitter running, so it is never destroyed.
        Assert.True(radius != null);

        TestHost.Fresh();
        // Without duration, the plist can't be fully read.
        var broken = Emitter(Plist(new Dictionary<string, string> { ["maxParticles"] = "5", ["particleLifespan"] = "1" }, "duration"));
        EngineHost.Frames(30, 0.02f);
        // The failure is logged as a KeyNotFoundException naming the key. The object survives and
        // never shows a particle.
        Assert.Contains(Debug.Logs, l => l.Contains("KeyNotFoundException") && l.Contains("duration"));
        Assert.True(broken != null);
        Assert.Empty(Live(broken));
    }

    [Fact]
    public void AnimationEventCallsLuaEventFromCS()
    {
        TestHost.StartFramework();
        // AnimationEventForLua forwards the event to the Lua global eventfromCS. That function
        // stores the clip name, the event's string parameter and the Animation component.
        TestHost.Lua("function eventfromCS(clip, param, ani) got = {clip, param, ani} end");
        var go = new GameObject("hero");
        var ani = go.AddComponent<Animation>();
        go.AddComponent<AnimationEventForLua>();
        var clip = new AnimationClip { name = "attack" };
        // The event fires at 0.1 s into the clip, and ten frames of play reach it.
        clip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "onEvent", stringParameter = "hit" });
        ani.AddClip(clip, "attack");
        ani.Play("attack");
        EngineHost.Frames(10);
        object[] r = TestHost.Lua("return got[1], got[2], got[3]");
        Assert.Equal("attack", r[0]);
        Assert.Equal("hit", r[1]);
        Assert.Same(ani, r[2]);
    }

    [Fact]
    public void CrossAnimationButtonsAndKeysFadeIntoTheirClips()
    {
        TestHost.Fresh();
        var go = new GameObject("player");
        var ani = go.AddComponent<Animation>();
        foreach (string n in new[] { "Daiqiu90", "IdleToChangChuan_-45", "Pao_DaiQiu_R_JiaoBei", "PaoDaiQiu-Idle", "duanchuan45" })
        {
            // Every clip is 10 s long, so none ends during the test and IsPlaying reflects the
            // last switch.
            ani.AddClip(new AnimationClip { name = n, length = 10 }, n);
        }
        go.AddComponent<CrossAnimation>().myAni = ani;
        // One frame runs first so the component is set up before any input arrives.
        EngineHost.Frame();
        GUI.Click("DuanChuan");
        EngineHost.Frame();
        Assert.True(ani.IsPlaying("IdleToChangChuan_-45"));
        GUI.Click("move90");
        EngineHost.Frame();
        Assert.True(ani.IsPlaying("Daiqiu90"));
        var keys = new[] { (KeyCode.W, "Pao_DaiQiu_R_JiaoBei"), (KeyCode.E, "PaoDaiQiu-Idle"), (KeyCode.R, "duanchuan45"), (KeyCode.T, "IdleToChangChuan_-45") };
        // Each key is held for one frame and released for one, then the matching clip must be
        // playing.
        foreach (var (key, clip) in keys)
        {
            Input.SetKey(key, true);
            EngineHost.Frame();
            Input.SetKey(key, false);
            EngineHost.Frame();
            Assert.True(ani.IsPlaying(clip), clip);
        }
    }

    [Fact]
    public void DelayPlayAnimEnablesAnimatorsAfterTheDelay()
    {
        TestHost.Fresh();
        var a = new GameObject("a").AddComponent<Animator>();
        var b = new GameObject("b").AddComponent<Animator>();
        var go = new GameObject("delay");
        // Kept inactive until the delay and the animator list are set.
        go.SetActive(false);
        var d = go.AddComponent<DelayPlayAnim>();
        d.fDelaySecond = 0.5f;
        d.listAnimator = new List<Animator> { a, b };
        go.SetActive(true);
        Assert.False(a.enabled || b.enabled);
        // 4 frames of 0.1 s reach 0.4 s, still short of the 0.5 s delay.
        EngineHost.Frames(4, 0.1f);
        Assert.False(a.enabled || b.enabled);
        // The fifth frame reaches 0.5 s and both animators are enabled together.
        EngineHost.Frame(0.1f);
        Assert.True(a.enabled && b.enabled);
    }

    [Fact]
    public void ArrowAndClassicAIAnimShowAndHideSpine()
    {
        TestHost.Fresh();
        var arrowSpine = new GameObject("arrowSpine").AddComponent<SkeletonAnimation>();
        arrowSpine.gameObject.SetActive(false);
        var arrow = new GameObject("arrow");
        arrow.SetActive(false);
        arrow.AddComponent<PlayArrowAnim>().listSpineAnim = new List<SkeletonAnimation> { arrowSpine };
        // Enabling the arrow shows its Spine object and plays the animation named animation.
        arrow.SetActive(true);
        Assert.True(arrowSpine.gameObject.activeSelf);
        Assert.Equal("animation", arrowSpine.AnimationName);
        // Disabling hides the Spine object again and clears the animation name.
        arrow.GetComponent<PlayArrowAnim>().enabled = false;
        Assert.False(arrowSpine.gameObject.activeSelf);
        Assert.Equal("", arrowSpine.AnimationName);

        var spine = new GameObject("aiSpine").AddComponent<SkeletonAnimation>();
        var mask = new GameObject("mask");
        var go = new GameObject("ai");
        go.SetActive(false);
        var ai = go.AddComponent<PlayClassicAIAnim>();
        ai.spineAnim = spine;
        ai.goAnimMask = mask;
        ai.fDelayHide = 1f;
        ai.bCanPlay = true;
        go.SetActive(true);
        Assert.True(spine.gameObject.activeSelf && mask.activeSelf);
        Assert.Equal("animation", spine.AnimationName);
        // 9 frames of 0.1 s reach 0.9 s, still inside fDelayHide of 1 s.
        EngineHost.Frames(9, 0.1f);
        Assert.True(spine.gameObject.activeSelf);
        // At 1.1 s the Spine object and the mask are hidden and the animation is cleared.
        EngineHost.Frames(2, 0.1f);
        Assert.False(spine.gameObject.activeSelf || mask.activeSelf);
        Assert.Equal("", spine.AnimationName);

        ai.enabled = false;
        // Re-enabling shows the animation again.
        ai.enabled = true;
        Assert.True(spine.gameObject.activeSelf);
        // OnClickMask hides everything at once, without waiting for the delay.
        ai.OnClickMask();
        Assert.False(spine.gameObject.activeSelf || mask.activeSelf);
        Assert.Equal("", spine.AnimationName);

        ai.enabled = false;
        ai.bCanPlay = false;
        spine.gameObject.SetActive(true);
        // With bCanPlay cleared, enabling hides the Spine object even though it was active.
        ai.enabled = true;
        Assert.False(spine.gameObject.activeSelf);
        EngineHost.Frames(6, 0.1f);
        ai.enabled = false;
        ai.enabled = true;
        // After 0.6 s of frames, a fresh enable shows and plays it again.
        Assert.True(spine.gameObject.activeSelf);
        Assert.Equal("animation", spine.AnimationName);
    }

    [Fact]
    public void SpineboyInputDrivesTheModel()
    {
        TestHost.Fresh();
        var go = new GameObject("spineboy");
        var model = go.AddComponent<SpineboyBeginnerModel>();
        go.AddComponent<SpineboyBeginnerInput>().model = model;
        // A negative horizontal axis turns the model left and makes it run.
        Input.SetAxis("Horizontal", -1f);
        EngineHost.Frame();
        Assert.True(model.facingLeft);
        Assert.Equal(SpineboyBeginnerModel.BodyState.Running, model.state);
        Input.SetAxis("Horizontal", 0f);
        EngineHost.Frame();
        // At zero input it goes idle but keeps facing left.
        Assert.True(model.facingLeft);
        Assert.Equal(SpineboyBeginnerModel.BodyState.Idle, model.state);

        Input.SetButton("Fire1", true);
        for (int i = 0; i < 30; i++)
        {
            EngineHost.Frame();
            // While Fire1 is held, the model shoots on every one of the 30 frames.
            Assert.True(model.isShooting);
        }
        Input.SetButton("Fire1", false);
        EngineHost.Frames(10);
        Assert.False(model.isShooting);

        Input.SetButton("Jump", true);
        EngineHost.Frame();
        Assert.Equal(SpineboyBeginnerModel.BodyState.Jumping, model.state);
        // 80 frames later the jump has ended and the model is idle, even with Jump still held.
        EngineHost.Frames(80);
        Assert.Equal(SpineboyBeginnerModel.BodyState.Idle, model.state);
        // Releasing for one frame lets the next press start a new jump.
        Input.SetButton("Jump", false);
        EngineHost.Frame();
        Input.SetButton("Jump", true);
        EngineHost.Frame();
        Assert.Equal(SpineboyBeginnerModel.BodyState.Jumping, model.state);
    }

    [Fact]
    public void RecordManagerPicksAndroidHelperAndCapturesWhenSupported()
    {
        TestHost.Fresh();
        // recordType is static, so it is reset before the component chooses a helper.
        RecordManager.recordType = 0;
        var ios = new GameObject("ios");
        var gp = new GameObject("gp");
        gp.SetActive(false);
        var go = new GameObject("record");
        go.SetActive(false);
        var rm = go.AddComponent<RecordManager>();
        rm.iosrecordObj = ios;
        rm.googleplayrecordObj = gp;
        go.SetActive(true);
        // On activation, type 1 is chosen: the Google Play recording object is switched on and the
        // iOS one off.
        Assert.Equal(1, RecordManager.recordType);
        Assert.True(gp.activeSelf);
        Assert.False(ios.activeSelf);
        var video = PlayGamesPlatform.Instance.Video;
        // Capture returns false and shows nothing until the platform reports that capture is
        // supported.
        Assert.False(rm.DoCapture());
        Assert.Equal(0, video.CapturesShown);
        video.CaptureSupported = true;
        Assert.True(rm.DoCapture());
        Assert.Equal(1, video.CapturesShown);
    }

    [Fact]
    public void SDKAndroidInstanceHoldsTheCurrentActivity()
    {
        TestHost.Fresh();
        var activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        // Registers the activity as UnityPlayer's static currentActivity field.
        AndroidJavaClass.RegisterStatic("com.unity3d.player.UnityPlayer", "currentActivity", activity);
        // Instance wraps that activity, and every access to Instance returns the same object.
        Assert.Same(activity, SDKAndroidInstance.Instance.JavaInstance);
        Assert.Same(SDKAndroidInstance.Instance, SDKAndroidInstance.Instance);
    }

    [Fact]
    public void ReleaseToolCopiesVariantsAndSetsLuaValues()
    {
        TestHost.Fresh();
        string data = Application.dataPath, root = data + "/../a/", lua = data + "/LuaFramework/Lua/";
        // Each variant file's content is its own relative path, so the copy in Assets/SDK shows
        // which variant was chosen.
        foreach (string v in new[] { "sdkmanager/overseas/SDKManager.cs", "sdkmanager/china/SDKManager.cs", "iaphelper/android/IAPHelper.cs", "iaphelper/google/IAPHelper.cs" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(root + v));
            File.WriteAllText(root + v, v);
        }
        Directory.CreateDirectory(data + "/SDK");
        Directory.CreateDirectory(lua + "Const");
        // These lines check which GameConst lines the tool rewrites and which it leaves alone.
        File.WriteAllLines(lua + "Const/GameConst.lua", new[] { "GameConst.nAppType=1", "GameConst = GameConst", "GameConst.nAppType=1 --x", "GameConst.bSkipNewbie=false" });
        File.WriteAllLines(lua + "config.lua", new[] { "nUrlIdx=1", "local nUrlIdx=1", "Servertype=0" });
        var tool = new GameObject("release").AddComponent<ReleaseTool>();
        tool.sdkChina = true;
        tool.iapGoogle = true;
        tool.nAppType = "7";
        tool.nUrlIdx = "4";
        tool.Servertype = "2";
        // One frame runs the tool, which does all its copying and rewriting within it.
        EngineHost.Frame();
        Assert.Equal("sdkmanager/china/SDKManager.cs", File.ReadAllText(data + "/SDK/SDKManager.cs"));
        Assert.Equal("iaphelper/google/IAPHelper.cs", File.ReadAllText(data + "/SDK/IAPHelper.cs"));
        // The first nAppType line stays. The one with a trailing comment gets the new value 7, and
        // bSkipNewbie becomes true.
        Assert.Equal(new[] { "GameConst.nAppType=1", "GameConst = GameConst", "GameConst.nAppType=7", "GameConst.bSkipNewbie=true" }, File.ReadAllLines(lua + "Const/GameConst.lua"));
        // The plain nUrlIdx=1 line stays, the local line becomes nUrlIdx=4, and Servertype takes
        // 2.
        Assert.Equal(new[] { "nUrlIdx=1", "nUrlIdx=4", "Servertype=2" }, File.ReadAllLines(lua + "config.lua"));

        File.Delete(lua + "Const/GameConst.lua");
        // A second run sets no nAppType or nUrlIdx and has no GameConst.lua to edit.
        tool = new GameObject("release2").AddComponent<ReleaseTool>();
        tool.sdkOverseas = true;
        tool.iapAndroid = true;
        tool.Servertype = "9";
        EngineHost.Frame();
        Assert.Equal("sdkmanager/overseas/SDKManager.cs", File.ReadAllText(data + "/SDK/SDKManager.cs"));
        Assert.False(File.Exists(lua + "Const/GameConst.lua"));
        // nUrlIdx in the second line becomes 3 when none is set, and the missing GameConst.lua is
        // not recreated.
        Assert.Equal(new[] { "nUrlIdx=1", "nUrlIdx=3", "Servertype=9" }, File.ReadAllLines(lua + "config.lua"));
        // The missing file causes no logged exception.
        Assert.DoesNotContain(Debug.Logs, l => l.Contains("Exception"));
    }
}
