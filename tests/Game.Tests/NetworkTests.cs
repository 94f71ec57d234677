/*
 * Exercises NetworkManager's socket and HTTP calls against a local server started per test.
 * StartWithEvents defines eventfromCS3 in Lua to append "name|text" to the list got, and WaitGot
 * pumps frames until the list has enough entries. Socket data goes through NetworkManager.AddEvent
 * into a queue that reaches Lua's Network.OnSocket only while frames run, so nothing arrives
 * before frames are pumped. Stopping the server inside a test turns the later calls into their
 * error paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GameServerStandIn;
using LuaFramework;
using UnityEngine;

public class NetworkTests
{
    static NetworkManager StartWithEvents()
    {
        TestHost.StartFramework();
        TestHost.Lua("got = {} function eventfromCS3(name, text) got[#got + 1] = name .. '|' .. text end");
        return TestHost.Manager<NetworkManager>();
    }

    static string[] WaitGot(int count)
    {
        // The entries are joined by newlines in Lua and split again in C#, keeping their arrival
        // order.
        Assert.True(EngineHost.RunUntil(() => Convert.ToInt32(TestHost.Lua("return #got")[0]) >= count));
        return TestHost.Lua("return table.concat(got, '\\n')")[0].ToString().Split('\n');
    }

    [Fact]
    public void SocketFramesReachLuaInOrderAndLossOrRefusalAreEvents()
    {
        NetworkManager net = StartWithEvents();
        TestHost.Lua("ids = {} bufs = {} Network = { OnSocket = function(id, b) ids[#ids + 1] = id bufs[id] = b end }");
        Func<string> ids = () => (string)TestHost.Lua("return table.concat(ids, ',')")[0];
        Func<int, ByteBuffer> buf = id => (ByteBuffer)TestHost.Lua("return bufs[" + id + "]")[0];
        using (BootScene.StartServer(TestHost.Dir))
        {
            Assert.False(net.CheckNetConnected());
            net.SendConnect();
            Assert.True(net.CheckNetConnected());
            foreach (string text in new[] { "hello", new string('x', 20000) })
            {
                ByteBuffer msg = new ByteBuffer();
                msg.WriteInt(text.Length);
                msg.WriteString(text);
                net.SendMessage(msg);
            }
            Assert.Equal("", ids());
            // 101 arrives first on connecting; the echoed messages then arrive with ids 5 and
            // 20000, the lengths written ahead of each string.
            Assert.True(EngineHost.RunUntil(() => ids() == "101,5,20000"));
            Assert.Equal("hello", buf(5).ReadString());
            Assert.Equal(20000, buf(20000).ReadString().Length);
            net.EndConnect();
            Assert.False(net.CheckNetConnected());
            net.SendConnect();
        }
        // Disposing the server while connected yields 101 from the reconnect and then 103; a later
        // connect with no server yields 102 on the next frame.
        Assert.True(EngineHost.RunUntil(() => ids().EndsWith(",101,103")));
        Assert.False(net.CheckNetConnected());
        net.SendConnect();
        EngineHost.Frame();
        Assert.EndsWith(",102", ids());
        Assert.Contains("refused", Encoding.UTF8.GetString(buf(Protocal.Exception).ReadRemaining()));

        // Messages added on another thread while Update drains the queue all arrive, once, in order.
        TestHost.Lua("next, bad = 1, 0 Network = { OnSocket = function(id) if id ~= next then bad = bad + 1 end next = id + 1 end }");
        // Lua's next ends above 200000 only when every id has arrived, and bad counts any id that
        // was not one more than the previous.
        Thread socketThread = new Thread(() => { for (int i = 1; i <= 200000; i++) NetworkManager.AddEvent(i, null); });
        socketThread.Start();
        Assert.True(EngineHost.RunUntil(() => !socketThread.IsAlive && Convert.ToInt64(TestHost.Lua("return next")[0]) > 200000, 20000));
        Assert.Equal(0L, TestHost.Lua("return bad")[0]);
    }

    [Fact]
    public void NetworkStartAndUnloadRunInLuaAlsoWhenTheGameManagerIsDestroyed()
    {
        NetworkManager net = StartWithEvents();
        TestHost.Lua("Network = { Start = function() print('net start') end, Unload = function() print('net unload') end }");
        // OnInit and Unload call Lua's Network.Start and Network.Unload; destroying GameManager
        // calls Unload a second time after one frame.
        net.OnInit();
        net.Unload();
        Assert.Equal(new[] { "net start", "net unload" }, Debug.Logs.Where(l => l.StartsWith("net ")));
        UnityEngine.Object.Destroy(GameObject.Find("GameManager"));
        EngineHost.Frame();
        Assert.Equal(2, Debug.Logs.Count(l => l == "net unload"));
    }

    [Fact]
    public void GetHttpSendsTheTextOrTheErrorToLua()
    {
        NetworkManager net = StartWithEvents();
        File.WriteAllText(Path.Combine(TestHost.Dir, "news.txt"), "hi there");
        using (GameServer server = BootScene.StartServer(TestHost.Dir))
        {
            net.getHttp(server.HttpUrl + "news.txt");
            WaitGot(1);
            net.getHttp(server.HttpUrl + "missing.txt");
            // Success sends onHttpMsg with the body; an HTTP failure sends HttpError with "code
            // reason".
            Assert.Equal(new[] { "onHttpMsg|hi there", "HttpError|404 Not Found" }, WaitGot(2));
        }
    }

    [Fact]
    public void FormPostsSendTheEchoedFormOrTheErrorToLua()
    {
        NetworkManager net = StartWithEvents();
        string url;
        using (GameServer server = BootScene.StartServer(TestHost.Dir))
        {
            url = server.HttpUrl + "api.php";
            WWWForm form = new WWWForm();
            form.AddField("user", "ann");
            form.AddField("gold", 30);
            // The server echoes the form body, encoded as user=ann&gold=30 with the int field
            // written as text; url is reused after the server stops, so the later posts fail.
            net.sendPHPData(form, url);
            WaitGot(1);
            net.sendHttpData(form, url, "onBuy", "buyFailed");
            WaitGot(2);
        }
        net.sendPHPData(new WWWForm(), url);
        WaitGot(3);
        net.sendHttpData(new WWWForm(), url, "onBuy", "buyFailed");
        string[] got = WaitGot(4);
        Assert.Equal(new[] { "onPHPMsg|user=ann&gold=30", "onBuy|user=ann&gold=30" }, got.Take(2));
        Assert.StartsWith("PHPDataError|", got[2]);
        Assert.StartsWith("buyFailed|", got[3]);
        // The error text after the event name is non-empty.
        Assert.True(got[3].Length > "buyFailed|".Length);
    }

    [Fact]
    public void ZhanBaoPostsTheFieldsAndHandsLuaALengthPrefixedBody()
    {
        NetworkManager net = StartWithEvents();
        TestHost.Lua("function OnGetHttpZhanbao(b) zb = b end");
        string url;
        using (GameServer server = BootScene.StartServer(TestHost.Dir))
        {
            url = server.HttpUrl + "zhanbao.php";
            net.getZhanBaoHttp(url, "i42", 7);
            Assert.True(EngineHost.RunUntil(() => TestHost.Lua("return zb")[0] != null));
        }
        ByteBuffer zb = (ByteBuffer)TestHost.Lua("return zb")[0];
        // The buffer starts with the body's length as an int, 18 for "iid=i42&serverid=7",
        // followed by the body bytes.
        Assert.Equal("iid=i42&serverid=7".Length, zb.ReadInt());
        Assert.Equal("iid=i42&serverid=7", Encoding.UTF8.GetString(zb.ReadRemaining()));
        TestHost.Lua("zb = nil");
        // With the server gone, only the error is logged and OnGetHttpZhanbao is not called.
        net.getZhanBaoHttp(url, "i42", 7);
        Assert.True(EngineHost.RunUntil(() => Debug.Logs.Any(l => l.StartsWith("zhanbao ERROR!"))));
        Assert.Null(TestHost.Lua("return zb")[0]);
    }

    [Fact]
    public void PayTestPostsToTheStandInAndLogsTheUnpaidAnswer()
    {
        NetworkManager net = StartWithEvents();
        using (BootScene.StartServer(TestHost.Dir))
        {
            // While the server runs, AppConst.PayUrl points at its local address.
            Assert.StartsWith("http://127.0.0.1:", AppConst.PayUrl);
            net.PayTest();
            Assert.True(EngineHost.RunUntil(() => Debug.Logs.Any(l => l.StartsWith("44444:"))));
        }
        string answer = Debug.Logs.First(l => l.StartsWith("44444:"));
        Assert.Contains("\"status\":\"unpaid\"", answer);
        Assert.Contains("\"userid\":\"0001\"", answer);
        // After the server stops, PayTest logs a line starting with 3333:.
        net.PayTest();
        Assert.True(EngineHost.RunUntil(() => Debug.Logs.Any(l => l.StartsWith("3333:"))));
    }
}
