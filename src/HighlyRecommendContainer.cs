/*
 * Shows a hand-picked story panel with a list of new stories under it, built from data already
 * held in NewTabDao. SetHomeBanner stores the layout DTO and then calls CreateBanner, which fills
 * or removes the "HighlyPanel" child. Only after that is the story list prefab added, because
 * CreateBanner decides where the list sits. Images arrive later through LazyLoadTexture callbacks,
 * which size the widgets and fade them in. Taps on the panel open the story detail popup, and a
 * HomeLayoutBannerItem on each tapped object supplies the banner data for the tracking call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 厳選オススメ表示クラス
/// NEWタブ用に作られた機能だが
/// FREE（おすすめ診断）でも使う事になった
/// FREEの記述は入れ込みのみ！ここは触らない
/// </summary>
public class HighlyRecommendContainer : IHomeBanner {
    /// <summary>
    /// ストアリストの位置
    /// </summary>
    private Vector3 storyListPosition = new Vector3(0, -140, 0);
    /// <summary>
    /// 自身のDto
    /// </summary>
    private MHomeLayoutDto dto;

    void Awake() {}
    void Start() {}
    void Update() {}
    /// <summary>
    /// 厳選オススメのセットアップ
    /// </summary>
    /// <param name="layoutId"></param>
    /// <param name="layoutType"></param>
    /// <param name="displayLabel">ヘッダー</param>
    /// <param name="name"></param>
    /// <param name="popupId"></param>
    /// <param name="IconImageUrl">バナーURL</param>
    /// <param name="homeLayoutDto"></param>
    public void SetHomeBanner(int layoutId, int layoutType, string displayLabel, string name, int popupId, string IconImageUrl, MHomeLayoutDto homeLayoutDto) {
        // Stored so that CreateBannerNewStoryList can pass it on to the story list.
        dto = homeLayoutDto;
        
        //厳選オススメ部分
        CreateBanner();
        
        //ストアリスト部分
        if (NewTabDao.LatestReleaseStoryList != null && NewTabDao.LatestReleaseStoryList.Count > 0) {
            // The list is created only when NewTabDao holds at least one story. CreateBanner has
            // already set storyListPosition by this point.
            CreateBannerNewStoryList(NewTabDao.LatestReleaseStoryList);
        }
    }
    /// <summary>
    /// 厳選オススメ
    /// </summary>
    private void CreateBanner() {
        //APIで取得した「NEWタブ厳選おすすめ」
        HighlyRecommendInfoDto highlyRecommendInfoDto = NewTabDao.HighlyRecommendInfo;
        
        //reposition GameObject
        if ( highlyRecommendInfoDto == null || highlyRecommendInfoDto.GstoryId == 0) {
            // When there is no pick, or its story id is 0, the panel is removed and the list moves
            // up to y 200 instead of sitting below the panel at y -140.
            Destroy(this.gameObject.transform.Find("HighlyPanel").gameObject);
            storyListPosition = new Vector3(0, 200, 0);
            return;
        }else {
            if (highlyRecommendInfoDto.GstoryId == 0) {
                Destroy(this.gameObject.transform.Find("HighlyPanel").gameObject);
                storyListPosition = new Vector3(0, 200, 0);
                return;
            }
        }
	    
        // If the master has no such story, the panel stays as laid out in the prefab, with no
        // images, text or tap handlers.
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(highlyRecommendInfoDto.GstoryId);
        
        if (gstoryDto != null) {
            // The character image is chosen in order: the pick's own URL when it carries a file
            // name, otherwise the master character's image, and if neither exists the URL stays
            // empty.
            string charaUrl = "";
            if (!string.IsNullOrEmpty(highlyRecommendInfoDto.CharaImageFileName)) {
                charaUrl = highlyRecommendInfoDto.CharaImageUrl;
            }else {
                MCharaDto charaDto = MasterDao.MCharaDao.GetDto(gstoryDto.CharaId);
                if (charaDto != null) {
                    charaUrl = charaDto.ImgUrl;
                }
            }
            this.gameObject.AddComponent<LazyLoadTexture>().SetUrl(charaUrl, delegate (Texture2D texture) {
                // The width is fixed by the image's shape and the height follows the ratio. For
                // example, 600×400 (ratio 1.5) becomes 300×200, and 400×800 (ratio 0.5) becomes
                // 250×500.
                float aspectRatio = (float)texture.width / texture.height;
                int width = 250;
    
                if (aspectRatio >= 1) {
                    width = 300;
                }
                this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<UITexture>().width = width;
                this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<UITexture>().height = System.Convert.ToInt32(width / aspectRatio);
                this.gameObject.transform.Find("HighlyPanel/LoadingChara").gameObject.SetActive(false);
                this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<UITexture>().mainTexture = texture;
                this.gameObject.transform.Find("HighlyPanel/Chara").GetComponent<TweenAlpha>().enabled = true;
            });
            // Each image gets its own LazyLoadTexture component on this object. When the texture
            // arrives, the loading placeholder is hidden and the texture fades in.
            this.gameObject.AddComponent<LazyLoadTexture>().SetUrl(gstoryDto.ImgUrl, delegate (Texture2D texture) {
                this.gameObject.transform.Find("HighlyPanel/LoadingStory").gameObject.SetActive(false);
                this.gameObject.transform.Find("HighlyPanel/Texture").GetComponent<UITexture>().mainTexture = texture;
                this.gameObject.transform.Find("HighlyPanel/Texture").GetComponent<TweenAlpha>().enabled = true;
            });
            
            this.gameObject.transform.Find("HighlyPanel/NewBand").gameObject.SetActive(gstoryDto.NewStoryFlag);
            
            this.gameObject.AddComponent<LazyLoadTexture>().SetUrl(MasterDao.MTitleDao.GetDto(gstoryDto.TitleId).ImgUrl, delegate (Texture2D texture) {
                this.gameObject.transform.Find("HighlyPanel/TitleLogo").GetComponent<UITexture>().mainTexture = texture;
            });
            this.gameObject.transform.Find("HighlyPanel/Story").GetComponent<UILabel>().text = gstoryDto.Name;
            this.gameObject.transform.Find("HighlyPanel/Comment").GetComponent<UILabel>().text = highlyRecommendInfoDto.Comment;
            
            ///ストーリー詳細Popup
            EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
            // EventDelegate calls ShowPopupStoryDetail by name, so its first parameter must hold
            // the story id. The same delegate is added to both the root object and the button.
            eventDelegate.parameters[0].value = highlyRecommendInfoDto.GstoryId;
            this.gameObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
            this.gameObject.transform.Find("HighlyPanel/Button").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

            /// HomeLayoutからhomeLayoutBannerDtoを作成
            Dictionary<string, object> bannerParameter = new Dictionary<string, object>();
            // The banner DTO is built from a dictionary with the keys "hlid", "tid" and "gsid";
            // "gsid" holds the picked story's id.
            bannerParameter.Add("hlid", 2);
            bannerParameter.Add("tid", 0);
            bannerParameter.Add("gsid", highlyRecommendInfoDto.GstoryId);
            var homeLayoutBannerDto = new MHomeLayoutBannerDto(bannerParameter);
            
            // Both tap targets get a HomeLayoutBannerItem because ShowPopupStoryDetail reads it
            // from whichever object raised the click.
            this.gameObject.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
            this.gameObject.transform.Find("HighlyPanel/Button").gameObject.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.storyLayoutType);
        }
    }

    /// <summary>
    /// ストーリーの流れ
    /// </summary>
    /// <param name="gstoryList"></param>
    private void CreateBannerNewStoryList(List<StoryInfoDto> gstoryList) {
        // Only the story ids are passed on, in list order.
        var gstoryIdList = new List<int>(gstoryList.Count);
        foreach (StoryInfoDto gstoryDto in gstoryList) {
            gstoryIdList.Add(gstoryDto.GstoryId);
        }
        //new story dao
        IList<MHomeLayoutBannerDto> bannerDtoList = NewTabDao.MHomeScenarioChoiceBannerDao.GetDtoList();
        
        var gameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/StoryList"));
        gameObject.name = "StoryList";
        // Assigning transform.parent keeps the world transform, so position and scale are then set
        // in local space: the list sits at storyListPosition with scale 1.
        gameObject.transform.parent = this.gameObject.transform;
        gameObject.transform.localPosition = storyListPosition;
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        gameObject.GetComponent<StoryListContainer>().SetHomeBannerNewStory(gstoryIdList, bannerDtoList);
        // Receives the DTO stored by SetHomeBanner.
        gameObject.GetComponent<StoryListContainer>().SetLayoutData(dto);
    }
    /// <summary>
    /// ストーリー詳細
    /// </summary>
    /// <param name="gstoryId"></param>
    public void ShowPopupStoryDetail(int gstoryId) {
        // UIEventTrigger.current is the clicked object, either the root or the button. The
        // tracking call uses _homeLayoutDto from IHomeBanner, which is filled only through
        // SetLayoutData.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_HIGHLY_RECOMMEND_CONTAINER);
        // The popup opens with no close callback.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    /// <summary>
    /// These members do nothing for this container.
    /// </summary>
    public void ShowPopupSeeMore(int layoutType, int layoutId, IList<MHomeLayoutBannerDto> homeLayoutBannerList, int popupId) {}
    public void OnPressBanner(GameObject dragScrollObj) { }
    public void OnReleaseBanner(GameObject dragScrollObj) { }
}
