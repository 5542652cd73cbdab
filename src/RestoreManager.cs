/// <summary>
/// Ways of bringing a user back on a new device, as UserRestoreScene reads them.
/// </summary>
public class RestoreManager
{
    public enum RestoreType
    {
        /// <summary>
        /// By transfer ID and password (UserRestoreSceneController.RESTORE_TYPE_TRANSFER).
        /// </summary>
        Transfer = UserRestoreSceneController.RESTORE_TYPE_TRANSFER,
    }
}
