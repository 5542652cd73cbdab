using Sdk;
using SolteDor;

/// <summary>
/// Bridge to the device keychain (stubs/Sdk DeviceService), where the user id is kept apart from
/// the app's data.
/// </summary>
public static class KeyChainHelper
{
    private const string KEY_DLAP_UID = "dlap_uid";

    /// <summary>
    /// Copies the stored UID into the keychain.
    /// </summary>
    public static void SaveDlapUid()
    {
        DeviceService.KeyChainSet(KEY_DLAP_UID, VCPermanentData.GetData(VCPermanentData.KEY.UID));
    }

    /// <summary>
    /// null when the keychain holds no UID.
    /// </summary>
    public static string GetKeyChainUid()
    {
        return DeviceService.KeyChainGet(KEY_DLAP_UID);
    }
}
