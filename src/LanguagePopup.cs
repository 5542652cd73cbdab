using System;
using UnityEngine;

/// <summary>
/// Lists the languages the app offers; tapping one makes it the current language and closes the
/// popup. MyPageSceneController asks for the translations on close when the language changed.
/// </summary>
public class LanguagePopup : MonoBehaviour
{
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UIGrid languageGrid;

    [SerializeField]
    private GameObject languageBase;

    /// <summary>
    /// 言語一覧の表示
    /// </summary>
    public void ShowLanguagePopup()
    {
        titleLabel.text = Message.Language;
        // Nothing is asked for unless a language other than the current one is picked.
        MyPageSceneController.changeDefaultLang = false;
        languageBase.SetActive(false);
        foreach (LanguageManager.LanguageCode code in Enum.GetValues(typeof(LanguageManager.LanguageCode)))
        {
            if (code == LanguageManager.LanguageCode.none)
            {
                continue;
            }
            GameObject button = NGUITools.AddChild(languageGrid.gameObject, languageBase);
            button.SetActive(true);
            button.name = code.ToString();
            button.transform.Find("Label").GetComponent<UILabel>().text = code == LanguageManager.LanguageCode.ja ? Message.LanguageJa : Message.LanguageEn;
            // The language in use is marked.
            button.transform.Find("Check").gameObject.SetActive(IsCurrent(code));
            EventDelegate eventDelegate = new EventDelegate(this, "OnTapLanguage");
            eventDelegate.parameters[0].value = code;
            button.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        languageGrid.Reposition();
    }

    /// <summary>
    /// 言語選択
    /// </summary>
    public void OnTapLanguage(LanguageManager.LanguageCode code)
    {
        if (!IsCurrent(code))
        {
            LanguageManager.currentLanguage = code;
            MyPageSceneController.changeDefaultLang = true;
        }
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Until one is picked, the language in use is the device's (the language_code the app sends at its start) where it
    /// is offered, else the game's own (ja).
    /// </summary>
    private static bool IsCurrent(LanguageManager.LanguageCode code)
    {
        LanguageManager.LanguageCode inUse = LanguageManager.currentLanguage;
        if (inUse == LanguageManager.LanguageCode.none && !Enum.TryParse(DeviceInfo.Language, out inUse))
        {
            inUse = LanguageManager.LanguageCode.ja;
        }
        return code == inUse;
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
