/*
 * Provides a draggable debug overlay that persists across scene loads. It toggles a background
 * with five sub-panels. While the overlay is open, it rebuilds one text label every frame from
 * device details, session values or stored data, depending on the selected mode. Button handlers
 * show one sub-panel at a time, load scenes, wipe stored data and quit, send debug API requests
 * through a coroutine, and schedule or cancel local push notifications under fixed ids.
 * OnMouseDown and OnMouseUp only flip a flag, which Update turns into an IDLE/DRAGGING state
 * machine that moves the object under the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

/// <summary>
/// テスト用パネル
/// </summary>
public class DebugPanel : MonoBehaviour
{
    // 背景画像
    [SerializeField]
    private GameObject background;

    // ラベルPanel
    [SerializeField]
    private GameObject LabelPanel;
    
    // ローカルプッシュPanel
    [SerializeField]
    private GameObject LocalPanel;

    // シーン遷移画面Panel
    [SerializeField]
    private GameObject ScenePanel;

    // 便利機能
    [SerializeField]
    private GameObject AddItemPanel;
    
    // 切り替えPanel
    [SerializeField]
    private GameObject SwitchPanel;
	
    // シーン遷移ボタン
    [SerializeField]
    private GameObject SceneButtonBase;
	
    // 端末情報画面
    [SerializeField]
    private UILabel deviceInfo;

    // スクロールレンダラー
    [SerializeField]
    private UIScrollView ScrollView;

    /// <summary> 長押し移動中か </summary>
    private bool isDrag;

    /// <summary> シーン遷移ボタンのタップ判定 </summary>
    private bool isSceneTap;

    /// <summary> 遷移シーンのオブジェクトの数 </summary>
    private int heightsixe;

    /// <summary> 現在のPanel開閉 </summary>
    private bool isDebugOpen;

    /// <summary> テスト用パネル切り替え </summary>
    private int DebugType;
    /// <summary> ドラッグのSTEP状態 </summary>
    private enum STEP : int
    {
        /// <summary> デフォルト </summary>
        NONE = -1,
        /// <summary> タップ中 </summary>
        IDLE = 0,
        /// <summary> ドラッグ中 </summary>
        DRAGGING = 1,
    }
    
    /// <summary> ストーリー一覧 </summary>
    public static List<string> storyList = new List<string>();
    
    /// <summary>
    /// The current drag state starts at IDLE, so the first frames only watch isDrag for a press.
    /// </summary>
    private STEP step = STEP.IDLE;
    /// <summary>
    /// Holds a pending transition. Update applies it and resets it to NONE, so each state change is
    /// handled exactly once.
    /// </summary>
    private STEP stepNext = STEP.NONE;

    /// <summary>
    /// Screen-space position of the object captured when a drag begins. Its z, the depth from the
    /// camera, is reused by doDragging so the cursor is projected back at the same depth.
    /// </summary>
    private Vector3 screenPoint;

    /// <summary>
    /// World-space gap between the object and the cursor at drag start. It is added back every
    /// frame so the object keeps its grip point instead of snapping its centre to the cursor.
    /// </summary>
    private Vector3 offset;

    /// <summary>
    /// 開始時に実行
    /// </summary>
    void Awake()
    {
        // Keeps this object alive when scenes change. The open state, the selected mode and any
        // scene buttons already built therefore survive the loads this panel triggers.
        DontDestroyOnLoad(this);
        transform.localScale = new Vector3(0.0025f, 0.0025f, 1);

    }

    /// <summary>
    /// 開始時に実行
    /// </summary>
    void Start()
    {
        // Every panel starts hidden, which matches isDebugOpen starting false, so the overlay
        // begins closed.
        background.SetActive(false);
        LabelPanel.SetActive(false);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        // ステータスに応じた処理
        switch (step)
        {
            // デフォルト
            case STEP.IDLE:
                // A press recorded by OnMouseDown becomes a transition to DRAGGING. The move
                // itself happens further down in this same frame.
                if (isDrag)
                {
                    stepNext = STEP.DRAGGING;
                }
                break;

            // ドラックしている時
            case STEP.DRAGGING:
                // Releasing the mouse queues the return to IDLE, which stops doDragging from
                // running.
                if (!isDrag)
                {
                    stepNext = STEP.IDLE;
                }
                break;
        }

        // ステータス切り替え
        while (stepNext != STEP.NONE)
        {
            // Applies the queued state and clears the queue. Entering DRAGGING calls beginDragging
            // once here, so offset is set before doDragging runs later in the same frame.
            step = stepNext;
            stepNext = STEP.NONE;

            switch (step)
            {
                case STEP.IDLE:
                    Debug.Log("end drag" + name);
                    //ドラッグ終了
                    break;
                case STEP.DRAGGING:
                    Debug.Log("start drag" + name);
                    //ドラッグ開始
                    beginDragging();
                    break;
            }
        }

        // ステータスに応じた処理
        switch (step)
        {
            // ドラックしている時
            case STEP.DRAGGING:
                // Runs every frame while dragging, including the frame the drag began.
                doDragging();
                break;
        }

        // デバック画面が開いている場合
        if (isDebugOpen)
        {
            // 文字の表示
            List<string> deviceLabel = new List<string>();

            // DebugType selects which lines to build. Its default of 0 matches no case, which
            // would leave the list empty and the label blank, but TapDebugButton sets DEVIVEINFO
            // whenever it opens the overlay.
            switch (DebugType)
            {
                // 端末情報
                case (int)DebugOpenType.DEVIVEINFO:
                    // UID is read from permanent data and passed through EncryptUtility.Decode
                    // before display. Every entry ends in "\n" and the join loop below adds
                    // another, so lines appear separated by a blank line.
                    deviceLabel.Add("UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) + "\n");
                    deviceLabel.Add("F-name : " + UserDao.FirstName + "\n");
                    deviceLabel.Add("L-name : " + UserDao.LastName + "\n");
                    deviceLabel.Add("Point : " + UserDao.TotalPoint + "\n");
                    deviceLabel.Add("AppliVer. : " + VCPlugin.GetAppliVersion(false) + "\n");
                    deviceLabel.Add("Model : " + VCPlugin.GetModel(false) + "\n");
                    deviceLabel.Add("OSVersion : " + VCPlugin.GetOSVersion(false) + "\n");
                    deviceLabel.Add("Carrier : " + VCPlugin.GetNetworkCarrier(false) + "\n");
                    deviceLabel.Add("PlatformID : " + VCPlugin.GetPlatformID() + "\n");
                    deviceLabel.Add("SaveFileSize : " + DeviceInfo.GetDeviceSaveMaterialSize(VCPlugin.GetPersistentDataPath()) + "\n");
                    deviceLabel.Add("Time : " + DeviceInfo.DeviceTime + "\n");
                    deviceLabel.Add("ConnectType : " + DeviceInfo.ConnectType + "\n");
                    deviceLabel.Add("DataPath : " + VCPlugin.GetPersistentDataPath() + "\n");
                    deviceLabel.Add("PushToken : " + VCPlugin.GetPushToken(false) + "\n");
                    deviceLabel.Add("TimeZone : " + VCPlugin.GetTimeZone(false) + "\n");
                    deviceLabel.Add("Country : " + DeviceInfo.Country + "\n");
                    deviceLabel.Add("Language : " + DeviceInfo.Language + "\n");
                    deviceLabel.Add("Push : " + DeviceInfo.PushNotificationSettings.ToString() + "\n");
                    deviceLabel.Add("VdaqVID : " + VCPlugin.GetVdaqVID(false) + "\n");
                    deviceLabel.Add("OldVID : " + VCPlugin.GetOldVID(false) + "\n");
                    break;

                // セッション
                case (int)DebugOpenType.SESSION:
                    // Each session value is read with the type it is stored as. SceneName values
                    // are turned into their enum names with ToString.
                    deviceLabel.Add("TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "\n");
                    deviceLabel.Add("SCRIPT_ID : " + SessionData.Get<int>(SessionDataKey.SCRIPT_ID) + "\n");
                    deviceLabel.Add("SCORE : " + SessionData.Get<int>(SessionDataKey.SCORE) + "\n");
                    deviceLabel.Add("BRANCH_SCORE : " + SessionData.Get<int>(SessionDataKey.BRANCH_SCORE) + "\n");
                    deviceLabel.Add("GSTORY_ID : " + SessionData.Get<int>(SessionDataKey.GSTORY_ID) + "\n");
                    deviceLabel.Add("CHAPTER_ID : " + SessionData.Get<int>(SessionDataKey.CHAPTER_ID) + "\n");
                    deviceLabel.Add("TITLE_SCENE_TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) + "\n");
                    deviceLabel.Add("SHOP_POPUP_TAB : " + SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB) + "\n");
                    deviceLabel.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
                    deviceLabel.Add("REVIEW_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.REVIEW_POPUP_FLAG) + "\n");
                    deviceLabel.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
                    deviceLabel.Add("NEXT_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.NEXT_POPUP_FLAG) + "\n");
                    deviceLabel.Add("GSTORY_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.GSTORY_POPUP_FLAG) + "\n");
                    deviceLabel.Add("NEXT_CHAPTER_PLAY_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_PLAY_POPUP_FLAG) + "\n");
                    deviceLabel.Add("RETURN_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString() + "\n");
                    deviceLabel.Add("NEXT_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME).ToString() + "\n");
                    deviceLabel.Add("MOVIE_URL : " + SessionData.Get<string>(SessionDataKey.MOVIE_URL) + "\n");
                    deviceLabel.Add("MOVIE_RETURN_SCENE : " + SessionData.Get<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE).ToString() + "\n");
                    break;

                // 保存データ
                case (int)DebugOpenType.PREFS:
                    // Values in this mode come straight from VCPermanentData by key, with only UID
                    // decoded, as in the device view.
                    deviceLabel.Add("UID : " + EncryptUtility.Decode(VCPermanentData.GetData(VCPermanentData.KEY.UID)) + "\n");
                    deviceLabel.Add("INSTALL_TOKEN : " + VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN) + "\n");
                    deviceLabel.Add("PRIVATE_CODE : " + VCPermanentData.GetData(VCPermanentData.KEY.PRIVATE_CODE) + "\n");
                    deviceLabel.Add("AES_KEY : " + VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY) + "\n");
                    deviceLabel.Add("BOOKSHELF_SELECT_TAB : " + VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
                    deviceLabel.Add("POLICY_VERSION : " + VCPermanentData.GetData("POLICY_VERSION") + "\n");
                    deviceLabel.Add("BIRTHDAY_CAUTION_POPUP_FLAG : " + VCPermanentData.GetData("BIRTHDAY_CAUTION_POPUP_FLAG") + "\n");
                    deviceLabel.Add("RECCOMEND_DATA : " + VCPermanentData.GetData("RECCOMEND_DATA") + "\n");
                    deviceLabel.Add("RECCOMEND_NOT_BUY_DATA : " + VCPermanentData.GetData("RECCOMEND_NOT_BUY_DATA") + "\n");
                    deviceLabel.Add("TITLE_SEARCH_WORD : " + VCPermanentData.GetData("TITLE_SEARCH_WORD") + "\n");
                    deviceLabel.Add("STORY_CLEAR_COUNT : " + VCPermanentData.GetData("STORY_CLEAR_COUNT") + "\n");
                    deviceLabel.Add("NEW_DISPLAY_NEWS : " + VCPermanentData.GetData("NEW_DISPLAY_NEWS") + "\n");
                    deviceLabel.Add("NEW_DISPLAY_ENQUETE : " + VCPermanentData.GetData("NEW_DISPLAY_ENQUETE") + "\n");
                    deviceLabel.Add("BULK_DOWNLOAD_DATA : " + VCPermanentData.GetData("BULK_DOWNLOAD_DATA") + "\n");
                    deviceLabel.Add("SUBSCRIPTION_MONTH_CHECK : " + VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK") + "\n");
                    deviceLabel.Add("NEW_SUBSCRIPTION_MONTH_CHECK : " + VCPermanentData.GetData("NEW_SUBSCRIPTION_MONTH_CHECK") + "\n");
                    deviceLabel.Add("FIRST_PURCHASED_FLAG : " + VCPermanentData.GetData("FIRST_PURCHASED_FLAG") + "\n");
                    deviceLabel.Add("FIRST_PURCHASED_SUBSCRIBE_FLAG : " + VCPermanentData.GetData("FIRST_PURCHASED_SUBSCRIBE_FLAG") + "\n");
                    deviceLabel.Add("BOOKSHELF_SELECT_TAB : " + VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
                    // Startup popup entries are listed only when HomeDao has a dao and it returns
                    // a list; otherwise they are skipped. For StartupPopupId 5, the key
                    // "STARTUP_POPUP_DATA_5" is both the printed name and the lookup key.
                    if (HomeDao.MStartupPopupDao != null)
                    {
                        IList<MStartupPopupDto> dtoList = HomeDao.MStartupPopupDao.GetDtoList();
                        if (dtoList != null)
                        {
                            foreach (MStartupPopupDto item in dtoList)
                            {
                                deviceLabel.Add(string.Format("STARTUP_POPUP_DATA_{0}", item.StartupPopupId) + " : " + VCPermanentData.GetData(string.Format("STARTUP_POPUP_DATA_{0}", item.StartupPopupId)) + "\n");
                            }
                        }
                    }
                    deviceLabel.Add("PREFS_SAVE_JSON_FILE_REMAKE_FLAG : " + VCPermanentData.GetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG") + "\n");
                    break;
            }

            // The text is rebuilt from empty on every frame while open, so shown values follow
            // live changes. The cost is string concatenation for every line each frame.
            deviceInfo.text = "";

            foreach (string label in deviceLabel)
            {
                deviceInfo.text = deviceInfo.text + label;
                deviceInfo.text = deviceInfo.text + "\n";
            }
        }

    }

    /// <summary>
    /// ドラッグ開始
    /// </summary>
    private void beginDragging()
    {
        // スクリーン座標から画面座標へ変換
        screenPoint = Camera.main.WorldToScreenPoint(this.transform.position);

        // For example, if the object is at world x 1.0 and the cursor projects to x 0.8, offset is
        // 0.2. doDragging then places the object 0.2 to the right of the cursor.
        offset = transform.position - Camera.main.ScreenToWorldPoint(
             new Vector3(Input.mousePosition.x,
             Input.mousePosition.y, screenPoint.z));
    }

    /// <summary>
    /// ドラッグ
    /// </summary>
    private void doDragging()
    {
        // スクリーン座標から画面座標へ変換
        Vector3 cursorScreenPoint = new Vector3(Input.mousePosition.x,
            Input.mousePosition.y, screenPoint.z);

        // 画面座標からワールド座標へ変換し
        // スタート位置から現在位置分を加算する
        Vector3 cursorPosition = Camera.main.ScreenToWorldPoint(cursorScreenPoint) + offset;

        // ドラッグしているオブジェクトを移動
        transform.position = cursorPosition;
    }

    /// <summary>
    ///オブジェクト上でボタンを押下処理
    /// </summary>
    public void OnMouseDown()
    {
        // Unity calls this only when the pointer goes down on this object's collider. It only sets
        // the flag; the state change happens in the next Update.
        isDrag = true;
    }

    /// <summary>
    /// オブジェクト上でボタンが離された時
    /// </summary>
    public void OnMouseUp()
    {
        isDrag = false;
    }
	
    /// <summary>
    /// シーンボタンの作成
    /// </summary>
    private void CreateScene()
    {
        // Buttons are laid out 50 units apart, starting at y 188 (then 138, 88 and so on).
        // SceneConnectScene is skipped before the increment, so no gap is left where it would be.
        heightsixe = 0;
        foreach (SceneName sceneName in System.Enum.GetValues(typeof(SceneName)))
        {
            if (sceneName == SceneName.SceneConnectScene)
            {
                continue;
            }
            CreateSceneButton(sceneName, heightsixe);
            heightsixe += 50;
        }
        // Marks the buttons as built. Because the object persists, OnTapSceneChange never creates
        // them twice.
        isSceneTap = true;
    }
    
    /// <summary>
    /// シーンボタンの作成
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="height"></param>
    private void CreateSceneButton(SceneName sceneName, int height)
    {
        // シーンのボタン作成
        GameObject sceneButton = Instantiate(SceneButtonBase, ScenePanel.transform) as GameObject;
        // Names the instance after the scene so each cloned button can be told apart in the
        // hierarchy.
        sceneButton.name = "SceneButton_" + sceneName.ToString();
        sceneButton.transform.Find("SceneLabel").GetComponent<UILabel>().text = sceneName.ToString();
        // Every button shares x -86. y comes from the offset passed by CreateScene, so a button at
        // height 100 sits at y 88.
        sceneButton.transform.localPosition = new Vector3(-86, (188 - height), 0);
        sceneButton.SetActive(true);
        // The delegate finds its target method by the name "OnTapSceneButton". Its first parameter
        // is filled with this button's scene, so a tap passes that scene in, and renaming the
        // method would break the binding.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapSceneButton");
        eventDelegate.parameters[0].value = sceneName;
        sceneButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
    }

    /// <summary>
    /// シーンボタンをタップした時
    /// </summary>
    /// <param name="scene"></param>
    public void OnTapSceneButton(SceneName scene)
    {
        // The load coroutine runs on this persistent object, so it is not cut off when the old
        // scene unloads.
        StartCoroutine(CommonSceneManager.LoadScene(scene));
    }
    
    /// <summary>
    /// Debugボタンをタップした時
    /// </summary>
    public void TapDebugButton()
    {
        // The scroll list snaps back to its start on every open and close.
        ScrollView.GetComponentInChildren<UIScrollView>().ResetPosition();
        // Debug画面が開いていない場合
        if (!isDebugOpen)
        {
            // Opening shows the background with only the label panel active and resets the mode to
            // device info, whatever was selected before.
            background.SetActive(true);
            ScenePanel.SetActive(false);
            LocalPanel.SetActive(false);
            AddItemPanel.SetActive(false);
            SwitchPanel.SetActive(false);
            isDebugOpen = true;
            LabelPanel.SetActive(true);
            DebugType = (int)DebugOpenType.DEVIVEINFO;

            // 開いた際にプレイ中の画面でしか使えない機能を無効化する
            background.transform.Find("AddItem").GetComponent<UISprite>().color = Color.gray;
            // Disabling the BoxCollider is what stops taps on this button; the grey colour is only
            // a visual cue.
            background.transform.Find("AddItem").GetComponent<BoxCollider>().enabled = false;

            // 開いた際にプレイ中の画面でしか使えない機能を無効化する
            background.transform.Find("SwitchUserInfo").GetComponent<UISprite>().color = Color.gray;
            background.transform.Find("SwitchUserInfo").GetComponent<BoxCollider>().enabled = false;
        }
        // Debug画面が開いてる場合
        else
        {
            // ゲームを開いた際に、そのゲームのストーリー一覧を保持しておく
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != SceneName.PlayScene.ToString() && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != SceneName.PlaySceneChatMode.ToString())
            {
                // Outside PlayScene and PlaySceneChatMode, closing replaces storyList with a new
                // empty list. Inside those scenes the list is kept.
                storyList = new List<string>();
            }
            // Debug画面を閉じる
            background.SetActive(false);
            // Closing hides only the background and clears the flag. Clearing the flag stops
            // Update from rebuilding the label.
            isDebugOpen = false;
        }
    }
	
    /// <summary>
    ///Debug Panel端末情報ボタンをタップした時
    /// </summary>
    public void OnTapDeviceinfo()
    {
        // Each tab handler activates one sub-panel and deactivates the other four, so only one is
        // visible at a time.
        LabelPanel.SetActive(true);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
        DebugType = (int)DebugOpenType.DEVIVEINFO;
    }

    /// <summary>
    ///Debug Panel全リセットボタンをタップした時
    /// </summary>
    public void OnTapAllRest()
    {
        // PlayerPrefs全削除
        PlayerPrefs.DeleteAll();
        // 端末に存在するファイル削除(あれば違うインストールトークンで保存されたシナリオファイル)
        FileUtility.AllDeleteDirectory();
        // 端末に存在するファイル削除
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        // アプリ版なのであれば、ショートカットの保存を解除する
        ShortCutStoryHelper.RemoveStory();
        // アプリを終了させる
        Application.Quit();
    }
	
    /// <summary>
    ///Debug Panelプレファンスリセットボタンをタップした時
    /// </summary>
    public void OnTapPrefsRest()
    {
        // Clears PlayerPrefs and the stored shortcut but leaves files on disk, then quits.
        PlayerPrefs.DeleteAll();
        ShortCutStoryHelper.RemoveStory();
        Application.Quit();
    }

    /// <summary>
    ///Debug Panelファイルリセットボタンをタップした時
    /// </summary>
    public void OnTapFileRest()
    {
        // 端末に存在するファイル削除(あれば違うインストールトークンで保存されたシナリオファイル)
        FileUtility.AllDeleteDirectory();
        // 端末に存在するファイル削除
        FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
        // Deletes files but keeps PlayerPrefs, then quits.
        Application.Quit();
    }

    /// <summary>
    ///セッションボタンをタップした時
    /// </summary>
    public void OnTapSession()
    {
        // Only the mode changes here; the label shows session values from the next Update on.
        LabelPanel.SetActive(true);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
        DebugType = (int)DebugOpenType.SESSION;
    }

    /// <summary>
    ///セーブデータボタンをタップした時
    /// </summary>
    public void OnTapPrefs()
    {
        // Switches the label to the stored-data listing, which is rebuilt on the next frame.
        LabelPanel.SetActive(true);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
        DebugType = (int)DebugOpenType.PREFS;
    }

    /// <summary>
    ///便利ボタンをタップした時
    /// </summary>
    public void OnTapAddItem()
    {
        // Leaves DebugType unchanged, so returning with the label panel hidden keeps the last
        // mode.
        LabelPanel.SetActive(false);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(true);
        SwitchPanel.SetActive(false);
    }
	
    /// <summary>
    ///切り替えボタンをタップした時
    /// </summary>
    public void OnTapSwitch()
    {
        LabelPanel.SetActive(false);
        ScenePanel.SetActive(false);
        LocalPanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(true);

        // ボル子の場合
        if (UserDao.PlayerType == 2)
        {
            // PlayerType 2 counts as one mode and any other value as the other. The button for the
            // current mode is greyed and its collider disabled, while the opposite button is
            // enabled and shown in black.
            SwitchPanel.transform.Find("SwitchVolkoLabel").GetComponent<UILabel>().text = "<ボル子切替え>\n【いま】ボル子";
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<BoxCollider>().enabled = false;
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<BoxCollider>().enabled = true;
        }
        // 脈ありの場合
        else
        {
            SwitchPanel.transform.Find("SwitchVolkoLabel").GetComponent<UILabel>().text = "<ボル子切替え>\n【いま】脈あり子";
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchNotVolko").GetComponent<BoxCollider>().enabled = false;
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchVolko").GetComponent<BoxCollider>().enabled = true;
        }
        // 月額会員の場合
        if (UserDao.SubscriptionContinuedMonths > 0)
        {
            // Any positive SubscriptionContinuedMonths counts as subscribed; 0 or a negative value
            // shows the non-subscribed state.
            SwitchPanel.transform.Find("SwitchSubscriptionLabel").GetComponent<UILabel>().text = "<月額切替え>\n【いま】月額会員";
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<BoxCollider>().enabled = false;
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<BoxCollider>().enabled = true;
        }
        // 非月額会員の場合
        else
        {
            SwitchPanel.transform.Find("SwitchSubscriptionLabel").GetComponent<UILabel>().text = "<月額切替え>\n【いま】非月額会員";
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<UISprite>().color = Color.gray;
            SwitchPanel.transform.Find("SwitchNotSubscription").GetComponent<BoxCollider>().enabled = false;
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<UISprite>().color = Color.black;
            SwitchPanel.transform.Find("SwitchSubscription").GetComponent<BoxCollider>().enabled = true;
        }
    }
    
    /// <summary>
    /// テスト用APIリクエストのサブルーチン
    /// </summary>
    /// <param name="debugType"></param>
    /// <returns></returns>
    private IEnumerator SetDebugTask(int debugType)
    {
        // リクエストデータ
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        // テスト種別
        requestData.Add("debug_type", debugType);
        // レスポンス
        string responseData = "";
        // WebAPIリクエスト
        IEnumerator process = CommonWebRequest.Api("/test/debug_button_api.php", requestData, (string response) =>
        {
            // レスポンスを格納
            responseData = response;
        }, true, null);
        // Steps the request enumerator by hand, waiting one frame after each step. Anything the
        // request yields is ignored, and this coroutine ends when the request enumerator is
        // exhausted.
        while (process.MoveNext())
        {
            yield return null;
        }
    }

    /// <summary>
    /// ポイント追加ボタンをタップした時
    /// </summary>
    public void OnTapAddPoint()
    {
        // Sends ADD_POINT, which is 1, as the debug_type field.
        StartCoroutine(SetDebugTask((int)DebugConnectType.ADD_POINT));
    }

    /// <summary>
    /// ハート追加ボタンをタップした時
    /// </summary>
    public void OnTapAddHeart()
    {
        // Sends ADD_HEART, which is 2, as the debug_type field of the debug request.
        StartCoroutine(SetDebugTask((int)DebugConnectType.ADD_HEART));
    }
	
    /// <summary>
    /// Debug Panelボル子に切り替えるボタンをタップした時
    /// </summary>
    public void OnTapSwitchVolko()
    {
        // Writes player type 2 and loads the home scene. TapDebugButton toggles the overlay, so
        // calling it while open closes it.
        UserDao.playerType = 2;
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        TapDebugButton();
    }
	
    /// <summary>
    /// Debug Panel脈ありに切り替えるボタンをタップした時
    /// </summary>
    public void OnTapSwitchNotVolko()
    {
        // Writes player type 1, reloads the home scene, then toggles the overlay closed in the
        // same way.
        UserDao.playerType = 1;
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        TapDebugButton();
    }
	
    /// <summary>
    /// 月額会員に切り替えるボタンをタップした時
    /// </summary>
    public void OnTapSwitchSubscription()
    {
        // The API request and the TopScene load start in the same frame without waiting on each
        // other. Both coroutines run on this persistent object.
        StartCoroutine(SetDebugTask((int)DebugConnectType.SWITCH_SUBSCRIPTION));
        OnTapSceneTop();
        TapDebugButton();
    }

    /// <summary>
    /// 非月額会員に切り替えるボタンをタップした時
    /// </summary>
    public void OnTapSwitchNotSubscription()
    {
        // Sends SWITCH_NOT_SUBSCRIPTION, which is 4, and reloads the top scene while that request
        // runs.
        StartCoroutine(SetDebugTask((int)DebugConnectType.SWITCH_NOT_SUBSCRIPTION));
        OnTapSceneTop();
        TapDebugButton();
    }
	
    /// <summary>
    ///Debug Panelトップに切り替えるボタンをタップした時
    /// </summary>
    public void OnTapSceneTop()
    {
        // Goes through CommonSceneManager on this persistent object, which is also the route used
        // for the home and top scene reloads above.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
    }
	
    /// <summary>
    /// 画面遷移ボタンをタップした時
    /// </summary>
    public void OnTapSceneChange()
    {
        // Scene buttons are built only on the first visit to this tab.
        if (!isSceneTap)
        {
            CreateScene();
        }
        LabelPanel.SetActive(false);
        LocalPanel.SetActive(false);
        ScenePanel.SetActive(true);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
    }
		
    /// <summary>
    ///ローカルプッシュボタンをタップした時
    /// </summary>
    public void OnTapLocalPush()
    {
        // Schedules a test notification with id 99, which OnTapCancelLocalPush cancels. Its text
        // begins with the user's FirstName.
        LocalPushHelper.ReserveLocalPush(UserDao.FirstName + "さんへ\u300010秒ご：ローカルPUSHテストὉ6 Ὁ5 ✨", 10, 99);
        LabelPanel.SetActive(false);
        LocalPanel.SetActive(true);
        ScenePanel.SetActive(false);
        AddItemPanel.SetActive(false);
        SwitchPanel.SetActive(false);
    }

    /// <summary>
    ///ローカルプッシュキャンセルボタンをタップした時
    /// </summary>
    public void OnTapCancelLocalPush()
    {
        // Cancels ids 95 through 99, which covers every id scheduled in this file.
        LocalPushHelper.CancelLocalPush(99);
        LocalPushHelper.CancelLocalPush(98);
        LocalPushHelper.CancelLocalPush(97);
        LocalPushHelper.CancelLocalPush(96);
        LocalPushHelper.CancelLocalPush(95);
    }
	
    /// <summary>
    ///ローカルプッシュテストの秒数
    /// </summary>
    private enum LocalPushTestTime
    {
        /// <summary>
        /// Values are seconds, so the names are minutes: One is 60 seconds, Three is 180 and Five
        /// is 300.
        /// </summary>
        One = 60,
        Three = 180,
        Five = 300
    }

    /// <summary>
    ///ローカルプッシュ1ボタンをタップした時
    /// </summary>
    public void OnTapLocalPushOne()
    {
        // Schedules the five-days-left message to fire after 60 seconds, under id 96.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushFiveDaysLeft, (int)LocalPushTestTime.One, 96);
    }
		
    /// <summary>
    ///ローカルプッシュ2ボタンをタップした時
    /// </summary>
    public void OnTapLocalPushThree()
    {
        // Schedules the ten-days-left message under id 97, using the 180-second delay.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushTenDaysLeft, (int)LocalPushTestTime.Three, 97);
    }
	
    /// <summary>
    ///ローカルプッシュ3ボタンをタップした時
    /// </summary>
    public void OnTapLocalPushFive()
    {
        // Two notifications share the 300-second delay but use distinct ids, 98 and 95, so each
        // can be cancelled on its own.
        LocalPushHelper.ReserveLocalPush(Message.LocalPushFifteenDaysLeft, (int)LocalPushTestTime.Five, 98);
        LocalPushHelper.ReserveLocalPush(Message.LocalPushTwentyDaysLeft, (int)LocalPushTestTime.Five, 95);
    }
	
    /// <summary>
    /// テスト用パネル切り替え
    /// </summary>
    private enum DebugOpenType : int
    {
        /// <summary>
        /// Values start at 1, so DebugType's default of 0 selects no view until a handler sets it.
        /// </summary>
        DEVIVEINFO = 1,
        SESSION = 2,
        PREFS = 3
    }
    
    /// <summary>
    /// テスト用接続
    /// </summary>
    private enum DebugConnectType : int
    {
        /// <summary>
        /// These values are sent to the server as debug_type by SetDebugTask.
        /// </summary>
        ADD_POINT = 1,
        ADD_HEART = 2,
        SWITCH_SUBSCRIPTION = 3,
        SWITCH_NOT_SUBSCRIPTION = 4
    }
}
