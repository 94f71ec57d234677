/*
 * Starts the app through AppFacade when the scene begins and, while strDebug is non-empty, draws
 * it as a label at the top left.
 */
using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// 框架主入口: the scene's start component.
    /// </summary>
    public class Main : MonoBehaviour {
        public static string strDebug = string.Empty;

        void Start() {
            AppFacade.Instance.StartUp();   //启动游戏
        }

        void OnGUI() {
            if (!string.IsNullOrEmpty(strDebug)) {
                GUI.Label(new Rect(10, 10, 800, 60), strDebug);
            }
        }
    }
}
