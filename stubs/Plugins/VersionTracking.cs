// Stand-in for Xam.Plugin.VersionTracking, which is not served here. App reads Current and uses
// nothing of it, so the tracker holds nothing.
namespace Plugin.VersionTracking
{
    public class VersionTracking
    {
    }

    public static class CrossVersionTracking
    {
        public static VersionTracking Current { get; } = new VersionTracking();
    }
}
