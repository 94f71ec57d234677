using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// Put on each panel that PanelManager creates.
    /// </summary>
    public class LuaBehaviour : MonoBehaviour {
        public string abname;       // asset bundle name given by the caller
        public bool bSeltaZa;       // true for UIs made by CreateUI
    }
}
