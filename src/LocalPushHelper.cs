using SolteDor;

/// <summary>
/// Reserves and cancels the game's local notifications through the device bridge. An id names one
/// reservation: reserving it again replaces it, cancelling it drops it.
/// </summary>
public static class LocalPushHelper
{
    /// <summary>
    /// Shows message seconds from now under the given id.
    /// </summary>
    public static void ReserveLocalPush(string message, int seconds, int id)
    {
        VCPlugin.ReserveLocalPush(message, seconds, id, "", "");
    }

    public static void CancelLocalPush(int id)
    {
        VCPlugin.CancelLocalPush(id);
    }
}
