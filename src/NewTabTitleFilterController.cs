/*
 * Drives the title filter panel on the New Tab. It builds one toggle button per title in
 * NewTabDao.NewTitleList, tracks the chosen title IDs and an unpurchased-only checkbox, and passes
 * both to NewTabController when the decide button is pressed. The filter button opens and closes
 * the panel: it creates the title buttons on its first press and, when opening, moves the
 * announcement banner and contents panel. Selection is kept both in selectedTitleIdList and in
 * each button's colours, and the tap and reset handlers keep the two in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewTabTitleFilterController : MonoBehaviour
{
  /// <summary>
  /// フィルタパネル
  /// </summary>
  public GameObject FilterPanel;

  /// <summary>
  /// タイトルボタンのベースとなるプレハブ
  /// </summary>
  public GameObject TitleButtonBase;
  public GameObject HomeContentsPanel;

  /// <summary>
  /// Set once the title buttons exist, so opening the panel again does not create duplicates.
  /// </summary>
  private bool isTitleCreate;
  private NewTabController newTabController;
  private Transform titleGrid;
  private UIGrid titleUiGrid;
  private bool isOpen;
  private TweenRotation arrowTween;
  private bool isCheckNotExchange;
  /// <summary>
  /// Created in Start. OnResetButton clears it, and OnDecideButton passes this same list object to
  /// NewTabController.
  /// </summary>
  private List<int> selectedTitleIdList;

  /// <summary>
  /// 白のカラーコード
  /// </summary>
  private const string ColorCodeWhite = "#FFFFFF";
  /// <summary>
  /// Filled from the colour codes in Awake, before any button is created.
  /// </summary>
  private Color colorWhite;
  /// <summary>
  /// 青のカラーコード
  /// </summary>
  private const string ColorCodeBlue = "#212C7C";
  private Color colorBlue;

  /// <summary>
  /// HOMEアナウンスバナー位置
  /// </summary>
  private const float HomeAnnounceBannerPosY = 475.0f;
  /// <summary>
  /// 年月フィルター位置
  /// </summary>
  private const float TitleFilterTopLimitPosY = 296.0f;
  /// <summary>
  /// コンテンツパネル位置
  /// </summary>
  private const float ContentsPanelTopLimitPosY = 212.0f;

  void Awake()
  {
    isOpen = false;
    // These paths must match the prefab hierarchy; if Find returns null, the following
    // GetComponent call throws.
    arrowTween = transform.Find("FilterButton/Arrow").GetComponent<TweenRotation>();
    titleGrid = transform.Find("FilterPanel/ScrollPanel/Grid");
    titleUiGrid = titleGrid.GetComponent<UIGrid>();

    // ハッシュカード選択ボタンのカラーコードをColor型に変換
    ColorUtility.TryParseHtmlString(ColorCodeWhite, out colorWhite);
    ColorUtility.TryParseHtmlString(ColorCodeBlue, out colorBlue);
  }

  // Use this for initialization
  void Start()
  {
    StartTask();
  }

  public void StartTask()
  {
    selectedTitleIdList = new List<int>();
  }

  /// <summary>
  /// 年月リストを作る
  /// </summary>
  private void SetTitleButtonList(List<int> titleList)
  {
    // index counts only titles found in the master, so missing IDs leave no gaps. Example: IDs [3,
    // 99, 4] with 99 absent give indices 0 and 1.
    int index = 0;

    foreach (int titleId in titleList)
    {
      MTitleDto titleDto = MasterDao.MTitleDao.GetDto(titleId);
      if (titleDto != null)
      {
        CreateTitleButton(index, titleDto);
        index++;
      }
    }
  }

  /// <summary>
  /// タイトルボタンを作成
  /// </summary>
  private void CreateTitleButton(int index, MTitleDto titleDto)
  {
    int titleId = titleDto.TitleId;
    string name = titleDto.Name;

    // タイトルボタンのプレハブのロード
    GameObject clone = Instantiate(TitleButtonBase, titleGrid) as GameObject;
    // The button is named by its title ID; OnTapTitleButton finds its button by comparing this
    // name.
    clone.name = titleId.ToString();
    clone.transform.localScale = new Vector3(1, 1, 1);

    // タイトル名を入れる
    clone.transform.Find("Label").GetComponent<UILabel>().text = name;

    // 選択済みの場合は、選択した時の背景にする
    if (selectedTitleIdList.Contains(titleId))
    {
      clone.GetComponent<UISprite>().color = colorBlue;
      clone.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
    }
    else
    {
      clone.GetComponent<UISprite>().color = colorWhite;
      clone.transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
    }

    // NGUI binds OnTapTitleButton by its name string and fills its single parameter with this
    // title ID, so renaming the method or changing its parameters breaks the click.
    EventDelegate onStoryButtonEvent = new EventDelegate(this, "OnTapTitleButton");
    onStoryButtonEvent.parameters[0].value = titleId; // titleIdを渡す
    clone.GetComponent<UIEventTrigger>().onClick.Add(onStoryButtonEvent);
  }

  /// <summary>
  /// 年月の抽選スペースが押された時の処理
  /// </summary>
  /// <param name="titleId"></param>
  public void OnTapTitleButton(int titleId)
  {
    // Toggles one title. The child whose name equals the ID switches between selected (blue
    // background, white text) and unselected (white background, blue text), and the ID is added to
    // or removed from the list to match.
    foreach (Transform transform in titleUiGrid.GetChildList())
    {
      // 既に抽選スペースにタイトルが入っている場合は、選択可能状態にする
      if (selectedTitleIdList.Contains(titleId))
      {
        if (transform.gameObject.name == titleId.ToString())
        {
          transform.GetComponent<UISprite>().color = colorWhite;
          transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
          selectedTitleIdList.Remove(titleId);
        }
      }
      else
      {
        if (transform.gameObject.name == titleId.ToString())
        {
          transform.GetComponent<UISprite>().color = colorBlue;
          transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
          selectedTitleIdList.Add(titleId);
        }
      }
    }
  }

  /// <summary>
  /// 「タイトルを選択」ボタンが押された時の処理（フィルタ展開演出を行う）
  /// </summary>
  public void OnTapTitleFilterButton()
  {
    // The controller is looked up here; OnDecideButton relies on this having run, because it does
    // not look the controller up itself.
    if (newTabController == null)
    {
      newTabController = FindObjectOfType<NewTabController>();
    }

    // 一度もフィルタ展開を行っていない場合のみ、タイトルを生成する
    if (isTitleCreate == false)
    {
      // 年月リストを作る
      List<int> newTitleList = NewTabDao.NewTitleList;
      SetTitleButtonList(newTitleList);
      // The template is hidden after cloning so it stays out of the grid layout; Reposition then
      // arranges the new buttons.
      TitleButtonBase.SetActive(false);
      titleGrid.GetComponent<UIGrid>().Reposition();
      isTitleCreate = true;
    }

    if (!isOpen)
    {
      // Opening hides the home button group, reverses the arrow tween, shows the panel, shifts the
      // surrounding parts and scrolls the title list back to its start.
      HomeSceneController.Singleton().HideButtonGroupAndHideTopLink();
      arrowTween.PlayReverse();
      FilterPanel.SetActive(true);
      isOpen = true;
      moveTitleFilterButton();
      FilterPanel.transform.Find("ScrollPanel").GetComponent<UIScrollView>().ResetPosition();
    }
    else
    {
      HomeSceneController.Singleton().ShowButtonGroupAndHideTopLink();
      arrowTween.PlayForward();
      FilterPanel.SetActive(false);
      isOpen = false;
    }
  }

  /// <summary>
  /// Flips the unpurchased-only flag and swaps the checkbox sprite to match.
  /// </summary>
  public void OnNotExchangeCheck()
  {
    if (isCheckNotExchange)
    {
      isCheckNotExchange = false;
      transform.Find("FilterPanel/NotExchangeCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
    }
    else
    {
      isCheckNotExchange = true;
      transform.Find("FilterPanel/NotExchangeCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
    }
  }

  /// <summary>
  /// 選んだタイトルをクリアして、リセットボタンを色を初期化する
  /// </summary>
  public void OnResetButton()
  {
    if (titleUiGrid.GetChildList() != null)
    {
      foreach (Transform transform in titleUiGrid.GetChildList())
      {
        transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
        transform.GetComponent<UISprite>().color = colorWhite;
      }
      selectedTitleIdList.Clear();
    }
    // The checkbox is cleared even when the grid returns no child list.
    isCheckNotExchange = false;
    transform.Find("FilterPanel/NotExchangeCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
  }

  /// <summary>
  /// 「選んだタイトルでフィルターをかける」ボタンを押した時の処理
  /// </summary>
  public void OnDecideButton()
  {
    // Applies the filter, scrolls the home contents back to the start and closes the panel the
    // same way a second tap on the filter button does.
    newTabController.SetLayoutWithTitleFilter(selectedTitleIdList,isCheckNotExchange);
    HomeContentsPanel.GetComponent<UIScrollView>().ResetPosition();
    HomeSceneController.Singleton().ShowButtonGroupAndHideTopLink();
    arrowTween.PlayForward();
    FilterPanel.SetActive(false);
    isOpen = false;
  }

  /// <summary>
  /// 年月フィルター展開時の各パーツ移動を行う。
  /// </summary>
  private void moveTitleFilterButton()
  {
    // HOMEアナウンスバナーを移動させる(移動量は固定)
    GameObject announceBannerObj = GameObject.Find("Announce");
    // Both objects are found by scene name; if either is missing, the position writes below throw.
    GameObject contentsPanelObj = GameObject.Find("ContentsPanel");
    // Yは一定の値に移動させて、X・Zはそのままにしておく
    announceBannerObj.transform.localPosition = new Vector3(announceBannerObj.transform.localPosition.x,
    HomeAnnounceBannerPosY,
    announceBannerObj.transform.localPosition.z);

    // コンテンツパネルを移動させる
    float contentPosY = contentsPanelObj.transform.localPosition.y;
    // The contents panel moves only when it sits below the limit. It is shifted by the gap between
    // this object's Y and TitleFilterTopLimitPosY, then clamped at ContentsPanelTopLimitPosY.
    // Example: panel Y 100 and own Y 250 give 100 + (296 - 250) = 146; panel Y 200 would give 246,
    // which is clamped to 212.
    if (contentPosY < ContentsPanelTopLimitPosY)
    {
      // フィルターの展開分下げる
      contentPosY = contentsPanelObj.transform.localPosition.y + (TitleFilterTopLimitPosY - transform.localPosition.y);
      // 上限を超えないようにする
      contentPosY = contentPosY >= ContentsPanelTopLimitPosY ? ContentsPanelTopLimitPosY : contentPosY;
    }
    contentsPanelObj.transform.localPosition = new Vector3(contentsPanelObj.transform.localPosition.x, contentPosY,
    contentsPanelObj.transform.localPosition.z);
  }
}
