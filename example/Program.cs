// The program start: points the engine's paths at the example's folders, starts the game-server
// stand-in, builds the boot scene, adds Main and runs frames until the Lua Main() has run.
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

using GameServer server = BootScene.StartServer(Path.Combine(baseDir, "server"));
Console.WriteLine("[example] server stand-in at " + server.HttpUrl + ", data in " + persistent);

Text txtLoading = BootScene.Build();
UpProgress progress = GameObject.Find("UIRoot/CanvasTop/UpdateRes").GetComponent<UpProgress>();
GameObject.Find("GameManager").AddComponent<Main>();     // the framework's start

// Each loading text as it is set; frames until the game runs.
txtLoading.RegisterDirtyVerticesCallback(() => Console.WriteLine("[loading] " + txtLoading.text));
for (int frame = 0; frame < 20000 && !GameManager.GAME_RUN; frame++) {
    EngineHost.Frame();
    Thread.Sleep(1);   // give the HTTP and unpack threads time
}
Console.WriteLine("[example] files downloaded (done/total): " + (progress.ProgressText ?? "none"));
Console.WriteLine(GameManager.GAME_RUN ? "[example] game is running" : "[example] gave up: the game did not start");
return GameManager.GAME_RUN ? 0 : 1;
