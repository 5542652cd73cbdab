using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The title page: three tabs (the title's top, its main stories by character, its spin-offs),
/// each shown by its container. A horizontal flick over the page moves to the neighbouring tab;
/// the containers pass drags on their buttons here (OnDragStart, FricChangeTab).
/// </summary>
public class TitleSceneController : MonoBehaviour
{
    /// <summary>
    /// Tab numbers as SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW holds them.
    /// </summary>
    private enum TAB
    {
        TOP = 1,
        MAIN = 2,
        SUB = 3,
    }

    /// <summary>
    /// A drag shorter than this (screen pixels) changes no tab.
    /// </summary>
    private const float FLICK_DISTANCE = 100f;

    /// <summary>
    /// The tab pages sit side by side in the scene's scroll view.
    /// </summary>
    private const string PAGE_PATH = "UIRoot/MainCamera/ScrollView/Grid/";

    private TitleTopContainer topContainer;

    /// <summary>
    /// The top page's parts hidden while another tab shows.
    /// </summary>
    private List<Transform> hiddenTopParts = new List<Transform>();

    private TitleMainContainer mainContainer;

    private TitleSubContainer subContainer;

    private TAB currentTab;

    /// <summary>
    /// Finger position when the current drag began.
    /// </summary>
    private float dragStartX;

    void Awake()
    {
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 0));
        // Without the title the containers go to the error scene, so the header stays empty.
        CommonSceneManager.AwakeScene(titleDto != null ? titleDto.Name : "", SelectedFooterButtonType.NONE, true);
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "TitleScene", "", "", ""));

        topContainer = GameObject.Find(PAGE_PATH + "TopContainer").GetComponent<TitleTopContainer>();
        mainContainer = GameObject.Find(PAGE_PATH + "MainContainer").GetComponent<TitleMainContainer>();
        subContainer = GameObject.Find(PAGE_PATH + "SubContainer").GetComponent<TitleSubContainer>();
    }

    void Start()
    {
        // A tab asked for by a web view or a story end is used once; otherwise the top opens.
        int tab = SessionData.Get<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 0);
        SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 0);
        if (tab < (int)TAB.TOP || tab > (int)TAB.SUB)
        {
            tab = (int)TAB.TOP;
        }
        ChangeTab((TAB)tab);
        StartCoroutine(CommonSceneManager.StartScene());
    }

    /// <summary>
    /// タブボタン
    /// </summary>
    /// <param name="tab">1: トップ 2: 本編 3: 番外編</param>
    public void OnTapTab(int tab)
    {
        ChangeTab((TAB)tab);
    }

    // The tab buttons of the scene (ControllPanel/Tabs): top, main story, side stories.
    public void OnTopTab()
    {
        ChangeTab(TAB.TOP);
    }

    public void OnMainTab()
    {
        ChangeTab(TAB.MAIN);
    }

    public void OnSubTab()
    {
        ChangeTab(TAB.SUB);
    }

    /// <summary>
    /// ドラッグ開始
    /// </summary>
    public void OnDragStart()
    {
        dragStartX = Input.mousePosition.x;
    }

    /// <summary>
    /// ドラッグ終了：フリックした方向の隣のタブへ
    /// </summary>
    public void FricChangeTab()
    {
        float distance = Input.mousePosition.x - dragStartX;
        if (distance <= -FLICK_DISTANCE && currentTab < TAB.SUB)
        {
            ChangeTab(currentTab + 1);
        }
        else if (distance >= FLICK_DISTANCE && currentTab > TAB.TOP)
        {
            ChangeTab(currentTab - 1);
        }
    }

    private void ChangeTab(TAB tab)
    {
        currentTab = tab;
        // The top page stays active, as the scroll view's pages do: the favourite button of every tab runs its work
        // there. Off its tab, its parts are hidden, and they come back as they were.
        if (tab == TAB.TOP)
        {
            foreach (Transform part in hiddenTopParts)
            {
                part.gameObject.SetActive(true);
            }
            hiddenTopParts.Clear();
        }
        else
        {
            foreach (Transform part in topContainer.transform)
            {
                if (part.gameObject.activeSelf)
                {
                    part.gameObject.SetActive(false);
                    hiddenTopParts.Add(part);
                }
            }
        }
        mainContainer.gameObject.SetActive(tab == TAB.MAIN);
        subContainer.gameObject.SetActive(tab == TAB.SUB);
    }
}
