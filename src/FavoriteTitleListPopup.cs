/*
 * Builds a scrollable list of the user's favorite titles. It clones a hidden template panel for
 * each entry in UserDao.TitleFavoriteList whose value is 1, loads two images into each clone, and
 * opens the title scene when a clone is tapped. Awake hides the scroll panel, fills the captions
 * and builds the list; the panel is shown and the grid laid out only after every clone exists.
 */
using UnityEngine;
using SolteDor;
using System.Collections.Generic;
using System;

public class FavoriteTitleListPopup : MonoBehaviour
{
    // ポップアップ表示に必要なパーツたち
    [SerializeField] Transform scrollPanel;
    Dictionary<int, int> titleIdList;

    // マスタ情報用
    MTitleDto mTitle;

    // 生成に必要なパーツ
    private GameObject panelBase;
    private Transform grid;

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    public void Awake()
    {
        scrollPanel.gameObject.SetActive(false);
        // The template stays inactive, and each clone is activated on its own.
        panelBase = scrollPanel.Find("Grid/TitleButtonBase").gameObject;
        panelBase.SetActive(false);
        grid = scrollPanel.Find("Grid");

        // テキスト
        transform.Find("0Announce/Label").GetComponent<UILabel>().text = Message.FavoriteTitleListMessage;
        transform.Find("BookchelfButton/Button/Label").GetComponent<UILabel>().text = Message.FavoriteTitleListToBookshelfMessage;

        // 作品の作成
        CreateFavoriteTitleList();
    }

    // お気に入り作品を全部作る
    public void CreateFavoriteTitleList()
    {
        // お気に入り作品一覧を取り出して、選ばれてる作品を取り出す
        foreach (var titleDicId in UserDao.TitleFavoriteList)
        {
            // Keys and values go through Convert.ToInt32, and only entries whose value is 1 get a
            // panel.
            if (Convert.ToInt32(titleDicId.Value) == 1)
            {
                // 作り方を関数化
                SetFavoriteLayout(Convert.ToInt32(titleDicId.Key));
            }
        }

        // レイアウトはリストが作り終わってから
        scrollPanel.gameObject.SetActive(true);
        // Repositioning once after all clones are in place lays out the grid in a single pass.
        grid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// お気に入り作品を作成
    /// </summary>
    public void SetFavoriteLayout(int dicId)
    {
        // 作品情報を取得
        mTitle = MasterDao.MTitleDao.GetDto(dicId);

        // とりあえず生成
        GameObject panel = Instantiate(panelBase, grid);

        // 初期化
        panel.name = dicId.ToString().PadLeft(3, '0');
        panel.SetActive(true);

        // スケールをクローン元に合わせない
        panel.transform.localScale = new Vector3(1, 1, 1);

        // The delegate finds OnTapTitle by its name, so renaming that method breaks the tap;
        // parameters[0] binds its titleId argument to this title's ID.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapTitle");

        eventDelegate.parameters[0].value = mTitle.TitleId;

        panel.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // テクスチャを指定
        panel.AddComponent<LazyLoadTexture>().SetUrl(mTitle.ImgUrl,
           (Texture2D texture) =>
           {
               // The title image goes into the inner Texture widget.
               panel.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
           });

        // 無理矢理アニメーションをつける
        panel.AddComponent<LazyLoadTexture>().SetUrl(mTitle.IntroImgUrl,
           (Texture2D texture) =>
           {
               // テクスチャ準備できたからLoadingは非表示
               panel.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
               // The intro image comes from a second LazyLoadTexture. When it arrives, the loading
               // indicator is hidden and TitleTexture's TweenAlpha is enabled to fade it in.
               panel.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
               panel.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
           });

    }

    /// <summary>
    /// [閉じる]ボタンをタップ
    /// </summary>
    public void OnTapCloseButton()
    {
        // ポップアップを閉じる
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// 作品をタップ
    /// </summary>
    void OnTapTitle(int titleId)
    {
        // タイトルシーンに遷移
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        // The chosen title ID reaches the title scene through session data.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
    }

    /// <summary>
    /// 本棚ボタンをタップ
    /// </summary>
    public void OnTapBookshelf()
    {
        // The bookshelf opens on its new-story tab.
        SessionData.Set<int>(SessionDataKey.BOOKSHELF_SELECT_TAB, BookshelfSceneController.NEW_STORY_TAB);
        //本棚ページに遷移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
    }
}
