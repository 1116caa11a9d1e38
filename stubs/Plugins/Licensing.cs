// Stand-in for Syncfusion.Licensing, which is not served here. It holds no key and accepts none:
// every key is refused, said once on standard error, and nothing is unlocked by it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static bool refusalShown;

        public static void RegisterLicense(string licenseKey)
        {
            if (refusalShown)
                return;
            refusalShown = true;
            System.Console.Error.WriteLine("Syncfusion licence: key refused (this stand-in accepts no key).");
        }
    }
}
