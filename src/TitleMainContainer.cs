/*
 * Runs a title screen's looping character carousel and the story list for the character at its
 * center. Start loads the title and its characters from master data, clones one carousel cell per
 * character from a template, restores the saved sort direction, and shows the first or preselected
 * character's stories. Drags and the left/right buttons feed Update, which moves the cells through
 * RepositionChara; when a cell settles at the center, ShowGstory rebuilds the story rows in a
 * coroutine that fades out old rows, merges common and per-character stories, filters them by the
 * selected tab and builds new rows. Row names encode each row's index in mMGstoryDtoList and the
 * sort direction, so the sort toggle and post-popup refreshes can find rows again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleMainContainer : MonoBehaviour
{
    /// <summary>
    /// Chooses which stories ShowGstoryTask builds rows for: every story, only those UserDao
    /// reports as not purchased, or only purchased ones.
    /// </summary>
    public enum TAB
    {
        ALL,
        NOT_PURCHASE,
        PURCHASE
    }

    /// <summary>
    /// Horizontal spacing in local units between neighbouring carousel cells; it also sets the snap
    /// range (half a cell) in OnReleaseChara and the centering speed in Update.
    /// </summary>
    private const float CHARA_CELL = 110f;
    /// <summary>
    /// Cell transforms in the same order as mMCharaDtoList, so index i names the same character in
    /// both lists; RepositionChara and the counter label rely on this.
    /// </summary>
    private IList<Transform> mCharaImgList = new List<Transform>();
    private UIScrollView mParentScrollView;
    private UIDragScrollView mCharaDragScrollView;
    private MTitleDto mMTitleDto;
    private IList<MCharaDto> mMCharaDtoList;
    private IList<MGstoryDto> mMGstoryDtoList;
    private Transform mCharaGrid;
    private GameObject mCharaBase;
    private Transform mStoryGrid;
    private GameObject mStoryBase;
    private UIGrid mStoryGridClass;
    private TweenAlpha mStoryGridTween;
    /// <summary>
    /// Character whose stories are shown; mCenterCharaIndexTmp is the target character while a
    /// centering animation runs, and it is copied here only when the animation lands.
    /// </summary>
    private int mCenterCharaIndex;
    private int mCenterCharaIndexTmp;
    private UILabel mCharaNameLabel;
    private UILabel mCharaIntroductionNameLabel;
    private UILabel mCharaCountLabel;
    private UILabel mCharaCountMaxLabel;
    private UILabel mAllStoryLabel;
    private UILabel mNotPurchaseStoryLabel;
    private UILabel mPurchaseStoryLabel;
    private bool isSortAscending = true;
    private TweenRotation mSortArrowTween;
    /// <summary>
    /// Running story-list coroutine, kept so a new ShowGstory call can stop it before starting
    /// another on the same grid.
    /// </summary>
    private IEnumerator mShouGstoryTask;

    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    /// <summary>
    /// Title id for which the introduction button uses Message.TitleIntroduction and a centered
    /// label instead of the character-introduction text.
    /// </summary>
    private const int TITLE_KOICAFE = 48;

    //タブの内容でDB商品取得データを変更する
    //全商品(ALL),未購入商品(NOT_PURCHASE)購入済み商品(PURCHASE)
    private TAB nowSelectTab = TAB.ALL;

    private UILabel mExistStoryLabel;

    /// <summary>
    /// Part of the persistent key "TITLE_SORT_FLAG_{titleId}_TAB_{Tab}", so the sort choice is
    /// stored per title under this container's tab name.
    /// </summary>
    private string Tab = "MAIN";

    void Start()
    {
        // Converts screen-pixel pointer movement into carousel units against an 854-pixel
        // reference height; on a 1708-pixel-high screen the rate is 0.5, so a 20-pixel finger move
        // shifts the cells by 10.
        screenRate = 854f / Screen.height;

        // The stored value is the sort label text itself: only a match with NewStorySortLabel
        // switches to descending, any other stored value keeps ascending, and a missing value is
        // written as the release-order label. This must run before any row is created, because
        // CreateStory names rows by isSortAscending.
        if (SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab)))
        {
            //遷移前においておいたデータを元に現在の選択状態を行う
            if (SolteDor.VCPermanentData.GetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab)) == Message.NewStorySortLabel)
            {
                isSortAscending = false;
            }
        }
        else
        {
            SolteDor.VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab), Message.ReleaseSortLabel);
        }

        // A missing title id falls back to id 1 with error logs instead of stopping.
        int title_id = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
        if (title_id == 0)
        {
            Debug.LogError("SessionDataKey.TITLE_SCENE_TITLE_IDにID設定して遷移して下さい");
            title_id = 1;
            Debug.LogError("今はとりあえずID1として動かします");
        }
        // Without title master data or at least one character, the error scene is started and
        // setup ends here, leaving every UI reference below unset.
        mMTitleDto = MasterDao.MTitleDao.GetDto(title_id);
        if (mMTitleDto == null)
        {
            Debug.LogError("ERROR");
            StartCoroutine(CommonSceneManager.ErrorScene());
            return;
        }
        mMCharaDtoList = MasterDao.MCharaDao.GetDtoListTitle(title_id);
        if (mMCharaDtoList == null || mMCharaDtoList.Count <= 0)
        {
            Debug.LogError("ERROR");
            StartCoroutine(CommonSceneManager.ErrorScene());
            return;
        }

        // The page scroll view sits two levels up; OnPressChara detaches it from the carousel's
        // drag component while a character is dragged, and OnReleaseChara reattaches it.
        mParentScrollView = transform.parent.parent.GetComponent<UIScrollView>();

        mCharaGrid = this.transform.Find("CharaContainer/CharaGrid");
        mCharaBase = mCharaGrid.Find("CharaBase").gameObject;
        mCharaDragScrollView = transform.Find("CharaContainer").GetComponent<UIDragScrollView>();

        mStoryGrid = this.transform.Find("StoryGrid");
        mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
        mStoryGridTween = mStoryGrid.GetComponent<TweenAlpha>();
        mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();

        mCharaNameLabel = this.transform.Find("StoryHeader/CharaName").GetComponent<UILabel>();

        mSortArrowTween = this.transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<TweenRotation>();

        mCharaIntroductionNameLabel = this.transform.Find("CharaContainer/CharaButton/Name").GetComponent<UILabel>();
        mCharaCountLabel = this.transform.Find("CharaContainer/Count").GetComponent<UILabel>();
        mCharaCountMaxLabel = this.transform.Find("CharaContainer/CountMax").GetComponent<UILabel>();

        mAllStoryLabel = this.transform.Find("StoryRefine/All/Label").GetComponent<UILabel>();
        mNotPurchaseStoryLabel = this.transform.Find("StoryRefine/NotPurchase/Label").GetComponent<UILabel>();
        mPurchaseStoryLabel = this.transform.Find("StoryRefine/Purchase/Label").GetComponent<UILabel>();
        // The empty-list message is a label on the StoryGrid object itself; it stays blank until
        // ShowGstoryTask knows whether any row was built.
        mExistStoryLabel = this.transform.Find("StoryGrid").GetComponent<UILabel>();
        mExistStoryLabel.text = string.Empty;
        mExistStoryLabel.color = mMTitleDto.TextColor1;

        // The preselected character id is consumed: read, then reset to 0 so a later visit starts
        // from the first character unless it is set again. If no character matches, charaIndex
        // stays 0; if several match, the last one wins.
        int select_chara = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_SELECT_CHARA, 0);
        SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_CHARA, 0);
        int charaIndex = 0;
        int i = 0;
        foreach (var dto in mMCharaDtoList)
        {
            CreateChara(i, dto);
            if (dto.CharaId == select_chara)
            {
                charaIndex = i;
            }
            i++;
        }

        // With one character there is nothing to rotate, so both arrows are hidden; OnPressChara
        // also ignores drags in this case.
        if (mCharaImgList.Count <= 1)
        {
            transform.Find("CharaContainer/LeftButton").gameObject.SetActive(false);
            transform.Find("CharaContainer/RightButton").gameObject.SetActive(false);
        }

        // After cloning, the template leaves the grid and is disabled, so it is not laid out or
        // shown with the real cells.
        mCharaBase.transform.parent = transform;
        mCharaBase.SetActive(false);

        // Index 0 lays out the cells and loads stories at once. Any other index presses the right
        // button charaIndex times, queuing a centering animation that Update plays and that ends
        // in ShowGstory; for index 2 the first press sets the target offset to -110 and the
        // temporary index to 1, the second to -220 and 2.
        if (charaIndex == 0)
        {
            RepositionChara(0);
            ShowGstory(0);
        }
        else
        {
            //初期表示するキャラクターのIDがセットされている場合はそのキャラクターまで移動する。
            for (int a = 0; a < charaIndex; a++)
            {
                OnRightCharaButton();
            }
        }

        transform.Find("CharaContainer/Shadow1").GetComponent<UISprite>().color = mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow2").GetComponent<UISprite>().color = mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow3").GetComponent<UISprite>().color = mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow3").GetComponent<UISprite>().alpha = 0.25f;
        transform.Find("CharaContainer/Shadow4").GetComponent<UISprite>().color = mMTitleDto.BgColor1;
        transform.Find("CharaContainer/Shadow4").GetComponent<UISprite>().alpha = 0.25f;
        transform.Find("CharaContainer/CharaButton").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("CharaContainer/CharaButton/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor2;
        UILabel label = transform.Find("CharaContainer/CharaButton/Label").GetComponent<UILabel>();
        label.color = mMTitleDto.TextColor2;
        // The Label child's text and vertical position depend on the title: centered for
        // TITLE_KOICAFE, 12 units lower for every other title.
        if (mMTitleDto.TitleId == TITLE_KOICAFE)
        {
            label.text = Message.TitleIntroduction;
            label.transform.localPosition = Vector3.zero;
        }
        else
        {
            label.text = Message.CharaIntroduction;
            label.transform.localPosition = new Vector3(0f, -12f, 0f);
        }
        mCharaIntroductionNameLabel.color = mMTitleDto.TextColor2;

        //左
        mAllStoryLabel.color = mMTitleDto.BgColor4;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;

        mAllStoryLabel.text = Message.AllStoryButton;
        mNotPurchaseStoryLabel.text = Message.NotPurchaseStoryButton;
        mPurchaseStoryLabel.text = Message.PurchaseStoryButton;

        transform.Find("StoryRefine/All").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/NotPurchase").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/Purchase").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryRefine/All/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/NotPurchase/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/Purchase/Line").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);

        transform.Find("StoryHeader/Icon").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        mCharaNameLabel.color = mMTitleDto.TextColor1;

        transform.Find("StoryHeader/SelectBox").GetComponent<UISprite>().color = mMTitleDto.BgColor3;
        transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        transform.Find("StoryHeader/SelectBox/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
        UILabel releaseSortLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();

        // The header label must match isSortAscending, because OnSortButton decides which way to
        // toggle by comparing this text.
        if (isSortAscending)
        {
            releaseSortLabel.text = Message.ReleaseSortLabel;
        }
        else
        {
            releaseSortLabel.text = Message.NewStorySortLabel;
        }

        releaseSortLabel.color = mMTitleDto.TextColor1;

        mCharaCountLabel.color = mMTitleDto.TextColor2;
        mCharaCountMaxLabel.color = mMTitleDto.TextColor2;
    }

    /// <summary>
    /// Clones the carousel template into the grid, binds its tap to OnTapChara, greys it out with a
    /// coming-soon label when the character has no stories, and starts a lazy image load. The
    /// transform is appended to mCharaImgList, so call order sets carousel order.
    /// </summary>
    private void CreateChara(int index, MCharaDto dto)
    {
        GameObject createObject = Instantiate(mCharaBase, mCharaGrid);
        // Three-digit index name, e.g. 7 becomes "007".
        createObject.name = index.ToString("000");

        // The delegate targets the method by its name string and fills its first parameter with
        // this cell's index, so OnTapChara's name and int parameter must stay as they are.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapChara");
        eventDelegate.parameters[0].value = index;
        createObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        bool isComingSoon = false;
        //GstoryList取得して該当キャラのリストの数が0であればキャラ画像の色変更を行う
        int stroy_num = MasterDao.MGstoryDao.GetDtoListTitleChara(mMTitleDto.TitleId, dto.CharaId).Count;
        if (stroy_num == 0)
        {
            //キャラ画像の色をグレーにする
            UITexture charaTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
            charaTexture.shader = Shader.Find("Custom/Monochrome");
            charaTexture.color = Color.gray;
            //Coming Soon画像を表示する
            createObject.transform.Find("ComingSoon").gameObject.SetActive(true);
            createObject.transform.Find("ComingSoon").GetComponent<UILabel>().text = Message.CharaCommingSoon;
            //後でComing Soon画像を表示する場合でフェードイン処理を行う必要がある為、flagがた立てる
            isComingSoon = true;
        }

        //ALLFREE実施中であれば、キャラ紹介欄にてアナウンスを実施する
        DisplayAllFreeAnnounce(createObject, dto.CharaId);

        // Runs when the image arrives: it hides the loading indicator, keeps the widget height and
        // scales the width to the image's aspect ratio. For example, a widget height of 200 and an
        // 800x400 texture give a ratio of 0.5 and a width of 400.
        createObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, delegate (Texture2D texture)
        {
            // Loadingを非表示
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            //grayから通常の画像に切り替える
            UITexture charaTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
            charaTexture.mainTexture = texture;
            float ratio = (float)charaTexture.height / (float)texture.height;
            charaTexture.width = (int)((float)texture.width * ratio);
            //柄の色味が違ったので、ボックス内に収まるリサイズをやめて、周囲を切る側で対応
            charaTexture.uvRect = new Rect(0, 0, 0.99f, 0.99f);
            // Alpha starts at 0 and enabling the TweenAlpha fades the image in.
            charaTexture.alpha = 0;
            createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
            if (isComingSoon)
            {
                //Coming Soon画像にフェードイン処理を実施する
                createObject.transform.Find("ComingSoon").GetComponent<TweenAlpha>().enabled = true;
            }
        });
        mCharaImgList.Add(createObject.transform);
    }

    /// <summary>
    /// Stops an earlier rebuild before starting a new one, so rapid character or tab changes never
    /// run two rebuilds on the same grid at once.
    /// </summary>
    private void ShowGstory(int charaIndex)
    {
        if (mShouGstoryTask != null)
        {
            StopCoroutine(mShouGstoryTask);
        }
        mShouGstoryTask = ShowGstoryTask(charaIndex);
        StartCoroutine(mShouGstoryTask);
    }

    private IEnumerator ShowGstoryTask(int charaIndex)
    {
        // The story template leaves the grid and is hidden on every rebuild; otherwise the loop
        // below would destroy it with the old rows, and OnSortButton would meet a non-numeric
        // child name.
        mStoryBase.transform.parent = transform;
        mStoryBase.SetActive(false);

        MCharaDto dto = mMCharaDtoList[charaIndex];
        mCharaNameLabel.text = dto.Name;
        mCharaIntroductionNameLabel.text = dto.Name;
        // The counter is 1-based, e.g. the third of five characters shows "3" and "/5".
        mCharaCountLabel.text = (charaIndex + 1).ToString();
        mCharaCountMaxLabel.text = "/" + mCharaImgList.Count.ToString();

        //消すやつ
        if (0 < mStoryGrid.childCount)
        {
            foreach (Transform child in mStoryGrid)
            {
                Destroy(child.gameObject, mStoryGridTween.duration + 0.1f);
            }
            mStoryGridTween.from = 1;
            mStoryGridTween.to = 0;
            mStoryGridTween.ResetToBeginning();
            mStoryGridTween.PlayForward();
            yield return new WaitForSeconds(mStoryGridTween.duration + 0.1f);
        }

        // Character id 0 returns the title's common stories. If the selected character has no
        // stories, the coroutine ends here with the grid faded out and the empty-list label
        // unchanged.
        IList<MGstoryDto> commonList = MasterDao.MGstoryDao.GetDtoListTitleChara(mMTitleDto.TitleId, 0);
        IList<MGstoryDto> charaList = MasterDao.MGstoryDao.GetDtoListTitleChara(mMTitleDto.TitleId, dto.CharaId);
        if (charaList == null || charaList.Count <= 0)
        {
            yield break;
        }

        //本来のsortの順番に修正する
        IDictionary<int, int> genreSortMap = MasterDao.MGenreDao.GetGenreSortMap();
        IDictionary<int, IList<MGstoryDto>> dtoMapSort = new Dictionary<int, IList<MGstoryDto>>();

        int sortNumber = 0;

        //some_url?chara=1&start…でアクセスされた場合友達から渡されたgstoryIdが
        //リストに存在している場合一番後ろに必ず配置する処理のとき必要になる変数
        IDictionary<int, int> seriesKeyValuePairs = new Dictionary<int, int>();//?号:genreId,GstoryId
        IList<int> existSeriesKeyList = new List<int>();//キーが存在しているリスト
        IList<int> destroyExecutionKeyList = new List<int>();//save処理を発行するキーリスト

        //揃えたいものを揃える
        foreach (var dto1 in commonList)
        {
            // Common stories go into buckets first, so within a bucket they come before the
            // character's own stories.
            sortNumber = genreSortMap[dto1.GenreId];
            if (!dtoMapSort.ContainsKey(sortNumber))
            {
                dtoMapSort.Add(sortNumber, new List<MGstoryDto>());
            }
            dtoMapSort[sortNumber].Add(dto1);
            if (dto1.StoryType == 1)
            {
                seriesKeyValuePairs.Add(dto1.GenreId, dto1.GstoryId);
            }
        }

        //残りの読む処理
        foreach (var dto1 in charaList)
        {
            sortNumber = genreSortMap[dto1.GenreId];
            if (!dtoMapSort.ContainsKey(sortNumber))
            {
                dtoMapSort.Add(sortNumber, new List<MGstoryDto>());
            }
            dtoMapSort[sortNumber].Add(dto1);

            existSeriesKeyList.Add(dto1.GenreId);
        }

        //seriesKeyValuePairsと存在しているリストで引い算して、数を0以下であれば削除対象になる
        if (existSeriesKeyList.Count > 0)
        {
            // A common type-1 story is left out when the character has no story in its genre. For
            // example, common story 50 in genre 3 is dropped if the character's stories are only
            // in genres 4 and 5.
            foreach (KeyValuePair<int, int> pair in seriesKeyValuePairs)
            {
                if (!existSeriesKeyList.Contains(pair.Key))
                {
                    destroyExecutionKeyList.Add(pair.Value);
                }
            }
        }

        //最後まず残りの読む処理を入れる前提でリストに格納する
        mMGstoryDtoList = new List<MGstoryDto>();
        // mMGstoryDtoList holds every merged story regardless of tab; a row's index is its
        // position here, and OnTapStory, OnReadStory and the exchange handlers index this list
        // directly.
        foreach (KeyValuePair<int, int> pair in genreSortMap)
        {
            if (dtoMapSort.ContainsKey(pair.Key))
            {
                foreach (MGstoryDto listDto in dtoMapSort[pair.Key])
                {
                    if (!destroyExecutionKeyList.Contains(listDto.GstoryId))
                    {
                        mMGstoryDtoList.Add(listDto);
                    }
                }
            }
        }

        // storyIndex advances for every story, even those the tab filters out, so indexes stay
        // aligned with mMGstoryDtoList and filtered tabs leave gaps in row names, e.g. "000" and
        // "002" with no "001". Each story with Number 1 starts a new series band and increments
        // number; only that first story gets isNumberBand, so only its row shows the badge.
        int storyIndex = 0;
        int number = 0;
        bool isNumberBand = false;
        bool isAnyStory = false;
        foreach (MGstoryDto dto1 in mMGstoryDtoList)
        {
            //シリーズ設定されていればシリーズナンバーを繰り上げ
            if (dto1.Number == 1)
            {
                isNumberBand = true;
                number++;
            }
            // Purchase state is queried once per story and decides which tab includes it.
            bool isPurchase = UserDao.isGstoryPurchase(dto1.GstoryId);
            if (nowSelectTab == TAB.NOT_PURCHASE)
            {
                if (isPurchase == false)
                {
                    CreateStory(storyIndex, dto1, number, isNumberBand);
                    if (isAnyStory == false)
                        isAnyStory = true;
                }
            }
            //購入済みタブ選択時に購入済みでなければ一覧に追加しない
            else if (nowSelectTab == TAB.PURCHASE)
            {
                if (isPurchase == true)
                {
                    CreateStory(storyIndex, dto1, number, isNumberBand);
                    if (isAnyStory == false)
                        isAnyStory = true;
                }
            }
            else//ALLの場合
            {
                CreateStory(storyIndex, dto1, number, isNumberBand);
                if (isAnyStory == false)
                    isAnyStory = true;
            }
            storyIndex++;
            isNumberBand = false;
        }

        //タブ選択時に何も追加されていなかった場合
        if (isAnyStory == false)
        {
            // The empty-list message shows only when the tab filtered out every story.
            mExistStoryLabel.text = Message.NotExistStory;
        }
        else
        {
            mExistStoryLabel.text = string.Empty;
        }

        // Rows snap into place without animation, then the whole grid fades in from 0 to 1.
        mStoryGridClass.animateSmoothly = false;
        mStoryGridClass.Reposition();

        mStoryGridTween.from = 0;
        mStoryGridTween.to = 1;
        mStoryGridTween.ResetToBeginning();
        mStoryGridTween.PlayForward();
    }

    /// <summary>
    /// Builds one story row. index is the story's position in mMGstoryDtoList, num is its series
    /// number, and flag shows the number badge.
    /// </summary>
    private void CreateStory(int index, MGstoryDto dto, int num, bool flag)
    {
        GameObject createObject = Instantiate(mStoryBase, mStoryGrid);
        // In ascending order the name is the index; in descending order it is 999 minus the index,
        // e.g. 4 becomes "995", so later stories get smaller names. The same formula is repeated
        // in UpdateGstoryPurchaseState and reversed in OnSortButton.
        if (isSortAscending)
        {
            createObject.name = index.ToString("000");
        }
        else
        {
            createObject.name = (999 - index).ToString("000");
        }

        // Row backgrounds alternate by index parity between BgColor2 and BgColor1.
        if (index % 2 == 0)
        {
            createObject.GetComponent<UISprite>().color = mMTitleDto.BgColor2;
        }
        else
        {
            createObject.GetComponent<UISprite>().color = mMTitleDto.BgColor1;
        }
        UILabel storyName = createObject.transform.Find("Name").GetComponent<UILabel>();
        storyName.text = dto.Name;
        storyName.color = mMTitleDto.TextColor1;

        createObject.transform.Find("Arrow").GetComponent<UISprite>().color = mMTitleDto.TextColor2;

        // The three listed story types hide the rating. Other types show RatingAverage as a
        // fraction of 5, e.g. 3.5 fills 0.7 of the bar, plus the rating count in parentheses.
        if (dto.StoryType == (int)StoryHelper.STORY_TYPE.TUYOKISS
            || dto.StoryType == (int)StoryHelper.STORY_TYPE.ZYOUNETSU
            || dto.StoryType == (int)StoryHelper.STORY_TYPE.KOKORO)
        {
            createObject.transform.Find("Rating").gameObject.SetActive(false);
            createObject.transform.Find("RatingCount").gameObject.SetActive(false);
        }
        else
        {
            UIProgressBar ratingBar = createObject.transform.Find("Rating").GetComponent<UIProgressBar>();
            ratingBar.value = (float)dto.RatingAverage / (float)5;
            ratingBar.foregroundWidget.color = mMTitleDto.TextColor1;
            ratingBar.backgroundWidget.color = mMTitleDto.TextColor1;

            UILabel ratingCountLabel = createObject.transform.Find("RatingCount").GetComponent<UILabel>();
            ratingCountLabel.text = "(" + dto.RatingCount.ToString() + ")";
            ratingCountLabel.color = mMTitleDto.TextColor1;
        }

        // The detail ribbon appears only when the story has non-empty Detail text.
        if (!string.IsNullOrEmpty(dto.Detail))
        {
            GameObject detail = createObject.transform.Find("Detail").gameObject;
            UILabel detailLabel = detail.GetComponent<UILabel>();
            detailLabel.text = dto.Detail;
            detailLabel.color = mMTitleDto.TextColor2;
            detail.transform.Find("Ribbon").GetComponent<UISprite>().color = mMTitleDto.BgColor4;
            detail.SetActive(true);
        }

        // TUYOKISS stories and stories with PlayLimitStoryFlag 1 get no read or exchange handlers,
        // and their buttons stay as cloned from the template.
        if (dto.StoryType != (int)StoryHelper.STORY_TYPE.TUYOKISS
            && dto.PlayLimitStoryFlag != 1)
        {
            bool isSale = false;
            // A row counts as on sale when a pre-sale point value exists or a time sale is
            // running; the flag is passed through OnExchangeStory to the exchange popup.
            if (dto.SaleBeforeExchangePoint > 0
                || UserDao.isGstoryTimeSale(dto.GstoryId))
            {
                isSale = true;
            }

            GameObject readButton = createObject.transform.Find("ReadButton").gameObject;
            UILabel readButtonLabel = readButton.transform.Find("Label").GetComponent<UILabel>();
            readButtonLabel.color = mMTitleDto.TextColor1;
            readButton.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
            readButton.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            // Both buttons carry the row index; the exchange button also carries the story id and
            // the sale flag, matching OnExchangeStory's three parameters.
            EventDelegate readButtonEvent = new EventDelegate(this, "OnReadStory");
            readButtonEvent.parameters[0].value = index;
            readButton.GetComponent<UIEventTrigger>().onClick.Add(readButtonEvent);

            GameObject exchangeButton = createObject.transform.Find("ExchangeButton").gameObject;
            UILabel exchangeButtonLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();
            exchangeButtonLabel.color = mMTitleDto.TextColor1;
            exchangeButton.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;
            exchangeButton.GetComponent<UISprite>().color = mMTitleDto.BgColor3;
            EventDelegate exchangeEvent = new EventDelegate(this, "OnExchangeStory");
            exchangeEvent.parameters[0].value = index;
            exchangeEvent.parameters[1].value = dto.GstoryId;
            exchangeEvent.parameters[2].value = isSale;//セール中の表示にするかの判定
            exchangeButton.GetComponent<UIEventTrigger>().onClick.Add(exchangeEvent);

            bool isPurchase = UserDao.isGstoryPurchase(dto.GstoryId);
            // The read button shows when the story is purchased or has a free chapter. The label
            // is chosen in this order: purchased or free of points gives Read, either all-free
            // campaign flag gives AllFreeRead, and anything else gives TrialRead.
            // UpdateGstoryPurchaseState repeats these branches, so the two must change together.
            if (isPurchase || dto.FreeChapterId != 0)
            {
                if (isPurchase)
                {
                    readButtonLabel.text = Message.Read;
                }
                else if (dto.ExchangePoint <= 0)
                {
                    readButtonLabel.text = Message.Read;
                }
                else if (dto.AllStoryFreeFlag == (int)AllFreeCampaignDao.ALL_FREE_STORY.FREE_INCLUDE)
                {
                    readButtonLabel.text = Message.AllFreeRead;
                }
                else if (dto.AllStoryFreeFlag == (int)AllFreeCampaignDao.ALL_FREE_STORY.FREE_EXCLUDE)
                {
                    readButtonLabel.text = Message.AllFreeRead;
                }
                else
                {
                    readButtonLabel.text = Message.TrialRead;
                }

                readButton.SetActive(true);
            }
            // The exchange button appears only for unpurchased stories that cost points, with the
            // cost formatted into ExchangePointText.
            if (isPurchase == false && 0 < dto.ExchangePoint)
            {
                exchangeButtonLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
                exchangeButton.SetActive(true);

                //交換券セール中はセール中を知らせる表示をする
                if (isSale)
                {
                    Transform saleObject = exchangeButton.transform.Find("SaleObject");
                    UILabel beforePoint = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                    UILabel afterPoint = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                    UILabel discountPoint = saleObject.Find("DiscountLabel").GetComponent<UILabel>();

                    // A master-data sale takes precedence over a time sale. The discount is the
                    // old price minus the current price, e.g. 300 before and 200 now shows 100
                    // off. The time-sale branch uses BaseExchangePoint minus the time-sale point
                    // instead.
                    if (dto.SaleBeforeExchangePoint > 0)
                    {
                        int discountValue = dto.SaleBeforeExchangePoint - dto.ExchangePoint;
                        beforePoint.text = string.Format(Message.ExchangePointText, dto.SaleBeforeExchangePoint);
                        afterPoint.text = string.Format(Message.SaleAfterPoint, dto.ExchangePoint);
                        discountPoint.text = string.Format(Message.SaleDiscountPoint, discountValue);

                        beforePoint.color = mMTitleDto.TextColor1;
                        afterPoint.color = mMTitleDto.TextColor1;
                        saleObject.Find("LineSprite").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

                        //ガード
                        if (discountValue > 0)
                        {
                            // The sale panel replaces the plain label only for a positive
                            // discount; otherwise the plain label stays, even though the sale
                            // texts were filled in.
                            exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                            saleObject.gameObject.SetActive(true);
                        }
                    }
                    else if (UserDao.isGstoryTimeSale(dto.GstoryId))
                    {
                        int timeSalePoint = UserDao.GetTimeSalePoint(dto.GstoryId);
                        int discountValue = dto.BaseExchangePoint - timeSalePoint;
                        beforePoint.text = string.Format(Message.ExchangePointText, dto.BaseExchangePoint);
                        afterPoint.text = string.Format(Message.SaleAfterPoint, timeSalePoint);
                        discountPoint.text = string.Format(Message.SaleDiscountPoint, discountValue);

                        beforePoint.color = mMTitleDto.TextColor1;
                        afterPoint.color = mMTitleDto.TextColor1;
                        saleObject.Find("LineSprite").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

                        //ガード
                        if (discountValue > 0)
                        {
                            exchangeButton.transform.Find("Label").gameObject.SetActive(false);
                            saleObject.gameObject.SetActive(true);
                        }
                    }
                }

            }
        }

        // Tapping the row itself, rather than its buttons, opens the story detail popup.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapStory");
        eventDelegate.parameters[0].value = index;
        UIEventTrigger eventTrigger = createObject.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Add(eventDelegate);

        //次にその処理がDragStartメソッドで行われてるので、継承してもらう作業を行う。
        TitleSceneController controller = GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
        // Row drags are forwarded to the TitleSceneController on the object named "Controller":
        // drag start goes to OnDragStart and drag end to FricChangeTab. The controller is looked
        // up once per row.
        EventDelegate eventDragStart = new EventDelegate(controller, "OnDragStart");
        eventTrigger.onDragStart.Add(eventDragStart);

        EventDelegate eventDragEnd = new EventDelegate(controller, "FricChangeTab");
        eventTrigger.onDragEnd.Add(eventDragEnd);

        // Icon loading follows the carousel pattern: hide the loading indicator, set the texture
        // at alpha 0, then fade it in.
        createObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, delegate (Texture2D texture)
        {
            // Loadingを非表示
            createObject.transform.Find("Loading").gameObject.SetActive(false);

            UITexture icon = createObject.transform.Find("Icon").GetComponent<UITexture>();
            icon.mainTexture = texture;
            icon.alpha = 0;
            createObject.transform.Find("Icon").GetComponent<TweenAlpha>().enabled = true;
        });

        // The NEW band follows NewStoryFlag, and the number badge shows only on a series band's
        // first row.
        createObject.transform.Find("NewBand").gameObject.SetActive(dto.NewStoryFlag);
        if (flag == true)
        {
            createObject.transform.Find("Number").gameObject.SetActive(true);
            createObject.transform.Find("Number/Label").GetComponent<UILabel>().text = num.ToString();
        }
        // The template is inactive, so the clone must be activated once it is filled in.
        createObject.SetActive(true);
    }

    public void OnTapChara(int index)
    {
        MCharaDto dto = mMCharaDtoList[index];
    }

    /// <summary>
    /// Records the route, then opens the detail popup for the story at this index. Its close
    /// callback rebuilds the list for the current center character, so the rows re-read purchase
    /// state.
    /// </summary>
    public void OnTapStory(int index)
    {
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_TITLE_MAIN_CONTAINER);
        MGstoryDto dto = mMGstoryDtoList[index];
        StoryDetailPopup popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), delegate //閉じられた時のコールバック
        {
            //起動した時の情報で再度表示を行う
            ShowGstory(mCenterCharaIndex);
        }).GetComponent<StoryDetailPopup>();

        //セット
        popup.ShowStoryDetailPopup(dto.GstoryId);
    }

    public void OnExchangeStory(int index, int storyId, bool saleFlag)
    {
        // Records the exchange route, then runs the coupon check as a coroutine, because it waits
        // on a server request.
        EventLogDao.SetExchageRoute(EventLogDao.ROUTE_TITLE_MAIN_CONTAINER);
        StartCoroutine(CouponCheck(index, storyId, saleFlag));
    }

    //キャンペーン交換券確認処理。完了したらコイン交換ポップアップ表示
    public IEnumerator CouponCheck(int index, int storyId,bool saleFlag)
    {
        // Clears the coupon DAO's previous result before requesting coupons for this story, and
        // waits for the request to finish.
        GetCouponListDao.Reset();
        Dictionary<string, System.Object> queryData = new Dictionary<string, System.Object>();
        queryData.Add("m_gstory_id", storyId);
        yield return StartCoroutine(GetCouponListDao.Using(queryData));

        //交換券を持っているか
        if (GetCouponListDao.GetCouponList.Count != 0)
        {
            // With at least one coupon, the coupon exchange popup opens for one item of the
            // returned item id; with none, the point exchange popup opens instead. Either close
            // callback refreshes only this row.
            int getItemId = GetCouponListDao.MExchangeGetItemId;
            int getItemNum = 1;

            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"), delegate //閉じられた時のコールバック
           {
               //起動した時の情報で再度表示を行う
               UpdateGstoryPurchaseState(index);
           }).GetComponent<GstoryExchangeCouponPopup>()
             .SetLayout(getItemId, storyId, getItemNum, index, saleFlag);
        }
        else
        {
            //購入ポップアップを表示
            SetPurchaseButton(index);
        }
    }

    //交換ボタンを押した際に出すポップアップ
    public void SetPurchaseButton(int index)
    {
        //交換処理を行う
        MGstoryDto dto = mMGstoryDtoList[index];

        // Opens the point exchange popup for the story at index; when it closes, only that row's
        // buttons are refreshed.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), delegate //閉じられた時のコールバック
        {
            //起動した時の情報で再度表示を行う
            UpdateGstoryPurchaseState(index);
        }).GetComponent<GstoryExchangePopup>()
          .SetData(dto.GstoryId);
    }

    //ポップアップが閉じられた際に表示を切りかえる処理
    private void UpdateGstoryPurchaseState(int index)
    {
        // Stories that never got read or exchange handlers in CreateStory are skipped.
        MGstoryDto dto = mMGstoryDtoList[index];
        if (dto.StoryType == (int)StoryHelper.STORY_TYPE.TUYOKISS
            || dto.PlayLimitStoryFlag == 1)
        {
            return;
        }
        //表示を変更するため対象を見る。soortされるのでそのままじゃ見つけられない
        string targetNum = "";
        // The row is found by rebuilding its name from the index and the current sort direction;
        // rows renamed by OnSortButton match, because both sides use the same 999-minus rule.
        if (isSortAscending)
        {
            targetNum = index.ToString("000");
        }
        else
        {
            targetNum = (999 - index).ToString("000");
        }
        GameObject target = mStoryGrid.Find(targetNum).gameObject;

        GameObject readButton = target.transform.Find("ReadButton").gameObject;
        UILabel readButtonLabel = readButton.transform.Find("Label").GetComponent<UILabel>();

        GameObject exchangeButton = target.transform.Find("ExchangeButton").gameObject;
        UILabel exchangeButtonLabel = exchangeButton.transform.Find("Label").GetComponent<UILabel>();

        // This repeats CreateStory's read-label rules, but here the exchange button is hidden once
        // it is no longer needed, and the sale panel is not recomputed.
        bool isPurchase = UserDao.isGstoryPurchase(dto.GstoryId);
        if (isPurchase || dto.FreeChapterId != 0)
        {
            if (isPurchase)
            {
                readButtonLabel.text = Message.Read;
            }
            else if (dto.ExchangePoint <= 0)
            {
                readButtonLabel.text = Message.Read;
            }
            else if (dto.AllStoryFreeFlag == (int)AllFreeCampaignDao.ALL_FREE_STORY.FREE_INCLUDE)
            {
                readButtonLabel.text = Message.AllFreeRead;
            }
            else if (dto.AllStoryFreeFlag == (int)AllFreeCampaignDao.ALL_FREE_STORY.FREE_EXCLUDE)
            {
                readButtonLabel.text = Message.AllFreeRead;
            }
            else
            {
                readButtonLabel.text = Message.TrialRead;
            }
            readButton.SetActive(true);
        }
        if (isPurchase == false && 0 < dto.ExchangePoint)
        {
            exchangeButtonLabel.text = string.Format(Message.ExchangePointText, dto.ExchangePoint.ToString());
            exchangeButton.SetActive(true);
        }
        else
        {
            exchangeButton.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the user's continue position and chapter story type for this story, stores them in
    /// session data through StoryHelper, and then loads the story scene, which reads them from
    /// there.
    /// </summary>
    public void OnReadStory(int index)
    {
        //試し読みを行う場合はScenarioIndexを0にする。購入してる場合はSeessionに入ってる。
        //SessionDataKey.STORY_SCENE_GSTORY_IDはStory/StorySceneController.csで利用されている
        //IsContinuePlayはChapterSceneController.csで利用されている
        MGstoryDto dto = mMGstoryDtoList[index];
        int continueScenarioIndex = UserDao.GetGstoryContinueScenario(dto.GstoryId);
        int continueChapterStoryType = UserDao.GetGstoryContinueChapterStoryType(dto.GstoryId);
        StoryHelper.SetContinueSession(dto.GstoryId, continueScenarioIndex);
        StoryHelper.SetSpecialStorySession(dto.StoryType,continueChapterStoryType);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// Starts a possible carousel drag: it records the pointer, zeroes the totals and detaches the
    /// page scroll view. With mIsCheckScroll set, Update first decides whether the gesture is
    /// horizontal or vertical.
    /// </summary>
    public void OnPressChara()
    {
        if (mCharaImgList.Count <= 1)
        {
            return;
        }

        mIsDragChara = true;
        mIsCheckScroll = true;
        mBeforeX = Input.mousePosition.x;
        mBeforeY = Input.mousePosition.y;
        mTotalX = 0;
        mTotalY = 0;
        mCharaDragScrollView.scrollView = null;
    }

    /// <summary>
    /// Snaps the carousel to the first cell within half a cell of center. A cell already at 0 only
    /// updates the center index and reloads stories if it changed. Otherwise the target offset
    /// moves that cell to 0; e.g. with center 0 and a drag of -70, cell 1 sits at 40, so the target
    /// becomes -110. If no cell is in range, no snap is scheduled. The page scroll view is
    /// reattached either way.
    /// </summary>
    public void OnReleaseChara()
    {
        mIsDragChara = false;
        int i = 0;
        foreach (Transform trans in mCharaImgList)
        {
            if (Mathf.Abs(trans.localPosition.x) < CHARA_CELL / 2)
            {
                if (trans.localPosition.x == 0)
                {
                    if (mCenterCharaIndex != i)
                    {
                        mCenterCharaIndex = i;
                        ShowGstory(mCenterCharaIndex);
                    }
                    break;
                }
                mCenterCharaIndexTmp = i;
                mCenteringX = mTotalX - trans.localPosition.x;
                mIsCentering = true;
                break;
            }
            i++;
        }
        mCharaDragScrollView.scrollView = mParentScrollView;
    }

    /// <summary>
    /// Drag and centering state shared by OnPressChara, OnReleaseChara, the arrow buttons and
    /// Update. mTotalX is the offset of all cells from the layout that puts mCenterCharaIndex at 0,
    /// and mCenteringX is the offset a centering animation moves toward.
    /// </summary>
    private float screenRate = 1.0f;
    private bool mIsDragChara;
    private bool mIsCheckScroll;

    private bool mIsCentering;
    private float mBeforeX;
    private float mBeforeY;
    private float mTotalX;
    private float mTotalY;
    private float mCenteringX;
    /// <summary>
    /// While dragging, horizontal movement accumulates in scaled units. Until it reaches 10, the
    /// direction is undecided: 10 units of vertical movement first releases the carousel so the
    /// page can scroll, and the cells do not move yet. Once horizontal wins, the cells follow the
    /// full total, so the first repositioning jumps by the movement made before the threshold.
    /// </summary>
    private void Update()
    {
        if (mIsDragChara)
        {
            float moveX = (Input.mousePosition.x - mBeforeX) * screenRate;
            mBeforeX = Input.mousePosition.x;
            mTotalX += moveX;

            if (mIsCheckScroll)
            {
                float moveY = (Input.mousePosition.y - mBeforeY) * screenRate;
                mBeforeY = Input.mousePosition.y;
                mTotalY += moveY;

                if (10 <= Mathf.Abs(mTotalX))
                {
                    mIsCheckScroll = false;
                }
                else
                {
                    if (10 <= Mathf.Abs(mTotalY))
                    {
                        OnReleaseChara();
                    }
                    return;
                }
            }

            if (moveX != 0)
            {
                RepositionChara(mTotalX);
            }
        }
        else if (mIsCentering)
        {
            // Centering moves 5 cells per second (550 units per second) toward the target and
            // clamps at the target so it never overshoots.
            float speed = CHARA_CELL * Time.deltaTime * 5;
            if (mCenteringX < mTotalX)
            {
                mTotalX -= speed;
                if (mTotalX < mCenteringX)
                {
                    mTotalX = mCenteringX;
                }
            }
            else
            {
                mTotalX += speed;
                if (mCenteringX < mTotalX)
                {
                    mTotalX = mCenteringX;
                }
            }

            RepositionChara(mTotalX);

            // When the target is reached, the pending index becomes the center, stories reload
            // only if the index changed, and centering ends. mTotalX keeps its value, and the
            // cells stay where they are until the next drag or button press resets it.
            if (mCenteringX == mTotalX)
            {
                if (mCenterCharaIndex != mCenterCharaIndexTmp)
                {
                    mCenterCharaIndex = mCenterCharaIndexTmp;
                    ShowGstory(mCenterCharaIndex);
                }
                mCenteringX = 0;
                mIsCentering = false;
            }
        }
    }

    /// <summary>
    /// Places cell i at (i - center) * 110 plus the offset, then wraps the value into the range
    /// from -limit to +limit, where limit is count * 110 / 2. With 4 cells the limit is 220, and an
    /// offset of -300 on cell 0 wraps -300 to 140, one full loop of 440 later.
    /// </summary>
    private void RepositionChara(float moveTotalX)
    {
        float distanceLimit = mCharaImgList.Count * CHARA_CELL / 2;
        float distanceMin = -distanceLimit;
        int i = 0;
        foreach (Transform trans in mCharaImgList)
        {
            float distance = (i - mCenterCharaIndex) * CHARA_CELL + moveTotalX;
            if (distanceLimit < distance)
            {
                while (distanceLimit < distance)
                {
                    distance = distanceMin + (distance - distanceLimit);
                }
            }
            else if (distance < distanceMin)
            {
                while (distance < distanceMin)
                {
                    distance = distanceLimit - (distanceMin - distance);
                }
            }
            trans.localPosition = new Vector3(distance, 0, 0);
            i++;
        }
    }

    /// <summary>
    /// Toggles the sort by comparing the header text, stores the new label under the same key Start
    /// reads, and flips each row's name to 999 minus its number ("004" becomes "995" and back).
    /// int.Parse needs every grid child to have a numeric name. The arrow tween and the flag flip
    /// next, and then the grid repositions with animation so the rows slide into the new order.
    /// </summary>
    public void OnSortButton()
    {
        UILabel releaseSortLabel = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();

        if (releaseSortLabel.text == Message.ReleaseSortLabel)
        {
            releaseSortLabel.text = Message.NewStorySortLabel;
            SolteDor.VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab), Message.NewStorySortLabel);
        }
        else
        {
            releaseSortLabel.text = Message.ReleaseSortLabel;
            SolteDor.VCPermanentData.SetData(string.Format("TITLE_SORT_FLAG_{0}_TAB_{1}", SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID), Tab), Message.ReleaseSortLabel);
        }

        if (0 < mStoryGrid.childCount)
        {
            foreach (Transform child in mStoryGrid)
            {
                child.name = (999 - int.Parse(child.name)).ToString("000");//normal整数値 - 数字
            }
        }

        if (isSortAscending)
        {
            mSortArrowTween.PlayReverse();
            isSortAscending = false;
        }
        else
        {
            mSortArrowTween.PlayForward();
            isSortAscending = true;
        }

        if (0 < mStoryGrid.childCount)
        {
            mStoryGridClass.animateSmoothly = true;
            mStoryGridClass.Reposition();
        }
    }

    /// <summary>
    /// The popup opens only when the first introduction image URL is non-empty. The view is then
    /// logged with extra data in the form "|title=&lt;id&gt;|chara=&lt;id&gt;|".
    /// </summary>
    public void OnIntroductionButton()
    {
        MCharaDto dto = mMCharaDtoList[mCenterCharaIndex];
        if (0 < dto.IntroductionImgUrl1.Length)
        {

            CharaIntroductionPopup popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CharaIntroductionPopup"), null).GetComponent<CharaIntroductionPopup>();
            popup.SetUrl(dto.IntroductionImgUrl1, dto.IntroductionImgUrl2);
            //EventLogメソッド用
            string other = "|title=" + SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) + "|chara=" + dto.CharaId + "|";
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_POPUP_VIEW, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "", other));
        }
    }

    /// <summary>
    /// Repeated taps during an animation move the target one more cell each. Otherwise centering
    /// starts from offset 0 toward +110, which slides the cells right to show the previous
    /// character. The pending index wraps from 0 to count - 1.
    /// </summary>
    public void OnLeftCharaButton()
    {
        if (mIsCentering)
        {
            mCenteringX += CHARA_CELL;
        }
        else
        {
            mTotalX = 0;
            mCenteringX = CHARA_CELL;
            mIsCentering = true;
        }
        mCenterCharaIndexTmp--;
        if (mCenterCharaIndexTmp < 0)
        {
            mCenterCharaIndexTmp = mCharaImgList.Count - 1;
        }
    }

    /// <summary>
    /// Mirror of OnLeftCharaButton: the target moves one cell left to show the next character, and
    /// the pending index wraps from count - 1 to 0.
    /// </summary>
    public void OnRightCharaButton()
    {
        if (mIsCentering)
        {
            mCenteringX -= CHARA_CELL;
        }
        else
        {
            mTotalX = 0;
            mCenteringX = -CHARA_CELL;
            mIsCentering = true;
        }
        mCenterCharaIndexTmp++;
        if (mCharaImgList.Count <= mCenterCharaIndexTmp)
        {
            mCenterCharaIndexTmp = 0;
        }
    }

    /// <summary>
    /// Shows the free-campaign announcement on a carousel cell when any of the character's stories
    /// is a series with the FREE_INCLUDE flag. It is hidden when the character has no stories;
    /// otherwise, with no match, the label is left as cloned.
    /// </summary>
    private void DisplayAllFreeAnnounce(GameObject charaBase, int charaId)
    {
        //交換ポイントキャンペーンはいらない
        //フリーチャプターのみの場合はいらない
        //定常要素であればいらない、
        Transform freeAnnounceLabel = charaBase.transform.Find("FreeAnnounceLabel");
        IList<MGstoryDto> charaList = MasterDao.MGstoryDao.GetDtoListTitleChara(mMTitleDto.TitleId, charaId);
        if (charaList == null || charaList.Count <= 0)
        {
            freeAnnounceLabel.gameObject.SetActive(false);
            return;
        }
        foreach (MGstoryDto dto in charaList)
        {
            //全話無料中でシリーズがキャンペーン中であれば
            if ((dto.AllStoryFreeFlag == (int)AllFreeCampaignDao.ALL_FREE_STORY.FREE_INCLUDE
                && dto.StoryType == (int)StoryHelper.STORY_TYPE.SERIES))
            {
                UILabel campaignLabel = freeAnnounceLabel.Find("Label").GetComponent<UILabel>();
                campaignLabel.text = Message.FreeAnnounceLabel;
                campaignLabel.color = mMTitleDto.TextColor2;
                freeAnnounceLabel.GetComponent<UISprite>().color = mMTitleDto.BgColor4;
                freeAnnounceLabel.gameObject.SetActive(true);
            }
        }
    }

    #region タブ閲読処理

    /// <summary>
    /// Each tab handler sets the filter and rebuilds the list for the current center character. The
    /// selected tab's label gets BgColor4 and only its underline shows; the sort direction and the
    /// center character stay unchanged.
    /// </summary>
    public void OnTapAllStory()
    {
        nowSelectTab = TAB.ALL;
        ShowGstory(mCenterCharaIndex);

        //左
        mAllStoryLabel.color = mMTitleDto.BgColor4;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;

        transform.Find("StoryRefine/All/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);

    }

    /// <summary>
    /// Shows only stories not yet purchased; the row indexes still refer to the full
    /// mMGstoryDtoList.
    /// </summary>
    public void OnTapNotPurchaseStory()
    {
        nowSelectTab = TAB.NOT_PURCHASE;
        ShowGstory(mCenterCharaIndex);

        //全ストーリー
        mAllStoryLabel.color = mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = mMTitleDto.BgColor4;
        mPurchaseStoryLabel.color = mMTitleDto.TextColor1;

        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(true);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows only purchased stories; if there are none, ShowGstoryTask displays the empty-list
    /// message.
    /// </summary>
    public void OnTapPurchaseStory()
    {
        nowSelectTab = TAB.PURCHASE;
        ShowGstory(mCenterCharaIndex);

        //左
        mAllStoryLabel.color = mMTitleDto.TextColor1;
        mNotPurchaseStoryLabel.color = mMTitleDto.TextColor1;
        mPurchaseStoryLabel.color = mMTitleDto.BgColor4;

        transform.Find("StoryRefine/All/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/NotPurchase/Line").gameObject.SetActive(false);
        transform.Find("StoryRefine/Purchase/Line").gameObject.SetActive(true);
    }

    #endregion
}
