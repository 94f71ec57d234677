namespace LuaFramework {
    /// <summary>
    /// How SoundManager.PlaySound plays a sound (Lua passes the number).
    /// </summary>
    public enum ESoundPlayType {
        eSimpleOnce,    // 0: once, removed when it ends
        eSimpleLoop,    // 1: loops until StopSound
        eOverlayOnce,   // 2: once, overlapping under its own key
        eCustomLoop,    // 3: restarts every interval until the duration ends
    }
}
