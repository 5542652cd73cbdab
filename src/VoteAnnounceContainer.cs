/*
 * Shows a horizontally looping banner carousel with one indicator dot per banner, built by
 * setBanner from VoteHomeDao's banner list. Update does the per-frame work: it tracks pointer
 * movement, decides whether a press is a horizontal banner drag or a vertical scroll of the parent
 * view, moves the grid directly while dragging, and otherwise advances one cell every 5.5 seconds
 * through a TweenPosition. The endless loop comes from two layers: a banner that drifts more than
 * half a set from the origin is moved by one full set width, and a grid at rest is pulled back by
 * 210000 units with mNowIndex shifted to match. OnPressBanner and OnReleaseBanner detach the
 * parent UIDragScrollView links for the length of a drag and then restore them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoteAnnounceContainer : IHomeBanner
{
  /// <summary>
  /// Converts screen pixels to UI units against an 854-unit screen height and is set in setBanner;
  /// for example, a 1708-pixel-high screen gives 0.5.
  /// </summary>
  float mScreenRate = 1;
  private const float BANNER_CELL = 420.0f; // バナーの1枚分の横幅(セルサイズ)
  private const float BANNER_SCROLL_INTERVAL = 5.5f; // 自動スクロールのインターバル(秒)

  private GameObject mBannerBase; // バナー用ベースオブジェクト
  private GameObject mDotBase; // 丸ドット用ベースオブジェクト

  private Transform mBannerGrid; // バナー用グリッド(リストに相当する役割)
  private Transform mDotGrid; // 丸ドット用グリッド
  private TweenPosition mBannerTween; // バナーのスライド挙動を機能させるためのコンポーネント

  /// <summary>
  /// A logical cell index with no bound in either direction; it is turned into a dot only through
  /// UnsignedMod.
  /// </summary>
  private int mNowIndex;    // 実際に表示されている中で左端に来ているものの要素*2のインデックス
  private int mBannerDotNum; // バナーの枚数（条件次第で横二重化するので要素数とは限らない）
  private float mBannerTweenTimer; // スクロール判定用一定期間経過判定タイマー

  private List<GameObject> mBannerList; // バナーのリスト

  // ----リピートスクロール目的の変数----

  private UIScrollView mParentScrollView;
  private bool mIsCheckScroll = false;
  private float mTotalX;
  private float mTotalY;

  // ドラッグ時に用いる現在押されているか判定用のフラグ
  private bool mIsDrag;

  private float mBeforeX;
  private float mBeforeY;

  // バーバナーをx方向に無限スクロールさせるために必要な前回の座標保管用変数
  private float mPrevGridPosX;

  /// <summary>
  /// バナー2つの場合のみ複製表示形式に変更するためのフラグ。
  /// </summary>
  private bool twoBanner = false;

  /// <summary>
  /// start
  /// </summary>
  void Start()
  {
  }

  /// <summary>
  /// バナーの挙動処理をUpdateで管理する
  /// 各メソッド内で挙動を持たせると機能しない事象が発生したため自主的にフレームワーク実装動作風に切替。
  /// UIEventTriggerのDragEventやClickEventを使用する案もあったがこれらの場合Pressしているオブジェクトが
  /// 特定の要素に固定されるため今回は使えない。（バナーの要素一つひとつにPressイベントを割り当てる手法もあったが処理増えるので回避。）
  /// Transitionによるスライド発火はGrid一つにまとめて実施。
  /// 無限スクロールもGrid一つにまとめて処理。
  /// </summary>
  void Update()
  {
    // フレーム単位の座標差分をdelta変数に格納
    float delta = (Input.mousePosition.x - mBeforeX) * mScreenRate;
    // mBeforeX is updated every frame whether or not a press is active, so delta is always the
    // movement since the previous frame.
    mBeforeX = Input.mousePosition.x;
    mTotalX += delta;

    // 親スクロール判定
    if (mIsCheckScroll)
    {
      // フレーム単位の座標差分をdelta変数に格納
      float deltaY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
      mBeforeY = Input.mousePosition.y;
      mTotalY += deltaY;

      // During a press, whichever axis first reaches 10 units decides the gesture. Horizontal
      // keeps the banner drag; vertical ends it through OnReleaseBanner so that the parent scroll
      // view links are restored. Until either happens the return below keeps the banners still.
      if (10f <= Mathf.Abs(mTotalX))
      {
        mIsCheckScroll = false;
      }
      else
      {
        if (10f <= Mathf.Abs(mTotalY))
        {
          OnReleaseBanner();
        }
        return;
      }
    }

    // バナー2枚以上で挙動を発火させる
    if (1 < mBannerDotNum)
    {
      // バナーがドラッグされている場合はドラッグされたピクセル数を直接代入。
      if (mIsDrag)
      {
        // While dragging, the grid follows the pointer one-to-one in UI units.
        mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + delta, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
      }
      // ドラッグされていない場合はインターバル用たいまー経過判定を行う
      else
      {
        // The timer advances only while the banner is not being dragged, and OnReleaseBanner
        // resets it, so auto-scroll waits a full interval after each drag.
        mBannerTweenTimer += Time.deltaTime;

        // 一定期間経過判定
        if (BANNER_SCROLL_INTERVAL < mBannerTweenTimer)
        {
          mBannerTweenTimer = 0;
          ShowNextBanner();
        }
      }

      // 基本はシンプルなスライド
      float posX = mBannerGrid.localPosition.x;

      // mIsDragが解除されて操作権がTween側に移ったタイミングの座標とmPrevGridPosXが一致した場合のみ通過するように実施
      if (mPrevGridPosX == posX)
      {
        // x方向に+方向に一定リミットを超えた場合はマイナス方向へ一定距離飛ばす
        // bannerGridグループを丸々動かすのでNormalScrollそのままの挙動にはならない
        if (posX > 210000f)
        {
          // Reached only when the grid did not move since the last frame, so the jump never fights
          // a drag or a running tween. mNowIndex changes by a whole multiple of mBannerList.Count,
          // which keeps its dot under UnsignedMod the same.
          mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 210000f, 0, 0);
          mNowIndex = mNowIndex + (mBannerList.Count * 500);
        }
        else if (posX < -210000f) // x方向に-方向に一定リミットを超えた場合はプラス方向へ一定距離飛ばす
        {
          mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 210000f, 0, 0);
          mNowIndex = mNowIndex - (mBannerList.Count * 500);
        }
      }
      // mPrevGridPosX変数に対してスキップした場合も含めて必ず現在のbannerGridの座標を代入
      mPrevGridPosX = posX;

      // bannerGrid座標差分に応じてbanner要素毎の座標に補正を適用する
      var width = BANNER_CELL * mBannerList.Count;
      foreach (var ele in mBannerList)
      {
        var posXAdd = ele.transform.localPosition.x + posX;

        // + 方向に 1セット分外れた場合は -方向に1セット分戻す
        if (posXAdd > 0.5f * width)
        {
          ele.transform.localPosition = new Vector3(ele.transform.localPosition.x - (width), 0, 0);
        }
        // - 方向に　1セット分外れた場合は +方向に1セット分戻す
        else if (posXAdd < -0.5f * width)
        {
          ele.transform.localPosition = new Vector3(ele.transform.localPosition.x + (width), 0, 0);
        }
      }
    }
  }

  /// <summary>
  /// 初回処理用に現在位置のドットを表示
  /// </summary>
  private void ShowFirstBanner()
  {
    // At setup mNowIndex is 0, so this lights the first dot.
    if (mBannerDotNum <= 0)
    {
      return;
    }

    TweenColor tweenColor = GetDotGridTween(mNowIndex);
    tweenColor.ResetToBeginning();
    tweenColor.PlayForward();
  }

  /// <summary>
  /// 次のバナーを表示
  /// </summary>
  private void ShowNextBanner()
  {
    if (mBannerDotNum <= 0)
    {
      return;
    }

    // 必ず進行方向は前方向となるので基準の判定のみ行う
    int nextIndex = (int)Mathf.Floor(((-1 * mBannerGrid.localPosition.x) / BANNER_CELL)) + 1;
    PlayBannerMoveAnimation(nextIndex, 0.5f);
  }

  /// <summary>
  /// バナー移動。再配置。
  /// </summary>
  private void RepositionBanner()
  {
    if (mBannerDotNum <= 0)
    {
      return;
    }

    // The snap depends on direction. When the pointer is left of mBeforeX, 0.9 is used and a
    // partly passed cell snaps forward; otherwise 0.1 is used. For example, at x = -500, -x/420 is
    // 1.19, so 0.9 gives floor(2.09) = 2 and 0.1 gives floor(1.29) = 1.
    float memory = 0.1f;

    float rePositionX = Input.mousePosition.x;
    if (mBeforeX > rePositionX)
    {
      memory = 0.9f;
    }

    // 行き先を判定
    int nextIndex = (int)Mathf.Floor((memory - mBannerGrid.localPosition.x / BANNER_CELL));
    PlayBannerMoveAnimation(nextIndex, 0.2f);
  }

  /// <summary>
  /// バナーの移動アニメーションを利用する
  /// </summary>
  private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
  {
    // 420 equals BANNER_CELL, so cell n sits at a grid x of -420·n.
    float banerPosX = 420f * nextIndex * -1;

    // 再生速度
    mBannerTween.duration = animDuration;
    mBannerTween.from = mBannerGrid.localPosition;
    mBannerTween.to = new Vector3(banerPosX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
    mBannerTween.ResetToBeginning();
    mBannerTween.PlayForward();

    // バナーのドットを変更
    TweenColor oldTween = GetDotGridTween(mNowIndex);
    TweenColor newTween = GetDotGridTween(nextIndex);

    // Both indices can map to the same dot, for example when they differ by a whole set; that dot
    // then stays lit and no tween is replayed.
    if (oldTween != newTween)
    {
      oldTween.PlayReverse();
      newTween.ResetToBeginning();
      newTween.PlayForward();
    }

    // バナーの状態を更新
    mNowIndex = nextIndex;
  }

  /// <summary>
  /// ドットのアニメーションを取得
  /// </summary>
  /// <param name="index"></param>
  /// <returns></returns>
  private TweenColor GetDotGridTween(int index)
  {
    // バナーシリーズ内での実際に表示されている要素を指定するための∞方向mod計算でのインデックス算出
    int bannerIndex = UnsignedMod(index, mBannerDotNum);

    // 2要素の親要素を参照している時のみ下位2要素数(とドットは2)分インデックスを減らす。
    if (twoBanner && bannerIndex >= 2)
    {
      // With two banners duplicated to four, indices 2 and 3 are the copies and fold onto dots 0
      // and 1, which are the only dots created.
      bannerIndex -= 2;
    }
    // ドットを参照
    return mDotGrid.Find(bannerIndex.ToString()).GetComponent<TweenColor>();
  }

  /// <summary>
  /// Mod計算式
  /// ∞繰り返しの場合のmod計算に使用。
  /// </summary>
  /// <param name="a"></param>
  /// <param name="b"></param>
  /// <returns></returns>
  private int UnsignedMod(int a, int b)
  {
    // The floor-based mod keeps the result in 0..b-1 for negative a; for example, UnsignedMod(-1,
    // 3) = -1 - (-1)·3 = 2, where C#'s % would give -1.
    return (int)(a - Mathf.Floor((float)a / (float)b) * b);
  }

  /// <summary>
  /// 指定個数分のバナーを作成
  /// </summary>
  /// <param name="index">バナーのインデックス</param>
  /// <param name="bannerDto">バナーのDTO</param>
  /// <returns>バナーのゲームオブジェクト</returns>
  private GameObject CreateBanner(int index, MVoteAnnounceBannerDto bannerDto, bool createDotFlag)
  {
    // バナー作成
    GameObject bunnerObject = Instantiate(mBannerBase, mBannerGrid) as GameObject;

    // Banners and dots share the running index as their name, and GetDotGridTween finds dots by
    // that name.
    bunnerObject.name = index.ToString();

    // ボタン遷移のハンドラをセット
    EventDelegate onClickDelegate = new EventDelegate(this, "OnTapBanner");
    // The EventDelegate binds OnTapBanner by name, and its parameters are filled in declaration
    // order: action type, action data, image URL.
    onClickDelegate.parameters[0].value = bannerDto.ActionType;
    onClickDelegate.parameters[1].value = bannerDto.ActionData;
    onClickDelegate.parameters[2].value = bannerDto.ImgUrl;
    var uiEventTrigger = bunnerObject.GetComponent<UIEventTrigger>();
    uiEventTrigger.onClick.Add(onClickDelegate);

    // スクロール処理のハンドラのセット
    EventDelegate onPressDelegate = new EventDelegate(this, "OnPressBanner");
    // Press and release on any banner drive the drag handling in Update.
    uiEventTrigger.onPress.Add(onPressDelegate);
    EventDelegate onReleaseDelegate = new EventDelegate(this, "OnReleaseBanner");
    uiEventTrigger.onRelease.Add(onReleaseDelegate);

    // バナードットを表示
    // 複製表示用に作成する場合は作成しない
    if (createDotFlag)
    {
      GameObject dotObject = Instantiate(mDotBase, mDotGrid) as GameObject;
      dotObject.name = index.ToString();
    }

    // バナー画像
    StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl,
    (texture) =>
    {
      // Runs when the texture download completes: the loading indicator is hidden, the texture is
      // assigned and its fade-in tween is enabled.
      bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
      bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
      bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
    }));

    return bunnerObject;
  }

  /// <summary>
  /// バナーのアクションイベント
  /// 指定のシーンへ遷移
  /// </summary>
  public void OnTapBanner(int action_type, string action_data, string imageUrl)
  {
    // The banner route and image URL are recorded before any navigation.
    EventLogDao.SetBannerRoute(EventLogDao.ROUTE_VOTE_ANNOUNCE_CONTAINER);
    EventLogDao.SetBannerImageUrl(imageUrl);

    switch (action_type)
    {
      // Type 1 maps action_data to a scene by name, and names not listed do nothing. Types 2 to 4
      // parse action_data with int.Parse, so a non-numeric value throws FormatException.
      case 1:
        switch (action_data)
        {
          case "HomeScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
            break;

          case "BookshelfScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
            break;

          case "MyPageScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
            break;

          case "SearchTop":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
            break;

          case "VoteHomeScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
            break;

          case "VoteOfficeScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
            break;

          case "VoteRankingScene":
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
            break;
        }
        break;

      case 2:

        SessionData.Set<int>(SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        break;

      case 3:

        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
        break;

      case 4:
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
        // Type 4 requires a GameObject named Controller with a VoteHomeSceneController in the
        // current scene.
        GameObject.Find("Controller").GetComponent<VoteHomeSceneController>().ShowPopupStoryDetail(int.Parse(action_data));

        break;

      case 5:
        // NO_POPUP_WEBVIW is 0 while the popup is open and is set back to 1 by the popup's close
        // callback; case 6 follows the same pattern.
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
        MessagePopup.Format noWebViw = new MessagePopup.Format();
        noWebViw.SetButton(
         Message.Yes, () =>
        {
          CommonPopupManager.ClosePopup();
          // Yes opens action_data in the external browser; No only closes the popup.
          Application.OpenURL(action_data);

          return;
        },
         Message.No, () =>
        {
          CommonPopupManager.ClosePopup();

          return;
        });

          CommonPopupManager.ShowSmallPopupMessage(
          Message.ExternalBrowserMessage,
          () =>
          {
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
          },
          color: "[0e1438]", format: noWebViw);


        break;

      case 6:
        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);
        GameObject webViewPopup = CommonPopupManager.ShowPopup(
          Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),
          () =>
          {
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
          });

        var url = action_data;
        webViewPopup.GetComponent<WebViewPopup>().SetUrl(url);

        break;
    }
  }

  /// <summary>
  /// バナーを押下した場合の処理
  /// </summary>
  public void OnPressBanner()
  {
    // ドラッグ中フラグを立てる
    mIsDrag = true;
    // Each new press restarts the axis check with zeroed totals and fresh reference coordinates,
    // so the first delta in Update is zero.
    mIsCheckScroll = true;
    mTotalX = 0f;
    mTotalY = 0f;

    mBeforeX = Input.mousePosition.x;
    mBeforeY = Input.mousePosition.y;

    // Transitionの動作を強制的に停止させる
    mBannerTween.enabled = false;

    // With the tween disabled, the drag code owns the grid. The parent scroll view is saved before
    // its links are cleared so that OnReleaseBanner can restore it; until then, dragging a banner
    // does not scroll the parent.
    UIDragScrollView banner = this.GetComponent<UIDragScrollView>();

    // 親のScrollViewを無効
    mParentScrollView = banner.scrollView;
    banner.scrollView = null;

    // バナーの要素全てへ本機能を無効化
    foreach (var j in mBannerList)
    {
      var scrollView = j.GetComponent<UIDragScrollView>();

      if (scrollView != null)
      {
        scrollView.scrollView = null;
      }
    }
  }

  /// <summary>
  /// バナー上でMouseUpアクションを取得した場合の処理
  /// バナーの位置を再調整させる
  /// </summary>
  public void OnReleaseBanner()
  {
    // ドラッグ中フラグを下げる
    mIsDrag = false;
    mIsCheckScroll = false;

    // 自動スクロールが乱れないようにタイマーを0に設定
    mBannerTweenTimer = 0.0f;

    // RepositionBanner reads the grid's current x, so it snaps from wherever the drag left the
    // grid.
    RepositionBanner();

    // 親のScrollViewを再度有効化
    this.GetComponent<UIDragScrollView>().scrollView = mParentScrollView;

    // バナーの要素全てへ本機能を有効化
    foreach (var j in mBannerList)
    {
      var scrollView = j.GetComponent<UIDragScrollView>();

      if (scrollView != null)
      {
        scrollView.scrollView = mParentScrollView;
      }
    }
  }

  /// <summary>
  /// バナーをセットする
  /// </summary>
  public void setBanner()
  {
    // アスペクト比対応相対座標生成用の計算に用いる
    mScreenRate = 854f / Screen.height;

    mBannerGrid = transform.Find("BannerGrid");
    mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
    mBannerBase = mBannerGrid.Find("BannerBase").gameObject;

    mDotGrid = transform.Find("DotGrid");
    mDotBase = mDotGrid.Find("DotBase").gameObject;

    IList<MVoteAnnounceBannerDto> bannerDtoList = VoteHomeDao.mVoteAnnounceBannerList;

    // A null list logs an error and an empty list returns quietly. In both cases mBannerDotNum
    // stays at most 1, so Update never moves anything.
    if (bannerDtoList == null)
    {
      Debug.LogError("MAdBannerList is null");
      return;
    }

    // バナーとドットに使われるGameObjectの総数
    mBannerDotNum = bannerDtoList.Count;

    if (mBannerDotNum == 0)
    {
      return;
    }

    mBannerList = new List<GameObject>();

    int bannerIndex = 0;

    // MAdBannerList分だけ配列作成
    for (int i = 0; i < mBannerDotNum; i++)
    {
      // ----バナーの作成----

      // 指定個数分のバナーを作成
      mBannerList.Add(CreateBanner(bannerIndex, bannerDtoList[i], true));

      bannerIndex++;
    }

    // バナー数が2の場合における座標挙動機能が機能しないので4枚になるように複製生成を行う
    if (mBannerDotNum == 2)
    {
      // 複製表示フラグをオン
      twoBanner = true;

      // Two banners are copied into four without new dots so that the wrap logic in Update has
      // four cells to work with; twoBanner tells GetDotGridTween to fold the copies onto the
      // original dots.
      for (int i = 0; i < mBannerDotNum; i++)
      {
        // 指定個数分のバナーを作成
        mBannerList.Add(CreateBanner(bannerIndex, bannerDtoList[i], false));

        bannerIndex++;
      }
    }

    // 複製を含めたバナーの枚数で再設定
    mBannerDotNum = mBannerList.Count;

    // ベースオブジェクトをグリッドの外へ移動
    mBannerBase.transform.parent = this.transform;
    // The templates are moved out of their grids and deactivated so that they no longer sit among
    // the live banners and dots.
    mDotBase.transform.parent = this.transform;

    // バナー用・丸ドット用のオブジェクトを非アクティブ
    mBannerBase.SetActive(false);
    mDotBase.SetActive(false);

    // 最初のドットのハイライト
    ShowFirstBanner();
  }
}
