// Screen recording helper that RecordManager picks per platform.
public interface VideoHelper
{
    void Init();
    bool DeviceSupport { get; }
    void DoCapture();
}
