/*
 * A scene singleton panel: Awake wires the close button and hides the panel, Show fills the label
 * and opens it, OnTapClose closes it, and _isShowing tracks which of these ran last for IsShowing.
 */
using UnityEngine;

/// <summary>
/// Shows the love score against the branch score. Nothing shows without a score
/// (int.MinValue); the close button hides it.
/// </summary>
public class NLoveDialog : MonoBehaviour
{
    private static NLoveDialog _Instance;

    [SerializeField]
    GameObject _panel;
    [SerializeField]
    UILabel _ScoreLabel;
    [SerializeField]
    UIButton _CloseButton;

    bool _isShowing = false;

    /// <summary>
    /// Finds the instance in the scene on the first call and caches it; returns null while no
    /// NLoveDialog exists.
    /// </summary>
    public static NLoveDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<NLoveDialog>();
        }
        return _Instance;
    }

    void Awake()
    {
        EventDelegate.Add(_CloseButton.onClick, OnTapClose);
        _panel.SetActive(false);
    }

    public void Show(int score, int branchScore)
    {
        // For example, Show(12, 20) shows "12 / 20".
        if (score == int.MinValue)
        {
            return;
        }
        _ScoreLabel.text = score + " / " + branchScore;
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
