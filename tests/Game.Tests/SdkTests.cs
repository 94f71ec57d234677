/*
 * Exercises the game's SDK layer end to end: each test boots the framework through TestHost,
 * drives SDKManager or Lua, and then checks what reached the platform libraries and the Lua login
 * callbacks. Start installs Lua handlers that append tagged strings to a global table, and Got
 * drains that table, so each assertion sees only the callbacks fired since the previous drain.
 * TestHost.Fresh resets the Google Play, Facebook, AppsFlyer, Adjust and AIHelp state on every
 * Start, so the counters and event lists asserted here begin empty in each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AIHelp;
using com.adjust.sdk;
using Facebook.Unity;
using GooglePlayGames;
using SDK;
using UnityEngine;

public class SdkTests
{
    // Boot scene + framework, with Lua login callbacks that record what they get.
    static SDKManager Start()
    {
        // StartFramework resets all state and runs one frame, so Main.Start has brought up the Lua
        // manager before any chunk runs.
        TestHost.StartFramework();
        // Each handler appends 'ok|channel|json', 'fail|code' or 'out'; tostring turns a nil
        // failure code into "nil", which the Facebook test expects.
        TestHost.Lua(@"got = {}
            function OnSDKLoginOK(ch, js) got[#got + 1] = 'ok|' .. ch .. '|' .. js end
            function OnSDKLoginFailed(c) got[#got + 1] = 'fail|' .. tostring(c) end
            function OnSDKLoginOut() got[#got + 1] = 'out' end");
        // Start never calls Init, so tests that need Play Games as Social.Active call Init
        // themselves.
        return SDKManager.Instance;
    }

    static string Got()
    {
        // The chunk joins the table with ';' and clears it in the same step, so an empty result
        // means no callback fired since the last drain. Index 0 is the chunk's first return value.
        return (string)TestHost.Lua("local s = table.concat(got, ';') got = {} return s")[0];
    }

    [Fact]
    public void GooglePlayLoginPassesTokenRetriesOnEmptyTokenAndReportsRefusal()
    {
        SDKManager sdk = Start();
        sdk.Init();
        Assert.Same(PlayGamesPlatform.Instance, Social.Active);

        // With no registered account, the login fails and Lua receives the PlayGamesLocalUser
        // no-account code.
        sdk.CallLogin("10019");
        Assert.Equal("fail|" + PlayGamesLocalUser.NoAccountCode, Got());

        PlayGamesPlatform.RegisterAccount("g1", "idtok");
        sdk.CallLogin("10019");
        Assert.Equal("ok|10019|{\"token\":\"idtok\",\"goid\":\"g1\"}", Got());

        // An empty ID token triggers one sign-out and leaves the user unauthenticated, with no
        // callback sent to Lua.
        PlayGamesPlatform.RegisterAccount("g2", "");
        sdk.CallLogin("10019");
        Assert.Equal(1, PlayGamesPlatform.SignOutCalls);
        Assert.False(Social.localUser.authenticated);
        PlayGamesPlatform.RegisterAccount("g2", "tok2");
        // Each of the three CallLogin calls authenticated once. At 1.5 s no retry has run yet and
        // Lua has heard nothing. By 2.1 s a fourth authenticate picks up the newly registered
        // token and reports success.
        EngineHost.Frame(1.5f);
        Assert.Equal(3, PlayGamesPlatform.AuthenticateCalls);
        Assert.Equal("", Got());
        EngineHost.Frame(0.6f);
        Assert.Equal(4, PlayGamesPlatform.AuthenticateCalls);
        Assert.Equal("ok|10019|{\"token\":\"tok2\",\"goid\":\"g2\"}", Got());
    }

    [Fact]
    public void FacebookLoginReachesLuaWithTokenAndFbidAndFailsOnEmptyOrOtherChannel()
    {
        SDKManager sdk = Start();
        FB.RegisterAccount("fb1", "ftok");
        sdk.CallLogin("10022");
        Assert.True(FB.IsLoggedIn);
        // Lua invokes the Facebook callback directly. A non-empty id reports ok with the given
        // token, while an empty id reports a failure whose code is nil.
        TestHost.Lua("LuaHelper.FB_Login_callback('fb2', 't2') LuaHelper.FB_Login_callback('', 't3')");
        Assert.Equal("ok|10022|{\"token\":\"ftok\",\"fbid\":\"fb1\"};ok|10022|{\"token\":\"t2\",\"fbid\":\"fb2\"};fail|nil", Got());

        // A null account fails with a nil code. Channel 777 matches neither 10019 nor 10022 and
        // fails with the illegal-channel message.
        FB.RegisterAccount(null, null);
        sdk.CallLogin("10022");
        sdk.CallLogin("777");
        Assert.Equal("fail|nil;fail|illegal channel id:777", Got());
    }

    [Fact]
    public void LogoutSignsOutOfTheChannelAndQuitSignsOut()
    {
        SDKManager sdk = Start();
        sdk.Init();
        PlayGamesPlatform.RegisterAccount("g1", "idtok");
        FB.RegisterAccount("fb1", "ftok");

        sdk.CallLogin("10019");
        // Logout signs out of the channel that last logged in and then calls OnSDKLoginOut.
        sdk.CallLogout();
        Assert.Equal(1, PlayGamesPlatform.SignOutCalls);
        Assert.False(Social.localUser.authenticated);
        sdk.CallLogin("10022");
        sdk.CallLogout();
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("ok|10019|{\"token\":\"idtok\",\"goid\":\"g1\"};out;ok|10022|{\"token\":\"ftok\",\"fbid\":\"fb1\"};out", Got());

        sdk.CallLogin("10022");
        sdk.CallLogin("10019");
        // After logging into both channels, quitting raises the Play Games sign-out count to two
        // while Facebook stays logged in.
        EngineHost.Quit();
        Assert.Equal(2, PlayGamesPlatform.SignOutCalls);
        Assert.True(FB.IsLoggedIn);
    }

    [Fact]
    public void AchievementUnlockOnlyOnGooglePlayAndLogsUnknownOrUnlocked()
    {
        SDKManager sdk = Start();
        sdk.Init();
        PlayGamesPlatform.RegisterAchievement("a1", false);
        PlayGamesPlatform.RegisterAchievement("a2", true);
        // Before any Google Play login, the unlock leaves the achievement locked.
        sdk.GoogleAchievement_unlock("a1");
        Assert.False(PlayGamesPlatform.Instance.GetAchievement("a1").IsUnlocked);

        sdk.CallLogin("10019");
        // Clearing the logs leaves only the three unlock messages, compared in order.
        Debug.Logs.Clear();
        sdk.GoogleAchievement_unlock("a1");
        sdk.GoogleAchievement_unlock("a2");
        // The three ids cover three cases: a1 was locked and becomes unlocked, a2 was already
        // unlocked and logs the unknown error, and zz is unregistered and logs as invalid.
        sdk.GoogleAchievement_unlock("zz");
        Assert.True(PlayGamesPlatform.Instance.GetAchievement("a1").IsUnlocked);
        Assert.Equal(new[] { "unlock achievement, id:a1", "unknown achievement error, id:a2", "invalid achievement, id:zz" }, Debug.Logs);
    }

    [Fact]
    public void IdentityComesFromDeviceAppsFlyerAndApplication()
    {
        SDKManager sdk = Start();
        SystemInfo.deviceUniqueIdentifier = "dev-1";
        Application.identifier = "com.test.app";
        // Before AppsFlyer has an id, AppsFlyerID yields an empty string.
        Assert.Equal("", SDKManager.AppsFlyerID());
        AppsFlyer.setAppsFlyerId("af-9");
        // getChannel reports 10019 here even though no login has happened.
        Assert.Equal(new[] { "dev-1", "af-9", "10019", "com.test.app" },
            new[] { SDKManager.UDID(), SDKManager.AppsFlyerID(), sdk.getChannel(), sdk.getPackageName() });
    }

    [Fact]
    public void AnalyticsFromLuaReachTheirStandIns()
    {
        Start();
        Dictionary<string, object> p = new Dictionary<string, object> { { "k", "v" } };
        TestHost.Lua(@"
            LuaHelper.AF_TrackEvent('lvl', '5')
            LuaHelper.AF_TrackPurchase('gem', 'iap', '4.99', 'USD')
            LuaHelper.FB_CompletedRegistrationEvent('mail')
            LuaHelper.FB_TrackLevelUp('7')
            LuaHelper.FB_TrackPurchase('gem', 'iap', 4.5, 'EUR')
            LuaHelper.ADJ_TrackEvent(6, 'udid1')
            LuaHelper.ADJ_TrackEvent(99, 'x')
            function track(d) LuaHelper.FB_TrackEvent('ev', 2.5, d) end");
        // Calling through CallFunction sends the C# dictionary into Lua and back out to
        // FB_TrackEvent. The Same assertion below shows it arrives as the same object.
        TestHost.Manager<LuaFramework.LuaManager>().CallFunction("track", p);

        Assert.Equal(new[] { "lvl:lvl=5", "af_purchase:af_content_id=gem,af_content_type=iap,af_revenue=4.99,af_currency=USD" },
            AppsFlyer.TrackedEvents.Select(e => e.Key + ":" + string.Join(",", e.Value.Select(kv => kv.Key + "=" + kv.Value))));
        // Events without a currency get no currency segment. Registration and level-up events have
        // an empty value.
        Assert.Equal(new[] { "fb_mobile_complete_registration::fb_registration_method=mail", "fb_mobile_level_achieved::fb_level=7",
                "purchase:4.5:EUR:fb_content_id=gem,fb_content_type=iap", "ev:2.5:k=v" },
            FB.Events.Select(e => e.Name + ":" + e.Value + ":" + (e.Currency == null ? "" : e.Currency + ":")
                + string.Join(",", e.Parameters.Select(kv => kv.Key + "=" + kv.Value))));
        Assert.Same(p, FB.Events[3].Parameters);
        // Index 99 has no event token and is only logged, so index 6 yields the single Adjust
        // event. Its callback list holds the key "value" followed by the udid.
        AdjustEvent adj = Assert.Single(Adjust.TrackedEvents);
        Assert.Equal("k6logn", adj.eventToken);
        Assert.Equal(new[] { "value", "udid1" }, adj.callbackList);
        Assert.Contains("ADJ_TrackEvent: no event token at index 99", Debug.Logs);
    }

    [Fact]
    public void CustomerSupportFromLuaForwardsToAIHelp()
    {
        Start();
        Dictionary<string, object> d = new Dictionary<string, object> { { "tag", "vip" } };
        // The function calls every AIhelpService method and then returns five values: whether New
        // builds a distinct object, a pcall of ShowElva with too few arguments, whether assigning
        // app_key succeeded, and the three app ids.
        TestHost.Lua(@"function support(d)
            local s = AIhelpService.Instance
            s:Init(AIhelpService.app_key, s.do_main)
            s:ShowFAQs()
            s:ShowElva('n', 'u', 'p')
            s:ShowElva('n', 'u', 'p', d)
            s:ShowElvaOP('n', 'u', 'p')
            s:ShowElvaOP('n', 'u', 'p', d)
            s:ShowElvaOP('n', 'u', 'p', d, 3)
            s:SetName('game') s:SetUserId('u7') s:SetUserName('Ann')
            s:ShowConversation('meta') s:SetSDKLanguage('de') s:ShowURL('http://h/faq')
            s:ShowVIPChat('vip') s:SetFcmToken('fcm', true) s:ShowStoreReview()
            local ok, err = pcall(s.ShowElva, s, 'n')
            local ro = pcall(function() s.app_key = 'x' end)
            return AIhelpService.New() ~= s, ok, err, ro,
                AIhelpService.appid_android .. ',' .. AIhelpService.appid_ios .. ',' .. s.appid_web
        end");
        object[] r = TestHost.Manager<LuaFramework.LuaManager>().CallFunction("support", d);

        // D is the dictionary's ToString, which is how the recorded calls print dictionary
        // arguments.
        string D = d.ToString();
        // Omitted dictionaries print as empty and the ShowElvaOP tag defaults to 0.
        // ShowConversation receives the user id set earlier, and ShowVIPChat is prefixed with the
        // web app id.
        Assert.Equal(new[] { "Init(YOUR_AIHELP_APP_KEY, support.example, YOUR_AIHELP_ANDROID_APP_ID)", "ShowFAQs()",
                "ShowElva(n, u, p, )", "ShowElva(n, u, p, " + D + ")", "ShowElvaOP(n, u, p, , 0)", "ShowElvaOP(n, u, p, " + D + ", 0)",
                "ShowElvaOP(n, u, p, " + D + ", 3)", "SetName(game)", "SetUserId(u7)", "SetUserName(Ann)", "ShowConversation(u7, meta)",
                "SetSDKLanguage(de)", "ShowURL(http://h/faq)", "ShowVIPChat(YOUR_AIHELP_WEB_APP_ID, vip)", "SetFcmToken(fcm, True)",
                "ShowStoreReview()" },
            AIHelpSupport.Calls.Select(c => c.ToString()));
        Assert.Same(d, AIHelpSupport.Calls[6].Args[3]);
        Assert.Equal(true, r[0]);
        Assert.Equal(false, r[1]);
        Assert.Contains("invalid arguments to method: AIhelpService.ShowElva", (string)r[2]);
        // Assigning app_key from Lua fails inside the pcall.
        Assert.Equal(false, r[3]);
        Assert.Equal("YOUR_AIHELP_ANDROID_APP_ID,YOUR_AIHELP_IOS_APP_ID,YOUR_AIHELP_WEB_APP_ID", r[4]);
    }

    [Fact]
    public void AdjustSessionResultsFromMapAndJson()
    {
        string resp = "{\"k\":\"v\",\"n\":{\"x\":1}}";
        AdjustSessionSuccess ok = new AdjustSessionSuccess(new Dictionary<string, string>
            { { "adid", "a1" }, { "message", "m" }, { "timestamp", "t" }, { "jsonResponse", resp } });
        Assert.Equal(new[] { "a1", "m", "t" }, new[] { ok.Adid, ok.Message, ok.Timestamp });
        // Nested values come back as strings, so x:1 becomes "1".
        Assert.Equal("{\"k\":\"v\",\"n\":{\"x\":\"1\"}}", ok.GetJsonResponse());

        AdjustSessionFailure mapFail = new AdjustSessionFailure(new Dictionary<string, string>
            { { "willRetry", "maybe" }, { "jsonResponse", "[1]" } });
        // The map constructor turns "maybe" into false without throwing, and a non-object
        // jsonResponse becomes null. The JSON constructor below throws FormatException on the same
        // value.
        Assert.False(mapFail.WillRetry);
        Assert.Null(mapFail.JsonResponse);

        AdjustSessionFailure fail = new AdjustSessionFailure(
            "{\"adid\":\"a2\",\"message\":\"m2\",\"timestamp\":\"t2\",\"willRetry\":true,\"jsonResponse\":" + resp + "}");
        Assert.Equal(new[] { "a2", "m2", "t2" }, new[] { fail.Adid, fail.Message, fail.Timestamp });
        Assert.True(fail.WillRetry);
        Assert.Equal("v", fail.JsonResponse["k"]);
        Assert.Throws<FormatException>(() => new AdjustSessionFailure("{\"willRetry\":\"maybe\"}"));

        // Unparseable JSON leaves every field null or false, and GetJsonResponse then returns an
        // empty string.
        AdjustSessionSuccess bad = new AdjustSessionSuccess("not json");
        AdjustSessionFailure badFail = new AdjustSessionFailure("{");
        Assert.True(bad.Adid == null && bad.Message == null && bad.Timestamp == null && bad.JsonResponse == null);
        Assert.True(badFail.Adid == null && !badFail.WillRetry && badFail.JsonResponse == null);
        Assert.Equal("", bad.GetJsonResponse());
    }
}
