/*
 * Shows a comeback login bonus. SetData builds one stamp cell per reward and picks the cell whose
 * number equals the login count as today's reward. It fills the gained-item panel from that cell,
 * then starts GetItemProcess. That coroutine waits a second, plays today's stamp animation, waits
 * for its callback, triggers the get animation and updates the header counters. OnTapResultSkip
 * sets a flag the coroutine checks while waiting, ends the animation and shows the stamp at once.
 * The gained point and heart amounts are kept in fields until the header update adds them to
 * UserDao.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComeBackBonusPopup : MonoBehaviour
{
  // アニメーションタイプ
  private enum AnimationIndex
  {
    // 獲得演出開始
    GET_START = 0,

    // 獲得演出終了
    GET_END = 1,
  }

  #region serialize
  // スタンプ関連 =================================

  [Header("Stamp View")] [SerializeField] private UIGrid cellGrid; //セルの位置を調整するグリッド

  // スタンプセル各種プレハブ
  [SerializeField] private GameObject[] cellBase;

  // 受取演出関連 ==================================

  [Header("Get Item View")] [SerializeField]
  private GameObject getItemContainer; //特添の場合のコンテナ
  [SerializeField] private UILabel getItemLabel; // 特添の場合のアイテム名
  [SerializeField] private UILabel getPointHeartLabel; // ポイント、ハートの場合のアイテム名
  [SerializeField] private UITexture getItemTexture; // 特添の場合のアイテム画像
  [SerializeField] private UILabel termLabel; // 期間表示
  [SerializeField] private GameObject pointIcon; // ポイント獲得の場合のアイテム名横アイコン
  [SerializeField] private GameObject heartIcon; // ハート獲得の場合のアイテム名横アイコン
  [SerializeField] private UITable tableItemName; //アイテム名表示とアイコンの位置を調整するテーブル

  // その他 =======================================

  [Header("Others")] [SerializeField] private UIButton okButton; // OKボタン
  [SerializeField] private Animator thisAnimator; // 本ページのアニメーションを管理するアニメーター

  #endregion serialize

  #region privatefield
  /// <summary>
  /// Filled in SetData in list order, with one entry per non-null item.
  /// </summary>
  private List<ComeBackBonusStampCell> cellList; // スタンプセルリスト
  private ComeBackBonusStampCell todayStampCell; // 本日のスタンプセル

  // 結果スキップフラグ
  private bool resultSkipped;
  #endregion privatefield

  // ヘッダー
  [SerializeField] private GameObject headerPointContainer;
  [SerializeField] private GameObject headerHeartContainer;
  private TweenScale headerPointTween;
  private CountUpLabel headerPointLabel;
  private TweenScale headerHeartTween;
  private CountUpLabel headerHeartLabel;

  // 獲得AP
  private int getPoint;

  // 獲得ハート
  private int getHeart;

  // テキスト類
  private const string UNIT = "pt";
  private const string TITLE_RIBBON_NAME = "title_ribbon_comeback_loginbonus"; // タイトルリボンのスプライト名
  private const string TITLE_TEXT_NAME = "text_comeback_loginbonus"; // タイトル文字のスプライト名
  private const string POINT_ICON_NAME = "icon_point_large";

  #region behaviours
  private void Awake()
  {
    // OKボタンコールバック登録
    EventDelegate.Add(okButton.onClick, OnCloseButton);

    // タイトル画像
    transform.Find("Base/Title_Ribbon").GetComponent<UISprite>().spriteName = TITLE_RIBBON_NAME;
    transform.Find("Base/Title_Text").GetComponent<UISprite>().spriteName = TITLE_TEXT_NAME;

    headerPointTween = headerPointContainer.transform.Find("PointIcon").GetComponent<TweenScale>();
    headerPointLabel = headerPointContainer.transform.Find("PointLabel").GetComponent<CountUpLabel>();
    headerHeartTween = headerHeartContainer.transform.Find("HeartIcon").GetComponent<TweenScale>();
    headerHeartLabel = headerHeartContainer.transform.Find("HeartLabel").GetComponent<CountUpLabel>();
  }
  #endregion behaviours

  /// <summary>
  /// The list must be non-null and non-empty, or the popup is hidden and closed and nothing else
  /// runs. Because cellBase is indexed by BonusType, it needs an entry for every type the list
  /// uses.
  /// </summary>
  public void SetData(ComeBackBonusDto dto)
  {
    // サーバーレスポンス確認
    if (dto.ComebackBonusItemList == null || dto.ComebackBonusItemList.Count == 0)
    {
      // 報酬データ取得失敗
      gameObject.SetActive(false);
      CommonPopupManager.ClosePopup();
      return;
    }

    // --- 期間表示 ---
    termLabel.text = string.Format("{0} ~ {1}", dto.Startdate, dto.EndDate);

    // --- 各種初期化 ---
    cellList = new List<ComeBackBonusStampCell>();

    // 初期化、スタンプ表示と獲得演出
    // ※APIから渡されたリストは取得順にソートされている前提
    foreach (var item in dto.ComebackBonusItemList)
    {
      // Null entries are skipped and create no cell.
      if (item == null) continue;

      // セル生成
      var cellObj = NGUITools.AddChild(cellGrid.gameObject, cellBase[item.BonusType]);
      // 生成後に親登録しないとエラー出るので、親にGridを指定してAddChild後にSetActiveする
      cellObj.SetActive(true);
      cellObj.name = "StampCell" + item.GetNumber;

      // 取得済みかどうか
      var getCount = dto.GetLoginCount;
      // Cells numbered below the login count show the stamp already. With a count of 3, cells 1
      // and 2 are stamped, cell 3 is today's and starts unstamped for the animation, and cell 4
      // onward stay blank.
      var isStamped = getCount > item.GetNumber;

      // 初期化、演出有無を渡す
      var cell = cellObj.GetComponent<ComeBackBonusStampCell>();
      cell.Init(item, isStamped);
      cellList.Add(cell);

      if (getCount == item.GetNumber) // 取得済み最新かどうか
      {
        todayStampCell = cell;

        // ポイント、ハートの獲得かどうか
        bool isPointHeartAdded = item.AddHeart > 0 || item.AddPoint > 0;
        // Point and heart rewards use the point/heart label with its icons, and any other reward
        // uses the item-name label.
        getPointHeartLabel.gameObject.SetActive(isPointHeartAdded);
        getItemLabel.gameObject.SetActive(!isPointHeartAdded);
        heartIcon.SetActive(item.AddHeart > 0);
        if (item.AddPoint > 0)
        {
          pointIcon.GetComponent<UISprite>().spriteName = POINT_ICON_NAME;
          pointIcon.SetActive(true);
        }

        if (isPointHeartAdded)
        {
          // ポイント、ハート
          if (item.AddHeart > 0)
          {
            getHeart = item.AddHeart;
            getPointHeartLabel.text = string.Format("×{0}", getHeart);
          }
          if (item.AddPoint > 0)
          {
            getPoint = item.AddPoint;
            getPointHeartLabel.text = string.Format("{0}pt", getPoint);
          }
        }
        else
        {
          // The count is appended as Name×count only when it is positive.
          getItemLabel.text = item.AddItemCount > 0
              ? string.Format("{0}×{1}", item.Name, item.AddItemCount)
              : item.Name;
        }

        // 獲得画像
        getItemTexture.gameObject.AddComponent<LazyLoadTexture>().SetUrl(item.ImageFileName, (texture) => { getItemTexture.mainTexture = texture; });

        // 獲得報酬表示位置調整
        tableItemName.Reposition();

        // 特添はストーリー読み
        if (item.StoryFlag == 1)
        {
          StartCoroutine(SetStoryGuide());
        }
      }
    }

    // Repositions once after all cells are added, so the grid lays them out together.
    cellGrid.Reposition();

    // If no cell matched the login count, todayStampCell stays null and the coroutine does
    // nothing.
    StartCoroutine(GetItemProcess());
  }

  // 獲得演出
  private IEnumerator GetItemProcess()
  {
    // 結果スキップ済みの場合は演出しない
    if (resultSkipped)
    {
      // This is also checked after the wait and after the stamp animation: a skip stops the
      // animation, and the header still takes the gain.
      yield break;
    }
    if (todayStampCell != null)
    {
      yield return new WaitForSeconds(1f);
      if (resultSkipped)
      {
        SetHeader();
        yield break;
      }

      // 本日の位置のスタンプ演出
      var isStamped = false;
      // The cell calls back when its animation ends, and the wait below also ends early if the
      // user skips.
      todayStampCell.PlayStampAnimation(() => { isStamped = true; });

      yield return new WaitWhile(() => { return !isStamped && !resultSkipped; });

      // 獲得演出
      if (!resultSkipped)
      {
        PlayAnimationByIndex(AnimationIndex.GET_START);
      }
      // The header update runs whether or not the user skipped during the stamp animation.
      SetHeader();
    }
  }

  // OKボタン押下コールバック
  public void OnCloseButton()
  {
    CommonPopupManager.ClosePopup();
  }

  // 演出を中断して結果を表示
  public void OnTapResultSkip()
  {
    // Only sets the flag, and GetItemProcess notices it at its next check.
    resultSkipped = true;
    PlayAnimationByIndex(AnimationIndex.GET_END);
    todayStampCell.ShowStampImmediate();
  }

  /// <summary>
  /// Started from SetData for today's reward when StoryFlag is 1, and runs regardless of the skip
  /// flag.
  /// </summary>
  private IEnumerator SetStoryGuide()
  {
    // 2.5秒ディレイを入れて表示
    yield return new WaitForSeconds(2.5f);
    var storyGuide = getItemContainer.transform.Find("StoryGuide").gameObject;
    storyGuide.SetActive(true);
    storyGuide.transform.Find("Label").GetComponent<UILabel>().text = Message.LoginBonusStoryGuide;
  }

  /** 指定インデックスのアニメーション開始 */
  private void PlayAnimationByIndex(AnimationIndex animIndex)
  {
    switch (animIndex)
    {
      case AnimationIndex.GET_START:
        thisAnimator.SetTrigger("Get_Start");
        break;

      case AnimationIndex.GET_END:
        thisAnimator.SetTrigger("Result_End");
        break;
    }
  }

  /** ユーザー情報エリア */
  public void SetHeader()
  {
    // The labels first show the stored totals, and AddHeaderItem adds the gain on top after 0.75
    // seconds.
    headerPointLabel.SetParam(UserDao.FreePoint + UserDao.ChargePoint, false);
    headerHeartLabel.SetParam(UserDao.FreeHeart + UserDao.ChargeHeart, false);

    StartCoroutine(AddHeaderItem(true));
  }

  private IEnumerator AddHeaderItem(bool immediate)
  {
    yield return new WaitForSeconds(0.75f);
    // ポイント
    if (getPoint != 0)
    {
      // Each container is activated only when its gain is non-zero, so a reward without points
      // does not turn on the point header.
      headerPointContainer.SetActive(true);
      headerPointLabel.AddParam(getPoint, immediate);
      headerPointTween.enabled = true;
      headerPointTween.PlayForward();
    }
    // ハート
    if (getHeart != 0)
    {
      headerHeartContainer.SetActive(true);
      headerHeartLabel.AddParam(getHeart, immediate);
      headerHeartTween.enabled = true;
      headerHeartTween.PlayForward();
    }
    // The gains are then added to UserDao fields, so the stored counts include this reward after
    // the animation.
    UserDao.freePoint += getPoint;
    UserDao.freeHeart += getHeart;
  }
}
