// Stand-in for WPFMediaKit's ImageMetadata: what a frame carries about the camera that took it.
namespace WPFMediaKit
{
    public class ImageMetadata
    {
        public string CaptureDeviceName { get; set; }
    }
}
