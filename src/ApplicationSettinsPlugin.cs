using Sdk;

/// <summary>
/// Bridge to the OS: opens the app's settings page (stubs/Sdk DeviceService).
/// </summary>
public static class ApplicationSettinsPlugin
{
    public static void OpenApplicationSetting()
    {
        DeviceService.OpenApplicationSetting();
    }
}
