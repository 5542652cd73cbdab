using UnityEngine;

/// <summary>
/// The novel's slide-out menu. Like ChatMenuDialog, it snaps back to the tween's start to hide.
/// </summary>
public class NovelMenuDialog : MonoBehaviour
{
    private static NovelMenuDialog _Instance;

    [SerializeField]
    BoxCollider _collider;
    [SerializeField]
    TweenPosition _Tween;
    [SerializeField]
    GameObject _panel;

    public static NovelMenuDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<NovelMenuDialog>();
        }

        return _Instance;
    }

    void Start()
    {
        HideSoon();
    }

    public void DiActive()
    {
        HideSoon();
        _collider.enabled = false;
    }

    public void Active()
    {
        _collider.enabled = true;
    }

    public void HideSoon()
    {
        _panel.transform.localPosition = _Tween.from;
    }
}
