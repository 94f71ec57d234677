// The host's part of the program start: builds the boot scene, starts the game-server
// stand-in on 127.0.0.1, adds Main and runs frames until the Lua Main() has run.
using System;
using System.IO;
using System.Threading;
using GameServerStandIn;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;

string baseDir = AppContext.BaseDirectory;
// Kept between runs (under bin/), so a second run finds its unpacked and updated data.
string persistent = Path.Combine(baseDir, "persistent");
Directory.CreateDirectory(persistent);
Application.dataPath = baseDir;
Application.persistentDataPath = persistent;
Application.streamingAssetsPath = Path.Combine(baseDir, "StreamingAssets");

using GameServer server = new GameServer(Path.Combine(baseDir, "server"));
server.Start();
AppConst.PhpUrl = server.HttpUrl + "version.php";
AppConst.WebUrl = server.HttpUrl;
AppConst.PayUrl = server.HttpUrl + "pay.php";
AppConst.SocketAddress = "127.0.0.1";
AppConst.SocketPort = server.TcpPort;
Console.WriteLine("[example] server stand-in at " + server.HttpUrl + ", data in " + persistent);

// The boot scene
Transform canvasTop = Child(Child(null, "UIRoot"), "CanvasTop");
Child(canvasTop.parent, "Canvas");
Transform prepare = Child(canvasTop, "PrepareRes");
Child(prepare, "imgLoading").gameObject.AddComponent<Image>();
Text txtLoading = Child(prepare, "txtLoading").gameObject.AddComponent<Text>();
Transform update = Child(canvasTop, "UpdateRes");
Child(update, "txtProgress").gameObject.AddComponent<Text>();
UpProgress progress = update.gameObject.AddComponent<UpProgress>();
Transform notice = Child(canvasTop, "NoticePanel");
Child(notice, "txtNotice").gameObject.AddComponent<Text>();
Transform button = Child(notice, "btnOK");
button.gameObject.AddComponent<Button>();
Child(button, "Text").gameObject.AddComponent<Text>().text = "OK";
notice.gameObject.AddComponent<UpdateNotice>();     // hides the notice's content until shown
Transform gameManager = Child(null, "GameManager");
gameManager.gameObject.AddComponent<SDK.SDKManager>();
Child(gameManager, "AppsFlyerTrackerCallbacks").gameObject.AddComponent<AppsFlyerHelper>();
Child(null, "Main Camera");
gameManager.gameObject.AddComponent<LuaFramework.Main>();     // the framework's start

// Frames until the game runs, printing each new loading text.
string shown = null;
for (int frame = 0; frame < 20000 && !GameManager.GAME_RUN; frame++) {
    EngineHost.Frame();
    if (txtLoading.text != shown) {
        shown = txtLoading.text;
        if (shown.Length > 0) Console.WriteLine("[loading] " + shown);
    }
    Thread.Sleep(1);   // give the HTTP and unpack threads time
}
Console.WriteLine("[example] files downloaded (done/total): " + (progress.ProgressText ?? "none"));
Console.WriteLine(GameManager.GAME_RUN ? "[example] game is running" : "[example] gave up: the game did not start");
return GameManager.GAME_RUN ? 0 : 1;

static Transform Child(Transform parent, string name) {
    GameObject go = new GameObject(name);
    if (parent != null) go.transform.SetParent(parent);
    return go.transform;
}
