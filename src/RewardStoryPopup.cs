/*
 * Offers a rewarded video that unlocks an exchange item, then records the reward and starts a
 * story. ShowPopupRewardReleaseItemTypeStory stores the request and picks a display mode. ShowTask
 * then fetches the item name, registers IronSourceManager callbacks and shows the matching
 * container. The callbacks only set rewardStatus, and Update acts on it in a later frame. When the
 * video closes, Update registers the reward and starts the story; when it fails, Update closes the
 * popup with an error message. OnPlayRewardButton is the step that actually requests the video.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardStoryPopup : MonoBehaviour
{
    /// <summary>
    /// PLAY shows mPlayRewardContainer with the item name; NOMOVIE shows mMessageContainer with a
    /// no-video message.
    /// </summary>
    public enum DISPLAY_MODE
    {
        PLAY,
        NOMOVIE
    }

    [SerializeField]
    private GameObject backGroundObject; //背景
    [SerializeField]
    private GameObject mPlayRewardContainer; //動画再生を促すポップアップ
    [SerializeField]
    private GameObject mMessageContainer; //「再生できません」とメッセージを出すポップアップ
    [SerializeField]
    private GameObject mPlayRewardButton; //広告動画再生ボタン
    private const string PARAM_KEY_NAME_EXCHANGE_ITEM_ID = "m_exchange_item_id"; //報酬アイテムを報酬開放アイテム

    /// <summary>
    /// Filled from the exchange-item API response and inserted into the PLAY message.
    /// </summary>
    private string mItemName = "";

    private RewardStoryPopup.DISPLAY_MODE mDisplayMode;

    private const int FLAG_OFF = 0;
    private const int FLAG_ON = 1;
    private int mRewardEnablePlayFlag;
    private int mRewardPlayType;
    /// <summary>
    /// After registration, RegistRewardStory starts the scenario only when this is FLAG_ON.
    /// </summary>
    private int mPlayFlag;
    private int mRouletteId;
    private int mExchangeItemId;
    private int mScenarioId;
    /// <summary>
    /// Written by the IronSourceManager callbacks and reset to NONE by Update once handled, so each
    /// status is acted on once.
    /// </summary>
    private IronSourceManager.REWARD_STATUS rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
    private ScriptEngine.PlaySetting.E_PlayMode storyPlayMode = ScriptEngine.PlaySetting.E_PlayMode.normal;
    private bool loadSuceeseFlag;
    /// <summary>
    /// Set on video failure; the block at the end of Update handles it in the same frame.
    /// </summary>
    private bool loadErrorFlag;

    public const int REWARD_TYPE_ROULETTE = 1; //ルーレット
    public const int REWARD_TYPE_STORY_CHAPTER = 2; //ストーリー
    public const int REWARD_TYPE_CHAPTER = 3; //チャプター
    public const int REWARD_PLAY_FLAG_START = 0; //報酬付与処理開始
    public const int REWARD_PLAY_FLAG_END = 1; //報酬付与処理終了

    private void Awake()
    {
        this.mPlayRewardButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Yes;
        this.mPlayRewardContainer.transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
        this.mMessageContainer.transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Close;
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (this.rewardStatus != IronSourceManager.REWARD_STATUS.NONE)
        {
            switch (this.rewardStatus)
            {
                case IronSourceManager.REWARD_STATUS.CLOSED:
                    this.rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
                    //動画切断フラグ
                    this.mPlayFlag = FLAG_ON;
                    // The CLOSED path always sets mPlayFlag to FLAG_ON first, so the story follows
                    // registration whatever playFlag was passed in.
                    this.RewardRegist();
                    AdjustSettings.TrackEventReward();
                    break;
                case IronSourceManager.REWARD_STATUS.FAILED:
                    this.rewardStatus = IronSourceManager.REWARD_STATUS.NONE;
                    this.loadErrorFlag = true;
                    this.OnCloseButton();
                    break;
            }
        }

        if (this.loadErrorFlag)
        {
            this.loadErrorFlag = false;
            // Hides the loading panel shown by OnPlayRewardButton and replaces the popup with a
            // no-video message.
            CommonWebRequest.GetLoadingPanel().Invisibul();
            CommonPopupManager.ClosePopup();
            CommonPopupManager.ShowSmallPopupMessage(Message.RewardVideoNoMassage, null);
        }
    }

    /// <summary>
    /// ゴホビポ表示（＋ストーリーアイテムタイプ用）
    /// </summary>
    /// <param name="exchangeItemId"></param>
    public void ShowPopupRewardReleaseItemTypeStory(int rewardEnablePlayFlag, int rewardPlayType, int playFlag, int exchangeItemId, int scenarioId = 0, ScriptEngine.PlaySetting.E_PlayMode playMode = ScriptEngine.PlaySetting.E_PlayMode.normal)
    {
        this.mRewardEnablePlayFlag = rewardEnablePlayFlag;
        this.mRewardPlayType = rewardPlayType;
        this.mPlayFlag = playFlag;
        this.mExchangeItemId = exchangeItemId;
        this.mScenarioId = scenarioId;
        this.storyPlayMode = playMode;

        //まずはリワードを再生可能な状態かどうか
        if (this.mRewardEnablePlayFlag == FLAG_ON)
        {
            //これに合わせてポップアップ
            this.mDisplayMode = DISPLAY_MODE.PLAY;
        }
        else
        {
            //リワード動画が再生できない場合
            this.mDisplayMode = DISPLAY_MODE.NOMOVIE;
        }
        StartCoroutine(this.ShowTask());
    }

    private IEnumerator ShowTask()
    {
        // SetDisplay needs mItemName, so the fetch must finish first. The callbacks are registered
        // before the play button becomes visible.
        yield return StartCoroutine(this.GetExchangeItemInfo());
        this.SetRewardCallback();
        this.SetDisplay();
    }

    public void SetRewardCallback()
    {
        IronSourceManager.Singleton().SetClosedCallback(() =>
        {
            this.rewardStatus = IronSourceManager.REWARD_STATUS.CLOSED;
        });
        IronSourceManager.Singleton().SetShowFailedCallback(() =>
        {
            this.rewardStatus = IronSourceManager.REWARD_STATUS.FAILED;
        });
    }

    /// <summary>
    /// 交換アイテム情報取得
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetExchangeItemInfo()
    {
        //交換アイテム情報のレスポンス
        string responseData = "";
        //交換アイテム情報取得API
        IDictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add(PARAM_KEY_NAME_EXCHANGE_ITEM_ID, this.mExchangeItemId);
        IEnumerator process = CommonWebRequest.Api("/api/get_exchange_item_api.php", sendDic, (string response) =>
        {
            responseData = response;
        }, true);

        //レスポンスが帰ってくるまで待機
        while (process.MoveNext())
        {
            // Each MoveNext advances the request one step per frame; values it yields are
            // discarded.
            yield return null;
        }

        // Expects the response to be a JSON object whose "item_name" is a string.
        IDictionary<string, object> dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        this.mItemName = (string)dic["item_name"];
    }
    //==================ポップアップ制御

    /// <summary>
    /// 表示制御
    /// </summary>
    private void SetDisplay()
    {
        // Both containers are hidden first, so only the one for the current mode ends up visible.
        this.mPlayRewardContainer.SetActive(false);
        this.mMessageContainer.SetActive(false);
        switch (this.mDisplayMode)
        {
            case DISPLAY_MODE.PLAY:
                this.mPlayRewardContainer.transform.Find("MessageLabel").GetComponent<UILabel>().text = String.Format(Message.RewardStoryPopupPlayInfo, this.mItemName);
                this.SetTweenVisible(this.mPlayRewardContainer);
                this.mPlayRewardContainer.SetActive(true);
                break;
            case DISPLAY_MODE.NOMOVIE:
                this.mMessageContainer.transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.RewardStoryPopupNoPlayMovie;
                this.SetTweenVisible(this.mMessageContainer);
                this.mMessageContainer.SetActive(true);
                break;
        }
    }

    public void OnPlayRewardButton()
    {
            //ローディングパネルだす
        CommonWebRequest.GetLoadingPanel().Visible(700);
        // The result comes back through the callbacks set in SetRewardCallback, not as a return
        // value.
        IronSourceManager.Singleton().TapShowReward(2, this.mExchangeItemId);
    }
    public void RewardRegist()
    {
        StartCoroutine(this.RegistRewardStory());
    }
    /// <summary>
    /// 登録
    /// </summary>
    /// <returns></returns>
    private IEnumerator RegistRewardStory()
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("reward_type", this.mRewardPlayType);
        // play_flag is always sent as FLAG_ON, independent of mPlayFlag.
        sendDic.Add("play_flag", FLAG_ON);
        sendDic.Add(PARAM_KEY_NAME_EXCHANGE_ITEM_ID, this.mExchangeItemId);

        // Waits for the reward to be recorded before deciding whether to start the story.
        yield return StartCoroutine(RewardPlayDao.PlayReward(sendDic));

        if (this.mPlayFlag == FLAG_ON)
        {
            this.backGroundObject.SetActive(false);
            this.mPlayRewardContainer.SetActive(false);
            this.StartStory(this.mScenarioId);
        }
    }

    private void StartStory(int scenarioId)
    {
        // Clears the story-detail and bookshelf open flags and closes this popup before setting
        // the story session values and loading StoryScene.
        this.InitBookshelfFlag();
        this.OnCloseButton();
        //ストーリーidをセット
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1);//ストーリーポップアップから起動した場合
        SessionData.Set(SessionDataKey.PLAY_MODE, this.storyPlayMode);//プレイモードのセッションをセット
        //ストーリー画面に移行
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    private void InitBookshelfFlag()
    {
        SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
    }

    //==================/ポップアップ制御


    private void SetTweenVisible(GameObject gameObject)
    {
        // Fades the container from transparent to opaque once over 0.3 seconds; each call adds a
        // new TweenAlpha component.
        TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0;
        tween.to = 1;
        tween.duration = 0.3f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
