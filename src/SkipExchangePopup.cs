using UnityEngine;

/// <summary>
/// The popup offering to skip the wait of a time-released chapter with points. Its texts and
/// buttons are filled by TimeReleasePopupController.ShowSkipExchanged, which finds the labels by
/// object name, so the label objects carry exactly these names.
/// </summary>
public class SkipExchangePopup : MonoBehaviour
{
    [SerializeField]
    private UILabel PopupTitleLabel;

    [SerializeField]
    private UILabel MessageLabel;

    [SerializeField]
    private UILabel CoutioinLabel;
}
