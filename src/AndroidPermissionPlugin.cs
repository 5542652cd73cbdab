using Sdk;

/// <summary>
/// Bridge to the OS permission check (stubs/Sdk DeviceService).
/// </summary>
public static class AndroidPermissionPlugin
{
    public static bool IsPermitted(AndroidPermission permission)
    {
        return DeviceService.IsPermitted("android.permission." + permission);
    }
}
