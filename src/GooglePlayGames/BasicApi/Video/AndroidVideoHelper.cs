/*
 * Wraps the Play Games video client. Init must run before DoCapture, and DeviceSupport reports
 * false until Init has found a client.
 */
namespace GooglePlayGames.BasicApi.Video
{
    // Records the screen through Google Play Games' capture overlay.
    public class AndroidVideoHelper : VideoHelper
    {
        VideoClient video;

        public void Init()
        {
            video = PlayGamesPlatform.Instance.Video;
        }

        public bool DeviceSupport
        {
            get { return video != null && video.IsCaptureSupported(); }
        }

        public void DoCapture()
        {
            video.ShowCaptureOverlay();
        }
    }
}
