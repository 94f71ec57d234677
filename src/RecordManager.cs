/*
 * On Awake, registers itself as the shared instance, sets up an Android video helper, shows only
 * the Google Play record object, and starts captures only on supported devices.
 */
using UnityEngine;

public class RecordManager : MonoBehaviour
{
    VideoHelper videoHelper;

    public static RecordManager instance = null;

    public GameObject iosrecordObj;

    public GameObject googleplayrecordObj;

    /// <summary>
    /// 是否為閉源錄影
    /// </summary>
    public static int recordType = 0;

    public static bool OpenIosReplayKit;

    void Awake()
    {
        instance = this;
        Init();
    }

    void Init()
    {
        videoHelper = new GooglePlayGames.BasicApi.Video.AndroidVideoHelper();
        googleplayrecordObj.SetActive(true);
        iosrecordObj.SetActive(false);
        recordType = 1;
        videoHelper.Init();
    }

    public bool DoCapture()
    {
        if (videoHelper.DeviceSupport)
        {
            videoHelper.DoCapture();
        }
        // False means no capture was attempted.
        return videoHelper.DeviceSupport;
    }

    void OnDestroy()
    {
        // Clears the static reference once this object is destroyed.
        instance = null;
    }
}
