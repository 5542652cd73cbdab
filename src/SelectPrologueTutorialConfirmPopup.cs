/*
 * Drives a confirmation popup for a chosen prologue tutorial. ShowPopup stores the title id and
 * the two DTOs, then SetPopup loads the thumbnail, fills the title and button labels and binds
 * both buttons. The back button only closes this confirm popup. The OK button starts a coroutine
 * that marks the tutorial as in use, records tracking and a log entry, stores session flags, and
 * loads the story scene. Only after the scene load does it close this popup and the selection
 * panel. ShowPopup must run before any tap, since the bindings read the stored fields.
 */
using static MasterDao;
using System.Collections;
using System;
using UnityEngine;

public class SelectPrologueTutorialConfirmPopup : MonoBehaviour
{
    [SerializeField]
    private Transform thumbnail;
    [SerializeField]
    private Transform titleLabel;
    [SerializeField]
    private Transform backButton;
    [SerializeField]
    private Transform okButton;

    /// <summary>
    /// Set by ShowPopup; SetPopup reads all three, and titleId and layoutDto are also copied into
    /// the OK delegate's parameters.
    /// </summary>
    private int titleId;
    private MTitleLayoutDto layoutDto;
    private TutorialTitleListDto tutorialDto;

    public void ShowPopup(int id, MTitleLayoutDto mTitleLayoutDto, TutorialTitleListDto tutorialTitleListDto)
    {
        titleId = id;
        layoutDto = mTitleLayoutDto;
        tutorialDto = tutorialTitleListDto;
        SetPopup();
    }

    private void SetPopup()
    {
        //プロローグビュー
        thumbnail.gameObject.AddComponent<LazyLoadTexture>().SetUrl(tutorialDto.ThumbnailFileName, delegate (Texture2D texture)
        {
            // Runs when the texture arrives: it hides the spinner, shows the texture, then enables
            // the fade-in tween.
            thumbnail.Find("LoadingIcon").gameObject.SetActive(false);
            thumbnail.GetComponent<UITexture>().mainTexture = texture;
            thumbnail.GetComponent<TweenAlpha>().enabled = true;
        });

        //タイトル
        titleLabel.GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(titleId).Name;

        //ボタン
        backButton.Find("Label").GetComponent<UILabel>().text = Message.TutorialMessage32;
        okButton.Find("Label").GetComponent<UILabel>().text = Message.TutorialMessage33;

        //ボタン戻る
        var eventDelegate = new EventDelegate(this, "OnTapBackButton");
        // EventDelegate.Set replaces the existing onClick list, so calling ShowPopup again does
        // not stack handlers.
        EventDelegate.Set(backButton.GetComponent<UIEventTrigger>().onClick, eventDelegate);

        //ボタンOK
        var okButtonEventDelegate = new EventDelegate(this, "OnTapOkButton");
        // Parameter slots follow OnTapOkButton's signature order (int, then MTitleLayoutDto) and
        // hold the values present at setup time.
        okButtonEventDelegate.parameters[0].value = titleId;
        okButtonEventDelegate.parameters[1].value = layoutDto;
        EventDelegate.Set(okButton.GetComponent<UIEventTrigger>().onClick, okButtonEventDelegate);
    }

    //OKボタンがおされたらチュートリアルを起動する
    public void OnTapOkButton(int titleId, MTitleLayoutDto dto)
    {
        StartCoroutine(StartPrologue(titleId, dto));
    }

    public void OnTapBackButton()
    {
        ClosePopup();
    }

    /// <summary>
    /// Each yield return waits for its coroutine, so the tutorial state is updated before tracking
    /// and the scene has loaded before the popups close.
    /// </summary>
    private IEnumerator StartPrologue(int titleId, MTitleLayoutDto dto)
    {
        //チュートリアル起動
        yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.FirstLaunchApp, true, 0));

        //イベント計測
        AdjustSettings.TrackEventTutorialPrologue(titleId);

        //チュートリアルが開始状態のログを送信する
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "SelectPrologueTutorial", "",
            "|status=初回プロローグ再生|storyId=" + dto.File));

        //ストーリー画面へ遷移する
        SessionData.Set(SessionDataKey.PROLOGUE_TUTORIAL_FLAG, true);
        // Convert.ToInt32 throws on a non-numeric File string, which would stop the coroutine
        // before the scene load.
        SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(dto.File));
        yield return StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

        ClosePopup();

        //選択画面を閉じる
        SelectPrologueTutorialPanel.ClosePopup();
    }

    public void ClosePopup()
    {
        // The panel owns this popup's closing.
        SelectPrologueTutorialPanel.CloseConfirmPopup();
    }
}
