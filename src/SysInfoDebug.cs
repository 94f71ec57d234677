/*
 * Draws a one-line on-screen readout of memory figures and of update and fixed-update rates while
 * bUse is true. Update samples Profiler memory and counts frames, FixedUpdate counts fixed steps,
 * and OnGUI formats the latest values into a label. Each rate is recomputed every fInterval
 * seconds.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class SysInfoDebug : MonoBehaviour
{
    private string strSysInfo       = string.Empty;

    //每次刷新计算的时间间隔
    private float fInterval = 0.5f;
    public bool bUse;

    //系统显存
    private float fTotalGphMemoSize;
    //系统内存
    private float fTotalSysMemoSize;
    //mono已使用内存
    private float fMonoUsedMemo;
    //总所占用的内存
    private float fTotalReservedMemory;
    //已分配的内存
    private float fTotalAllocatedMemo;
    //未使用的预留内存
    private float fTotalUnusedReservedMemory;

    //Update FPS
    private float fps;
    private float fTimeStamp;
    private float fDelTime;
    private uint nFrameCount;
    //FixUpdate FPS
    private float fixedFps;
    private float fFixedTimeStamp;
    private float fFixedDelTime;
    private uint nFixedFrameCount;

    void Start()
    {
        if (!bUse)
        {
            return;
        }
        // SystemInfo reports these sizes in megabytes, so dividing by 1024 gives gigabytes. They
        // are read only here, so turning the readout on through EnableInfo after Start leaves them
        // at 0.
        fTotalGphMemoSize = SystemInfo.graphicsMemorySize /1024.0f;
        fTotalSysMemoSize = SystemInfo.systemMemorySize / 1024.0f;
        fTimeStamp        = Time.unscaledTime;
    }

    void Update()
    {
        if (!bUse)
        {
            return;
        }

        CalcUsedMemory();
        CalcFPS();
    }

    void FixedUpdate()
    {
        if (!bUse)
        {
            return;
        }
        CalcFixFPS();
    }

    void OnGUI()
    {
        if (!bUse)
        {
            return;
        }
        strSysInfo = string.Empty;
        strSysInfo += "全部显存:"           + fTotalGphMemoSize.ToString("f2")          + "G, ";
        strSysInfo += "全部内存:"           + fTotalSysMemoSize.ToString("f2")          + "G, ";
        strSysInfo += "mono已使用内存:"     + fMonoUsedMemo.ToString("f2")                + "M, ";
        strSysInfo += "全部占用的内存:"     + fTotalReservedMemory.ToString("f2")       + "M, ";
        strSysInfo += "全部已分配内存:"     + fTotalAllocatedMemo.ToString("f2")        + "M, ";
        strSysInfo += "全部未使用临时内存:" + fTotalUnusedReservedMemory.ToString("f2") + "M, ";
        strSysInfo += "FPS:"                + fps.ToString("f2")                        + ", ";
        strSysInfo += "fixed FPS:"          + fixedFps.ToString("f2");
        GUI.Label(new Rect(5, 0, 1126f, 630f), strSysInfo);
    }

    /// <summary>
    /// 分配和占用的内存
    /// </summary>
    private void CalcUsedMemory()
    {
        // The Profiler figures are in bytes, and dividing twice by 1024 gives megabytes. For
        // example, 52428800 bytes shows as 50.00.
        fMonoUsedMemo                = Profiler.GetMonoUsedSize() / 1024.0f / 1024.0f;
        fTotalReservedMemory         = Profiler.GetTotalReservedMemory() / 1024.0f / 1024.0f;
        fTotalAllocatedMemo          = Profiler.GetTotalAllocatedMemory() / 1024.0f / 1024.0f;
        fTotalUnusedReservedMemory   = Profiler.GetTotalUnusedReservedMemory() / 1024.0f / 1024.0f;
    }

    /// <summary>
    /// 每间隔固定时间计算一下Update FPS
    /// </summary>
    private void CalcFPS()
    {
        nFrameCount++;
        fDelTime = Time.unscaledTime - fTimeStamp;
        // Frames are counted until at least fInterval of unscaled time has passed, and the rate is
        // then frames divided by elapsed time. For example, 31 frames in 0.52 s gives about 59.6.
        // Unscaled time keeps the rate correct when timeScale changes.
        if (fDelTime >= fInterval)
        {
            fps = nFrameCount / fDelTime;
            fTimeStamp = Time.unscaledTime;
            nFrameCount = 0;
        }
    }

    /// <summary>
    /// 每间隔固定时间计算一下Fixed Update FPS
    /// </summary>
    private void CalcFixFPS()
    {
        nFixedFrameCount++;
        // fFixedTimeStamp starts at 0, so the first fixed rate is averaged from time zero.
        // FixedUpdate can run several times or not at all in a frame, so this rate differs from
        // the Update rate.
        fFixedDelTime = Time.unscaledTime - fFixedTimeStamp;
        if (fFixedDelTime >= fInterval)
        {
            fixedFps = nFixedFrameCount / fFixedDelTime;
            fFixedTimeStamp = Time.unscaledTime;
            nFixedFrameCount = 0;
        }
    }

    public void EnableInfo( bool b )
    {
        bUse = b;
    }
}
