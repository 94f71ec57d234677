namespace LuaFramework {
    /// <summary>
    /// Settings. The URLs point at the server stand-in on this machine; the host may set them.
    /// </summary>
    public class AppConst {
        public static bool DebugMode = false;       // true: skip unpacking, update straight away
        public static int nAppVer = 8;              // client code version (minor part of "1.8.x")

        public static string PhpUrl = "http://127.0.0.1:8080/version.php";   // version check
        public static string WebUrl = "http://127.0.0.1:8080/";              // + res_version + "/files.txt"
        public static string PayUrl = "http://127.0.0.1:8080/pay.php";       // NetworkManager.Test2

        public static string SocketAddress = "127.0.0.1";
        public static int SocketPort = 8081;

        // Packed resources: StreamingAssetsZip.upk plus arrZip[i] + "_zip.upk"
        public static string[] arrZip = { "lua" };

        // [1..6] update notices, [7..12] loading texts; index 0 unused
        public static string[] arrTEXT = {
            "",
            "The server sent no resource version. Tap to try again.",
            "The server sent an unreadable version answer. Tap to try again.",
            "Could not reach the version server. Check the network and tap to try again.",
            "A new version of the game is out. Tap to download it.",
            "Could not get the resource list. Tap to try again.",
            "A resource download failed. Tap to try again.",
            "Checking resources...",
            "Unpacking resources (no data used): ",
            "Checking for updates...",
            "Resources are up to date.",
            "Loading the game...",
            "Downloading updates: ",
        };

        // Adjust event tokens by index, for LuaHelper.ADJ_TrackEvent(index, udid)
        public static string[] arrAdjustToken = {
            "",
            "k1open",   // 1 app opened
            "k2vers",   // 2 version checked
            "k3unpk",   // 3 unpacking started
            "k4unpd",   // 4 unpacking done
            "k5updt",   // 5 update done
            "k6logn",   // 6 logged in
            "k7role",   // 7 role created
            "k8pay0",   // 8 purchase
        };
    }
}
