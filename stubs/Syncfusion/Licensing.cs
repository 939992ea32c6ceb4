// Stand-in for Syncfusion.Licensing: there is no valid key for the stand-in, so no key is accepted and every
// document it saves carries the unlicensed mark (see Pdf/StandIn.cs), as an unlicensed copy's documents do.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    public static void RegisterLicense(string licenseKey)
    {
        // No key validates against the stand-in: the documents stay marked as unlicensed.
    }
}
