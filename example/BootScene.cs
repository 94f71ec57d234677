// The host's part of the program start: the boot scene's objects (what the main scene holds in
// Unity) and the game-server stand-in that the settings point at.
using System.IO;
using GameServerStandIn;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;

public static class BootScene {
    /// <summary>
    /// Builds UIRoot (Canvas, CanvasTop with PrepareRes, UpdateRes, NoticePanel), GameManager
    /// (SDKManager, AppsFlyerTrackerCallbacks) and Main Camera; returns the loading text.
    /// </summary>
    public static Text Build() {
        Transform canvasTop = Child(Child(null, "UIRoot"), "CanvasTop");
        Child(canvasTop.parent, "Canvas");
        Transform prepare = Child(canvasTop, "PrepareRes");
        Child(prepare, "imgLoading").gameObject.AddComponent<Image>();
        Text txtLoading = Child(prepare, "txtLoading").gameObject.AddComponent<Text>();
        Transform update = Child(canvasTop, "UpdateRes");
        Child(update, "txtProgress").gameObject.AddComponent<Text>();
        update.gameObject.AddComponent<UpProgress>();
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
        return txtLoading;
    }

    /// <summary>
    /// Starts the server stand-in on folder and points AppConst's URLs and socket at it.
    /// </summary>
    public static GameServer StartServer(string folder) {
        GameServer server = new GameServer(folder);
        server.Start();
        AppConst.PhpUrl = server.HttpUrl + "version.php";
        AppConst.WebUrl = server.HttpUrl;
        AppConst.PayUrl = server.HttpUrl + "pay.php";
        AppConst.SocketAddress = "127.0.0.1";
        AppConst.SocketPort = server.TcpPort;
        return server;
    }

    static Transform Child(Transform parent, string name) {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        return go.transform;
    }
}
