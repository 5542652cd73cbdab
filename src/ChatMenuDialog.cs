/*
 * Slide-in menu panel for the chat screen, driven by a TweenPosition and a four-state status
 * (hide, showing, show, hiding). Toggle starts a show or hide coroutine only from a settled state,
 * so taps during a slide are ignored. Showing takes the current PlaySetting from StoryHandler, and
 * hiding or destroying the menu saves it. The BGM and finish buttons act only while the menu is
 * fully shown, and both slide it closed afterwards.
 */
using System.Collections;
using ScriptEngine;
using UnityEngine;

public class ChatMenuDialog : MonoBehaviour
{
    /// <summary>
    /// Cached by Singleton after the first FindObjectOfType lookup.
    /// </summary>
    private static ChatMenuDialog _Instance;

    [SerializeField]
    BoxCollider _collider;
    [SerializeField]
    TweenPosition _Tween;
    [SerializeField]
    GameObject _panel;

    /// <summary>
    /// Each button has a sprite for on and a sprite for off. Switch only changes
    /// MyButton.normalSprite.
    /// </summary>
    [System.Serializable]
    public struct ToggleButton
    {
        public string SpriteOn;
        public string SpriteOff;
        public UIButton MyButton;

        public void Switch(bool onOff)
        {
            if (onOff)
            {
                MyButton.normalSprite = SpriteOn;
            }
            else
            {
                MyButton.normalSprite = SpriteOff;
            }
        }
    }
    [SerializeField]
    private ToggleButton _BgmToggleButton;

    /// <summary>
    /// hide and show are the settled states. showing and hiding last for one tween duration.
    /// </summary>
    private enum status
    {
        hide,
        hiding,
        showing,
        show
    }
    private status _Status;

    private bool _toggle_bgm;

    /// <summary>
    ///  ダイアログ設定
    /// </summary>
    PlaySetting _Option;

    /// <summary>
    /// Looks the component up in the scene the first time it is asked for, then returns the cached
    /// one.
    /// </summary>
    public static ChatMenuDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<ChatMenuDialog>();
        }

        return _Instance;
    }

    // Use this for initialization
    void Start()
    {
        // The menu starts closed, with the panel at the tween's start position.
        HideSoon();
    }

    void OnDestroy()
    {
        // _Option stays null until the menu has been shown once, so this skips saving if it never
        // opened.
        if (_Option != null)
        {
            _Option.Save();
        }
    }

    /// <summary>
    /// Closes instantly and disables the collider so the menu can't be tapped.
    /// </summary>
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
        // Snaps the panel to the tween's start position without animating.
        _panel.transform.localPosition = _Tween.from;
        _Status = status.hide;
    }

    public void Toggle()
    {
        if (_Status == status.show)
        {
            StartCoroutine(Hiding());
        }
        else if (_Status == status.hide)
        {
            StartCoroutine(Showing());
        }
    }

    IEnumerator Hiding()
    {
        // Guard against a second start: the coroutine runs only from show.
        if (_Status != status.show)
        {
            yield break;
        }

        // Settings are saved on every close, so a BGM change persists.
        if (_Option != null)
        {
            _Option.Save();
        }

        _Status = status.hiding;
        _Tween.PlayReverse();
        // Status moves back to hide only after the reverse tween has had its full duration.
        yield return new WaitForSeconds(_Tween.duration);
        _Status = status.hide;
    }

    IEnumerator Showing()
    {
        if (_Status != status.hide)
        {
            yield break;
        }

        // Re-reads the settings each time the menu opens, then updates the BGM button to match
        // them.
        _Option = StoryHandler.Singleton().Setting;
        SetBGMButton();

        _Status = status.showing;
        _Tween.PlayForward();
        yield return new WaitForSeconds(_Tween.duration);
        _Status = status.show;
    }

    public void Toggle_BGM()
    {
        // Requiring show also guarantees that _Option was set by Showing.
        if (_Status != status.show)
        {
            return;
        }

        if (_Option.BgmOnOFf)
        {
            _Option.BgmOnOFf = false;
        }
        else
        {
            _Option.BgmOnOFf = true;
        }

        // The new BGM state is pushed to the story engine at once, and the button sprite is
        // updated after that.
        StoryHandler.Singleton().Site2Engine.OnSetNovelBgm(_Option.BgmOnOFf);

        SetBGMButton();
        StartCoroutine(Hiding());
    }

    private void SetBGMButton()
    {
        _BgmToggleButton.Switch(_Option.BgmOnOFf);
    }

    public void Button_Finish()
    {
        if (_Status != status.show)
        {
            return;
        }

        // Opens the finish dialog, then slides this menu closed.
        NFinishDialog.Singleton().Show();

        StartCoroutine(Hiding());
    }
}
