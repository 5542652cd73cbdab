/// <summary>
/// Android runtime permissions asked through AndroidPermissionPlugin.
/// </summary>
public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE,
}
