/*
 * Builds the item-list scene for one gacha series and reveals a 25-panel masked completion
 * illustration as the player collects items. Awake reads the series id from session data, picks
 * one of three fixed reveal orders by id modulo 3 and caches child objects. Start adds a
 * GachaEventHelper and runs StartTask, which waits for the item-list data to load and then builds
 * the banner, item grid, odds link, progress meter, illustration masks and BGM. OpenPanel compares
 * the current collection ratio with a ratio saved per series in permanent data and queues newly
 * earned panels in tweenMaskList, which LoadCompleteIllust fades out and then records. The
 * isChanging flag keeps the grid view and the illustration view from being switched while a switch
 * is running.
 */
using System;
using UnityEngine;
using VCSoundUtility = SolteDor.VCSoundUtility;
using VCPermanentData = SolteDor.VCPermanentData;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャイベントメイン.
/// </summary>
public class GachaEventItemListSceneController : MonoBehaviour 
{
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    /// <summary>
    /// Used as both width and height of the texture widget when a wide item image is cropped to a
    /// centred square.
    /// </summary>
    private const int STORY_THUMBNAIL_SIZE = 132;
    private const string ICON_SPRITE_NAME_GACHA_STORY = "vip_event_ic_01";
    private const string ICON_SPRITE_NAME_EXISTING_STORY = "vip_event_ic_02";
    private const string ICON_SPRITE_NAME_COMMENT = "vip_event_ic_03";
    private const string ICON_SPRITE_NAME_ILLUST = "vip_event_ic_04";
    /// <summary>
    /// Seconds each mask panel takes to fade, and how long LoadCompleteIllust waits before saving
    /// the revealed ratio.
    /// </summary>
    private const float MASK_DURATION = 3f;

    [SerializeField] private Transform conditionPanel;
    [SerializeField] private Transform scrollPanel;
    [SerializeField] private GameObject itemBase; // ガチャカードアイテムベース
    [SerializeField] private Transform completePanel;
    [SerializeField]
    private GachaCompleteEffectController _effectController;

    private Transform itemGrid;
    private int gachaSeriesId;
    
    private GameObject bannerObject; // バナー
    private GameObject meterObject; // 達成メータ
    private GameObject compIllustButton; // コンプ絵を見るボタン
    private GameObject itemListButton; // アイテム一覧を見るボタン
    private Transform maskContainer; // マスクコンテナ
    private Transform oddsObject; // 当選排出確率リンク

    // 排出パターン
    List<int> openPattern = new List<int>();
	//ランダム
    private readonly List<int> openPattern1 = new List<int>(){19,14,23,8,1,16,17,9,25,12,5,15,20,10,6,22,11,24,3,7,21,13,4,18,2};
    /// <summary>
    /// Like openPattern1 above, each list holds the numbers 1 to 25 exactly once. A number's
    /// position is the order in which mask panel "PanelNNN" opens, so each panel stands for 1/25
    /// (4%) of the collection.
    /// </summary>
    private readonly List<int> openPattern2 = new List<int>(){8,20,7,23,17,25,4,21,14,18,5,13,15,10,22,12,19,11,3,1,6,9,24,2,16};
    private readonly List<int> openPattern3 = new List<int>(){11,4,20,13,2,12,5,3,7,14,6,24,10,16,18,23,21,8,25,1,9,15,17,19,22};    
    /// <summary>
    /// Filled by OpenPanel with panels earned since the last saved ratio; LoadCompleteIllust fades
    /// these panels out and then clears the list.
    /// </summary>
    List<int> tweenMaskList = new List<int>(); // 排出マスク

    /// <summary>
    /// Set by OpenPanel when every item is collected; LoadCompleteIllust reads it to decide whether
    /// to show the save button and the completion effect.
    /// </summary>
    private bool isComplete;

    /// <summary>
    /// True while the view is switching between grid and illustration; both switch methods return
    /// early while it is set.
    /// </summary>
    bool isChanging;
    /// <summary>
    /// Ratio of the last earned panel in reveal order, as found by OpenPanel; saved to permanent
    /// data after the mask fade. Stays 0 if no panel is earned.
    /// </summary>
    private float currentRate;
    private bool squareFlag;

    /// <summary>
    /// Created in Start, so it is still null during Awake.
    /// </summary>
    private GachaEventHelper helper;
    /// <summary>
    /// Set by the download callback in DownloadBgm; when true, the downloaded BGM is not played.
    /// </summary>
    private bool isDlError = false;

    /// <summary>
    /// One options object shared by both play paths; isLoop is set to true before each Play call.
    /// </summary>
    private VCSoundUtility.BGMOption option = new VCSoundUtility.BGMOption();

    /// <summary>
    /// AWAKE.
    /// note:CommonSceneChanger取得前に他のオブジェクトから触られないように。
    /// </summary>
    private void Awake()
    {
        CommonSceneManager.AwakeScene(Message.GachaEventItemListSceneName,
        SelectedFooterButtonType.MYROOM, true);
        
        // Logs the screen view in a coroutine that nothing waits on.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "GachaEventItemListScene", "", "", ""));
        // Defaults to 0 when the session has no id; the two navigation buttons treat 0 as "no
        // series" and skip the bonus popup check.
        gachaSeriesId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        openPattern = openPattern1;
		// Example: id 7 gives remainder 1 and openPattern2; id 9 gives 0 and openPattern1. A
		// negative id gives a negative remainder, matches no branch and keeps the openPattern1
		// assigned above.
		int openIndex = gachaSeriesId % 3;
        if (openIndex == 0) {
            openPattern = openPattern1;
        } else if (openIndex == 1) {
            openPattern = openPattern2;
        } else if (openIndex == 2) {
            openPattern = openPattern3;
        }
        // Each lookup is by child name; a missing child makes .gameObject throw a
        // NullReferenceException, and Awake stops there.
        bannerObject = scrollPanel.Find("Banner").gameObject; // バナー
        itemGrid = scrollPanel.Find("Grid"); // アイテムグリッド
        oddsObject = scrollPanel.Find("Odds"); // 当選排出確率リンク
        meterObject = conditionPanel.Find("Meter").gameObject; // 達成メータ
        compIllustButton = conditionPanel.Find("CompIllustButton").gameObject; // コンプ絵ボタン
        itemListButton = conditionPanel.Find("ItemListButton").gameObject; // アイテム一覧ボタン
        // The mask container holds children named Panel001 to Panel025, which OpenPanel and
        // LoadCompleteIllust find by number.
        maskContainer = completePanel.Find("Container/Mask").transform; // マスクコンテナ
        oddsObject.Find("Button/Label").GetComponent<UILabel>().text = Message.GachaOdds; // 購入確率

        // Clears the list data so StartTask reloads it for this series.
        GachaEventItemListDao.Reset();
    }

    /// <summary>
    /// START.
    /// </summary>
    private void Start()
    {
        helper = this.gameObject.AddComponent<GachaEventHelper>();
        // Runs only after the helper exists, because StartTask and the button handlers call into
        // it.
        StartCoroutine(StartTask());
    }

    void Update(){
    }

    /// <summary>
    /// スタート
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartTask()
    {
        // Everything after this line reads GachaEventItemListDao, so these calls must come after
        // the load finishes.
        yield return StartCoroutine(GachaEventItemListDao.Using(gachaSeriesId));
        SetBanner(); // バナー
        SetItemGrid(); // アイテムグリッド
        SetCompleteStatus(); // 達成メータ
        // SetCompleteIllust calls OpenPanel, which sets tweenMaskList, currentRate and isComplete.
        // LoadCompleteIllust later depends on all three.
        SetCompleteIllust(); // コンプ絵実装
		SetBgm(); // BGM

        // シーン開始
        StartCoroutine(CommonSceneManager.StartScene());
        // Runs alongside the scene start; it does not wait for the scene transition.
        StartCoroutine(helper.ShowBonusChancePopupSceneStart(this.gachaSeriesId));
    }

    /// <summary>
    /// バナー
    /// </summary>
    private void SetBanner()
    {
        // When the texture arrives, the callback hides the spinner, assigns the texture and
        // enables the prefab's TweenAlpha so the banner fades in.
        bannerObject.AddComponent<LazyLoadTexture>().SetUrl(GachaEventItemListDao.GetBannerImageUrl(),(Texture2D texture)=> 
        {
            bannerObject.transform.Find("Loading").gameObject.SetActive(false);
            bannerObject.GetComponent<UITexture>().mainTexture = texture;
            bannerObject.GetComponent<TweenAlpha>().enabled = true;
        });
    }

    /// <summary>
    /// アイテムグリッド
    /// </summary>
    private void SetItemGrid(){
        IList<GachaItemDto> gachaitemList = GachaEventItemListDao.GachaItemList;
        // The count starts at 1 for the first item, so objects are named 001, 002 and so on, and
        // the total is passed to SetOddsButton.
        int itemCount = 0;
        foreach(GachaItemDto gachaItemDto in gachaitemList){
            itemCount++;
            CreateItemIcon(gachaItemDto, itemCount);
        }
        // Hides the template only after all clones are made, so the clones stay active and just
        // the template disappears. Reposition then lays the clones out in grid order.
        itemBase.SetActive(false);
        itemGrid.GetComponent<UIGrid>().Reposition();

        SetOddsButton(itemCount);
    }

    /// <summary>
    /// 当選排出確率リンク
    /// </summary>
    /// <param name="itemCount"> グリッドに表示したアイテム数 </param>
    private void SetOddsButton(int itemCount)
    {
        float oddsHeight = oddsObject.GetComponent<UIWidget>().height;
        float itemGridY = itemGrid.localPosition.y;
        float cellHeight = itemGrid.GetComponent<UIGrid>().cellHeight;
        int maxPerLine = itemGrid.GetComponent<UIGrid>().maxPerLine;
        // Row count is a ceiling division. Example: 10 items with 4 per line gives 2 rows with
        // remainder 2, so 3 rows.
        int rowCount = itemCount / maxPerLine;
        if ((itemCount % maxPerLine) != 0) rowCount += 1;
        // Puts the link's centre half its height below the bottom edge of the last row. Example:
        // grid y 0, cell 200, 3 rows, link height 60 gives 0 - 100 - 400 - 30 = -530. With no
        // items, rowCount is 0 and the link lands above the grid.
        float toY = itemGridY - cellHeight / 2f - (float)cellHeight * (float)(rowCount - 1) - oddsHeight / 2f;

        // リンク位置変更
        oddsObject.transform.localPosition = new Vector3(oddsObject.transform.localPosition.x, toY, oddsObject.transform.localPosition.z);

        // リンクに押下イベント
        GameObject buttonObject = oddsObject.Find("Button").gameObject;
        // NGUI calls OnOddsButton by name, so renaming that method breaks the link. parameters[0]
        // is its url argument.
        EventDelegate oddsButtonDelegate = new EventDelegate(this, "OnOddsButton");
        // The banner path and the normal, rare and super-rare odds from the top-scene data are
        // each passed through EncryptUtility.Encode before being added as query values.
        oddsButtonDelegate.parameters[0].value = "/webview/common.php?tf=51Z2EiaGEfdmE1ZR&gacha_image=" + EncryptUtility.Encode((GachaEventTopDao.GetMDto.BannerImagePath).ToString()) + "&n=" + EncryptUtility.Encode(GachaEventTopDao.OddsNormal.ToString()) + "&r=" + EncryptUtility.Encode(GachaEventTopDao.OddsRare.ToString()) + "&sr=" + EncryptUtility.Encode(GachaEventTopDao.OddsSr.ToString());
        buttonObject.GetComponent<UIEventTrigger>().onClick.Add(oddsButtonDelegate);

        // Must run after the link is moved, because MoveDummySpace reads the link's new y.
        MoveDummySpace();
    }

    /// <summary>
    /// ダミースペース移動
    /// </summary>
    private void MoveDummySpace()
    {
        GameObject spaceObject = scrollPanel.Find("Space").gameObject;
        float spaceHeight = spaceObject.GetComponent<UIWidget>().height;
        float oddsY = oddsObject.localPosition.y;
        float oddsObjectHeight = oddsObject.GetComponent<UIWidget>().height;
        // Places the spacer directly below the odds link. Example: link y -530 and height 60 with
        // a 100-high spacer gives -530 - 30 - 50 = -610.
        float toY = oddsY - (float)oddsObjectHeight / 2f - spaceHeight / 2f;
        spaceObject.transform.localPosition = new Vector3(spaceObject.transform.localPosition.x, toY, spaceObject.transform.localPosition.z);
    }

    /// <summary>
    /// アイテムアイコン生成
    /// </summary>
    /// <param name="gachaItemDto"> gachaitem </param>
    /// <param name="itemCount"> カウント </param>
    private void CreateItemIcon(GachaItemDto gachaItemDto, int itemCount)
    {
        // インスタンス作成
        GameObject itemObject = Instantiate(this.itemBase, itemGrid) as GameObject;
        // Zero-padded to three digits, so item 7 becomes "007"; 1000 or more gives four digits.
        itemObject.name = itemCount.ToString("000");
        itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
        itemObject.SetActive(true);

        // アイコン
        if (!string.IsNullOrEmpty(gachaItemDto.GetItemImageUrl))
        {
            // Loads asynchronously; the callback captures this item's object, so each icon
            // receives its own texture.
            itemObject.AddComponent<LazyLoadTexture>().SetUrl(gachaItemDto.GetItemImageUrl, (Texture2D texture) => 
            {
                itemObject.transform.Find("Loading").gameObject.SetActive(false);
                itemObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

                // 横長の画像は中央を正方形に切り出して表示
                int width = texture.width;
                int height = texture.height;
                if (width > height)
                {
                    float rate = (float)height / (float)width;
                    // Example: 200x100 gives rate 0.5 and uvX (100/2)/200 = 0.25, so uvRect (0.25,
                    // 0, 0.5, 1). The halving is integer division, so an odd difference drops half
                    // a pixel.
                    float uvX = (float)((width - height) / 2) / (float)width;
                    itemObject.transform.Find("Texture").GetComponent<UITexture>().uvRect = new Rect(uvX, 0, rate, 1);
                    itemObject.transform.Find("Texture").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
                    itemObject.transform.Find("Texture").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
                    squareFlag = true;
                }

                // The frame appears only after the image has loaded.
                itemObject.transform.Find("FrameAndBg").gameObject.SetActive(true);
            });

        }
        else
        {
            // With no image URL only the spinner is hidden; the texture and frame stay as the
            // prefab sets them.
            itemObject.transform.Find("Loading").gameObject.SetActive(false);
        }
        
        // アイテム名称
        itemObject.transform.Find("ItemName").GetComponent<UILabel>().text = gachaItemDto.ItemName;

        // レアの枠
        if (gachaItemDto.Rate == 2)
        {
            itemObject.transform.Find("RareFrame").gameObject.SetActive(true);
        }
        else if (gachaItemDto.Rate == 3)
        {
            itemObject.transform.Find("SuperRareFrame").gameObject.SetActive(true);
        }

        // メッセージポイント
        if (gachaItemDto.GetMyroomScore > 0)
        {
            itemObject.transform.Find("Score").gameObject.SetActive(true);
            itemObject.transform.Find("Score/Label").GetComponent<UILabel>().text = gachaItemDto.GetMyroomScore.ToString();
        }
        else
        {
            itemObject.transform.Find("Score").gameObject.SetActive(false);
        }

        // 未獲得の場合はマスクを表示
        if(!gachaItemDto.GetFlag)
        {
            itemObject.transform.Find("Mask").gameObject.SetActive(true);
            itemObject.transform.Find("NewIcon").gameObject.SetActive(false);
        }
        else
        {
            itemObject.transform.Find("Mask").gameObject.SetActive(false);
            // NEW shows until the player taps a collected item; OnClickItemIcon writes this same
            // key.
            if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_ITEM_DETAIL_TAP_" + gachaItemDto.MGachaItemId))
            {
                itemObject.transform.Find("NewIcon").gameObject.SetActive(true);
            }
            else
            {
                itemObject.transform.Find("NewIcon").gameObject.SetActive(false);
            }
        }


        // タイプアイコン

        if(gachaItemDto.ItemType == 1){
            // ストーリー
            MGstoryDto mgstoryDto = MasterDao.MGstoryDao.GetDto(gachaItemDto.MGstoryId);
            if(mgstoryDto != null){
                // 正規ガチャストーリー 新規追加ストーリー ジャンルで分ける
                if(mgstoryDto.GenreId == 9){
                    itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_GACHA_STORY;
                }else{
                    itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_EXISTING_STORY;
                }
            }
        }else if(gachaItemDto.ItemType == 2){
            // アルバム
            itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_ILLUST;
        }else if(gachaItemDto.ItemType == 17){
            // メッセージ
            itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().spriteName = ICON_SPRITE_NAME_COMMENT;
        }else{
            itemObject.transform.Find("TypeIcon").GetComponent<UISprite>().enabled = false;
        }

        // アイテムクリックのイベント設定
        EventDelegate itemClickDelegate = new EventDelegate(this, "OnClickItemIcon");
        // Parameter order must match OnClickItemIcon(int, GameObject), which NGUI invokes by name.
        itemClickDelegate.parameters[0].value = gachaItemDto.MGachaItemId;
        itemClickDelegate.parameters[1].value = itemObject;
        itemObject.GetComponent<UIEventTrigger>().onClick.Add(itemClickDelegate);
    }

    /// <summary>
    /// アイテムアイコン押下
    /// </summary>
    /// <param name="gachaItemId"> ガチャアイテムID </param>
    /// <param name="itemObject"> アイテムオブジェクト </param>
    public void OnClickItemIcon(int gachaItemId, GameObject itemObject)
    {
        GachaItemDto gachaItemDto = GachaEventItemListDao.GetDto(gachaItemId);
        // An id not in the loaded list does nothing: no popup and no key written.
        if(gachaItemDto == null) return;

        int itemType = gachaItemDto.ItemType;
        bool getFlag = gachaItemDto.GetFlag;
        string itemName = gachaItemDto.ItemName;
        string itemDetails = gachaItemDto.ItemDetails;
        string itemImageUrl = gachaItemDto.GetItemImageUrl;
        int mgstoryId = gachaItemDto.MGstoryId;
        string fileUrl = gachaItemDto.GetDownloadFileUrl;
        int rate = gachaItemDto.Rate;
        int releasCharaId = gachaItemDto.ReleasCharaId;
        bool myroomReleasFlag = gachaItemDto.MyroomReleasFlag;

        // 体験管理
        bool myroomTrialStatus = GachaEventItemListDao.MyroomTrialStatus;

        // When the popup closes, the helper may show the bonus-chance popup, depending on whether
        // the item was collected and its type.
        GameObject itemDetailPopupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"),
        () => 
        {
            helper.ShowBonusChancePopupItemClose(this.gachaSeriesId, getFlag, itemType);
        });
        // Arguments are positional and must keep ShowItemDetailPopup's order; the event BGM name
        // comes from the top-scene data.
        StartCoroutine(itemDetailPopupObj.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopup(itemType, getFlag, itemName, itemDetails, itemImageUrl, mgstoryId, fileUrl, rate, releasCharaId, myroomTrialStatus, myroomReleasFlag, true, GachaEventTopDao.GetMDto.BgmFileName));

        // Only collected items record a tap. Tapping an uncollected item saves nothing, so its NEW
        // icon can still appear once it is collected.
        if(getFlag)
        {// 獲得済みのアイテムをタップした場合は保存しておく
            VCPermanentData.SetData("GACHA_EVENT_ITEM_DETAIL_TAP_" + gachaItemId,1.ToString());
            itemObject.transform.Find("NewIcon").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 達成ステータス
    /// </summary>
    private void SetCompleteStatus()
    {
        int getCount = GachaEventItemListDao.GetCount; // 達成アイテム数
        int maxGetCount = GachaEventItemListDao.MaxGetCount;// 最大達成アイテム数
        // Example: 6 of 25 collected fills 0.24 of the bar.
        meterObject.transform.Find("ProgressBar").gameObject.GetComponent<UISprite>().fillAmount = (float)getCount / (float)maxGetCount;
        string getLabel = GachaEventItemListDao.GetCount + ""; // 獲得数
        // Labels read, for example, "6" and "/25".
        string maxLabel = "/" + GachaEventItemListDao.MaxGetCount + ""; // 最大獲得数

        meterObject.transform.Find("MeterNumber/GetLabel").GetComponent<UILabel>().text = getLabel;
        meterObject.transform.Find("MeterNumber/MaxLabel").GetComponent<UILabel>().text = maxLabel;
    }

    /// <summary>
    /// コンプ絵実装
    /// </summary>
    private void SetCompleteIllust(){
        // The low-quality image is for display; OnSaveCompleteIllust fetches the full image
        // separately.
        string imageUrl = GachaEventItemListDao.GetLowQualityImageUrl();
        completePanel.Find("Container/Illust").gameObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl,(Texture2D texture)=> 
        {
            completePanel.Find("Container/Illust").GetComponent<UITexture>().mainTexture = texture;
        });
        // Runs immediately, without waiting for the texture, because it only toggles masks and
        // colliders.
        OpenPanel();
    }

    /// <summary>
    /// 達成の体験判定(アイテム一覧開くたびに判定)
    /// </summary>
    private void OpenPanel()
    {
        // 現在の達成度
        float getpar = 0;
        // Stays 0 unless both counts are positive.
        if(GachaEventItemListDao.GetCount > 0 && GachaEventItemListDao.MaxGetCount > 0){
            getpar = (float)GachaEventItemListDao.GetCount / (float)GachaEventItemListDao.MaxGetCount;
        }

        // 表示済みの達成度
        float tweenpar = 0;
        if(VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_COMPLETE_PANEL_TWEEN_" + gachaSeriesId)){
            // Ratio saved by the last finished reveal, stored as a string. With no key it is 0, so
            // the first visit queues every earned panel.
            tweenpar = (float)Convert.ToDouble(VCPermanentData.GetData("GACHA_EVENT_COMPLETE_PANEL_TWEEN_" + gachaSeriesId));
        }

        // 現在の達成度と表示済みの達成度でマスク表示切り替え
        int count = 1;
        // Example: 10 of 25 collected (0.4) with 0.2 saved. Panels at positions 1 to 5 (0.04 to
        // 0.20) are hidden at once, positions 6 to 10 (0.24 to 0.40) are queued to fade, the rest
        // stay masked, and currentRate ends at 0.4.
        foreach(int pNo in openPattern){
            // 達成度
            float openPanelRate = (float)count / (float)openPattern.Count;

            if(getpar >= openPanelRate){
                if(openPanelRate <= tweenpar)
                {
                    // 表示済み
                    maskContainer.Find("Panel" + pNo.ToString("000")).gameObject.SetActive(false);
                }
                else
                {
                    tweenMaskList.Add(pNo);
                }

                currentRate = openPanelRate;
            }
            count++;
        }

        // On completion, the mask stops taking touches and the illustration starts. It shows in
        // full colour only if the completion effect key already exists; otherwise it stays grey
        // until LoadCompleteIllust plays the effect.
        if(getpar >= 1f){
            // コンプリート
            maskContainer.GetComponent<BoxCollider>().enabled = false;
            completePanel.Find("Container/Illust").GetComponent<BoxCollider>().enabled = true;
            isComplete = true;
            if(VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_COMPLETE_EFFECT_" + gachaSeriesId)){
                _effectController.SetIllustColorFull();
            }else{
                _effectController.SetIllustColorGray();
            }
        }else{
            _effectController.SetIllustColorGray();
        }
    }

    /// <summary>
    /// ガチャイベントトップボタン
    /// </summary>
    public void OnEventTopButton()
    {
        // When a series id is set and the helper says the bonus popup is due, the popup replaces
        // navigation; otherwise the top scene loads. OnReturnRoomButton follows the same rule.
        if(this.gachaSeriesId != 0 && this.helper.CheckShowBonusChancePopup()){
            this.helper.ShowBonusChancePopup(this.gachaSeriesId);
        }else{
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
        }
    }

    /// <summary>
    /// マイルームに戻るボタン
    /// </summary>
    public void OnReturnRoomButton()
    {
        if(this.gachaSeriesId != 0 && this.helper.CheckShowBonusChancePopup()){
            this.helper.ShowBonusChancePopup(this.gachaSeriesId);
        }else{
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
        }
    }

    /// <summary>
    /// コンプ絵を見るボタン
    /// </summary>
    public void OnCompIllustButton()
    {
        StartCoroutine(LoadCompleteIllust());
    }

    private IEnumerator LoadCompleteIllust()
    {
        bool isMaskTween = false;

        // The flag stays set across both waits below, so presses during the reveal are ignored.
        if(isChanging) yield break;
        isChanging = true;

        // Hides the grid and spacer, pins the scroll panel at a fixed offset and disables
        // scrolling so the illustration cannot be dragged.
        scrollPanel.Find("Grid").gameObject.SetActive(false);
        scrollPanel.Find("Space").gameObject.SetActive(false);

        // スプリングバック無効
        scrollPanel.GetComponent<UIScrollView>().DisableSpring();
        scrollPanel.localPosition = new Vector3(0f, -7f, 0f);
        scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0f, -11f);
        scrollPanel.GetComponent<UIScrollView>().enabled = false;

        // コンプ絵表示
        CompIllustContainerFadeIn();

        // 絵とマスクのズレ防止対策
        yield return new WaitForSeconds(0.25f);

        // 絵の表示
        CompIllustFadeIn();

        // 未表示部分マスク開放演出
        foreach(int pNo in tweenMaskList){
            GameObject maskObject = maskContainer.Find("Panel" + pNo.ToString("000")).gameObject;
            // Reuses a panel's TweenAlpha if it has one and adds one otherwise, then fades it from
            // 1 to 0 with ease-in-out.
            TweenAlpha tw = (maskObject.GetComponent<TweenAlpha>() != null) ? maskObject.GetComponent<TweenAlpha>() : maskObject.AddComponent<TweenAlpha>();
            tw.duration = MASK_DURATION;
            tw.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            tw.from = (float)1;
            tw.to = (float)0;
            tw.ResetToBeginning();
            tw.PlayForward();
            isMaskTween = true;
        }
        // マスクの演出時間分待つ
        if(isMaskTween){
            yield return new WaitForSeconds(MASK_DURATION);
            VCPermanentData.SetData("GACHA_EVENT_COMPLETE_PANEL_TWEEN_" + gachaSeriesId, currentRate.ToString());
        }
        // Cleared so pressing the button again does not replay the fade on panels already at alpha
        // 0.
        tweenMaskList.Clear();

        compIllustButton.SetActive(false);
        itemListButton.SetActive(true);
        // The list button stays untouchable until the branch below re-enables it, in the animation
        // callback on first completion.
        itemListButton.GetComponent<BoxCollider>().enabled = false;

        isChanging = false;

        if(isComplete){
            // The key is written before the animation plays, so the effect plays once per series;
            // later visits show the save button straight away.
            if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("GACHA_EVENT_COMPLETE_EFFECT_" + gachaSeriesId)){
                VCPermanentData.SetData("GACHA_EVENT_COMPLETE_EFFECT_" + gachaSeriesId, 1.ToString());
                _effectController.PlayCompleteAnimation(()=>
                {
                    // When the animation finishes, the heart particles are hidden, the save button
                    // appears, the list button is re-enabled and the illustration switches to full
                    // colour.
                    completePanel.Find("HeartParticle/PurpleHeart_Big_Right").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PurpleHeart_Big_Left").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PinkHeart_Big_Right").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PinkHeart_Big_Left").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PurpleHeart_Small_Right").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PurpleHeart_Small_Left").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PinkHeart_Small_Right").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/PinkHeart_Small_Left").gameObject.SetActive(false);
                    completePanel.Find("HeartParticle/Kira").gameObject.SetActive(false);
                    completePanel.Find("Container/SaveButton").gameObject.SetActive(true);
                    itemListButton.GetComponent<BoxCollider>().enabled = true;
                    _effectController.SetIllustColorFull();
                });
            }else{
                completePanel.Find("Container/SaveButton").gameObject.SetActive(true);
                itemListButton.GetComponent<BoxCollider>().enabled = true;
            }
        }else{
            itemListButton.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// コンプ絵表示
    /// </summary>
    private void CompIllustContainerFadeIn()
    {
        completePanel.gameObject.SetActive(true);
        // Alpha is zeroed before the tween so the container does not flash at full opacity for a
        // frame.
        completePanel.Find("Container").GetComponent<UIWidget>().alpha = 0;
        TweenAlpha containerTween = completePanel.Find("Container").GetComponent<TweenAlpha>();
        containerTween.from = 0;
        containerTween.to = 1;
        containerTween.ResetToBeginning();
        containerTween.PlayForward();
    }

    /// <summary>
    /// 絵の表示
    /// </summary>
    private void CompIllustFadeIn()
    {
        completePanel.Find("Container/Illust").gameObject.SetActive(true);
        // Alpha is zeroed for the same reason as the container; the illustration fades in 0.25
        // seconds after it.
        completePanel.Find("Container/Illust").GetComponent<UITexture>().alpha = 0;
        TweenAlpha tween = completePanel.Find("Container/Illust").GetComponent<TweenAlpha>();
        tween.from = 0;
        tween.to = 1;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// アイテム一覧を見るボタン
    /// </summary>
    public void OnItemListButton()
    {
        // Returns while LoadCompleteIllust is running; this method itself sets and clears the flag
        // without yielding.
        if(isChanging) return;
        isChanging = true;

        scrollPanel.Find("Grid").gameObject.SetActive(true);
        scrollPanel.Find("Space").gameObject.SetActive(true);

        // The grid starts at alpha 0 and fades back in.
        scrollPanel.Find("Grid").GetComponent<UIWidget>().alpha = 0;
        TweenAlpha tween = scrollPanel.Find("Grid").GetComponent<TweenAlpha>();
        tween.from = 0;
        tween.to = 1;
        tween.ResetToBeginning();
        tween.PlayForward();

        scrollPanel.GetComponent<UIScrollView>().enabled = true;

        // The illustration is reset to hidden at alpha 0, so the next CompIllustFadeIn starts from
        // that state.
        completePanel.Find("Container/Illust").GetComponent<UITexture>().alpha = 0f;
        completePanel.Find("Container/Illust").gameObject.SetActive(false);
        completePanel.gameObject.SetActive(false);

        compIllustButton.SetActive(true);
        itemListButton.SetActive(false);
        isChanging = false;
    }

    /// <summary>
    /// 保存ボタン
    /// </summary>
    public void OnSaveCompleteIllust()
    {
        // Uses the full complete-image URL, not the low-quality one used for display.
        string url = GachaEventItemListDao.GetCompleteImageUrl();
        GameObject albumDownloadPopupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null);
        albumDownloadPopupObj.GetComponent<AlbumDownloadPopup>().SetThumnailTexture(url, true);
    }
    
    private void SetBgm(){
        // BGM設定
        if(!string.IsNullOrEmpty(GachaEventTopDao.GetMDto.BgmFileName) && !string.IsNullOrEmpty(MyRoomDao.Bgm)){
            this.PlaySetBgm(GachaEventTopDao.GetMDto.BgmFileName);
        }
    }

    /// <summary>
    /// 当選排出確率リンク
    /// </summary>
    /// <param name="url"> URL </param>
    public void OnOddsButton(string url)
    {
        // The url is the query string built in SetOddsButton.
        OpenWebviewPopup(url);
    }

    /// <summary>
    /// Webviewポップアップ表示
    /// </summary>
    /// <param name="url"> URL </param>
    public void OpenWebviewPopup(string url)
    {
        // ポップアップ表示
        GameObject popupObj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        popupObj.GetComponent<WebViewPopup>().SetUrl(url);
    }

    /// <summary>
    /// 曲再生
    /// </summary>
    /// <param name="bgmurl"> BGMパス </param>
    private void PlaySetBgm(string bgmurl)
    {
        // An empty path plays nothing.
        if (string.IsNullOrEmpty(bgmurl)) return;
        LocalBgmPlay(bgmurl);
    }

    /// <summary>
    /// 曲再生
    /// </summary>
    /// <param name="bgmurl"> BGMパス </param>
    public void LocalBgmPlay(string bgmurl)
    {
        // Drops everything from "?" onward. Example: "track.ogg?x=1" gives "track.ogg", stored
        // under the MyRoom cache category.
        List<string> fileList = StringUtility.StringToList(bgmurl, "?");
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + fileList[0];
        // The enum value is written into the path by name, giving persistent data
        // path/Audio/BGM/MyRoom/track.ogg for the example above.
        string fullPath = $"{SolteDor.VCPlugin.GetPersistentDataPath()}/{"Audio"}/{VCSoundUtility.SoundType.BGM}/{bgmPath}";
        // A cached file plays at once, looping.
        if (System.IO.File.Exists(fullPath))
        {
            this.option.isLoop = true;
            VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, this.option);
        }
        else
        {
            // エラー判定
            string dlpath = MasterDao.SetPathUrl(fileList[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            // If no download URL can be resolved, nothing is played or downloaded.
            if(string.IsNullOrEmpty(dlpath)) return;
            StartCoroutine(this.DownloadBgm(fileList[0], fullPath));
        }          
    }

    /// <summary>
    /// BGMのダウンロードと再生
    /// </summary>
    /// <param name="bgmurl"> BGMパス </param>
    /// <param name="fullPath"> ダウンロード先 </param>
    public IEnumerator DownloadBgm(string bgmurl, string fullPath)
    {
        // Debugフォルダ判断用絶対パス取得
        string bgmDevPath = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);

        // カテゴリ、保存ファイル名
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;

        // 期限なしでダウンロード
        IEnumerator process = CommonWebRequest.Download(bgmDevPath, fullPath, 
        (bool result) => 
        {
            // ダウンロードエラー時
            if (!result) {
                isDlError = true;
            }
        }, true);
        // Advances the download enumerator by hand, one step per frame, until it ends.
        while (process.MoveNext()){
            yield return null;
        }

        // Waits half a second after the download before playing.
        yield return new WaitForSeconds(0.5f);
        
        // ダウンロード完了したら再生
        if(!isDlError){
            this.option.isLoop = true;
            VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, this.option); 
        }
    }
}
