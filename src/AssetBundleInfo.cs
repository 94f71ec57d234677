/*
 * Pairs a loaded AssetBundle with a reference counter that starts at zero when the pair is built.
 */
using UnityEngine;
using LuaInterface;

/// <summary>
/// Lua资源管理
/// </summary>
public class AssetBundleInfo {
    public AssetBundle m_AssetBundle;
    public int m_ReferencedCount;

    public AssetBundleInfo(AssetBundle assetBundle) {
        m_AssetBundle = assetBundle;
        m_ReferencedCount = 0;
    }
}
