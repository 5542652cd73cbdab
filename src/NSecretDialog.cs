using UnityEngine;

/// <summary>
/// Shows how many clears the secret story needs: cleared / needed. Nothing shows when no secret
/// is set (0); the close button hides it.
/// </summary>
public class NSecretDialog : MonoBehaviour
{
    private static NSecretDialog _Instance;

    [SerializeField]
    GameObject _panel;
    [SerializeField]
    UILabel _CountLabel;
    [SerializeField]
    UIButton _CloseButton;

    bool _isShowing = false;

    public static NSecretDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<NSecretDialog>();
        }
        return _Instance;
    }

    void Awake()
    {
        EventDelegate.Add(_CloseButton.onClick, OnTapClose);
        _panel.SetActive(false);
    }

    public void Show(int clearNumber, int secretNumber)
    {
        if (secretNumber <= 0)
        {
            return;
        }
        _CountLabel.text = clearNumber + " / " + secretNumber;
        _panel.SetActive(true);
        _isShowing = true;
    }

    public bool IsShowing()
    {
        return _isShowing;
    }

    public void OnTapClose()
    {
        _panel.SetActive(false);
        _isShowing = false;
    }
}
