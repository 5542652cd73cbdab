/*
 * Lists the coupon-eligible stories returned by CouponDetailDao as a fading grid of buttons, shown
 * in pages of thirty. SetStoryContainer starts a load through ShowGstory, which keeps
 * ShowGstoryTask as the single live coroutine. That task fetches the list, fades out and destroys
 * old rows, then builds the first page or shows a no-story message. ReadMore adds further pages
 * tracked by storyListIdx, and OnSortButton flips the order, resets that index and reloads with
 * the remembered tab and title. The sort flag, first-call flag and list are static, so every
 * instance shares them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// コンテナ表示　物語一覧表示
/// </summary>
public class CouponStoryContainer : MonoBehaviour
{
	//================================================================================================
	// private variable
	//================================================================================================

	/// <summary>
	/// 物語リスト部分のTransform
	/// </summary>
	private Transform mStoryGrid;
	/// <summary>
	/// 物語リスト部分のスクリプト（ソート用）
	/// </summary>
	private UIGrid mStoryGridClass;
	/// <summary>
	/// 物語リスト部分のTween
	/// </summary>
	private TweenAlpha mStoryGridTween;
	/// <summary>
	/// 物語リストベースのオブジェクト
	/// </summary>
	private GameObject mStoryBase;
	/// <summary>
	/// ソートコンポーネント
	/// </summary>
	private GameObject mSort;
	/// <summary>
	/// 物語が無い時のコメントオブジェクト
	/// </summary>
	private GameObject comment;
	/// <summary>
	/// 物語一覧ロードタスク
	/// </summary>
	private IEnumerator mShouGstoryTask;
	/// <summary>
	/// 公開順でのソートフラグ
	/// </summary>
	private static bool isSortAscending = true;
	/// <summary>
	/// 初回呼び出しのフラグ
	/// </summary>
	private static bool firstFlag = true;
	/// <summary>
	/// 現在表示している物語リスト
	/// </summary>
	private static IList<CouponDetailDto> storyList;
	/// <summary>
	/// 表示した物語リストのインデックス
	/// </summary>
	private int storyListIdx;
	const int storyListFirstDisplayCount = 30;	// 物語リスト追加読み込み1回目の件数
	const int storyListMoreDisplayCount = 30;	// 物語リスト追加読み込み2回目以降の件数
	/// <summary>
	/// selectTab and selectTitle are written only when ShowGstoryTask completes; OnSortButton
	/// reloads with them.
	/// </summary>
	private int selectTab;	// 選択しているタブ
	private int selectTitle;// 選択しているタイトル

	/// <summary>
	/// ソートアイコンのTween
	/// </summary>
	private TweenRotation mSortArrowTween;
	/// <summary>
	/// ストーリー表示クラスのインスタンス
	/// </summary>
	private static CouponStoryContainer _Instance;

	/// <summary>
	///ストーリー表示クラスのインスタンスを取得する
	/// </summary>
	public static CouponStoryContainer Singleton()
	{
		// The instance is found lazily on the first call and cached. If no CouponStoryContainer
		// exists, the result is null and the search repeats on the next call.
		if (_Instance == null)
		{
			_Instance = FindObjectOfType(typeof(CouponStoryContainer)) as CouponStoryContainer;
		}
		return _Instance;
	}

	private void Awake()
	{
		// Awake needs the children StoryGrid, StoryGrid/StoryBase, StoryHeader/SelectBox with its
		// Arrow, and NotStoryComment. Every later method works through these cached references.
		mStoryGrid = transform.Find("StoryGrid");
		mStoryGridTween = mStoryGrid.GetComponent<TweenAlpha>();
		mStoryGridClass = mStoryGrid.GetComponent<UIGrid>();
		mStoryBase = mStoryGrid.Find("StoryBase").gameObject;
		mSort = transform.Find("StoryHeader/SelectBox").gameObject;
		mSortArrowTween = transform.Find("StoryHeader/SelectBox/Arrow").GetComponent<TweenRotation>();
		comment = transform.Find("NotStoryComment").gameObject;
	}

	//================================================================================================
	// public function
	//================================================================================================
	/// <summary>
	/// 初期表示設定
	/// 　物語公開日（表示順）ラベル
	/// </summary>
	public void SetStoryContainer()
	{
		var label = mSort.transform.Find("Label");
		label.GetComponent<UILabel>().text = Message.SortByReleaseDay;
		// Setting firstFlag makes the next GetStoryData force ascending order, so each fresh
		// display starts in release order whatever the last sort was.
		firstFlag = true;
		selectTab = 1;
		ShowGstory(selectTab);
	}

	/// <summary>
	/// 物語一覧画面を表示
	/// </summary>
	/// <param name="genreType">1:わくふる 2:Loverous</param>
	/// <param name="titleId">タイトルID 0: 指定無し</param>
	private void ShowGstory(int genreType, int titleId = 0)
	{
		// Stopping the previous coroutine keeps only one load running, so a quick second request
		// cannot mix its rows with an older load.
		if (mShouGstoryTask != null)
		{
			StopCoroutine(mShouGstoryTask);
		}
		mShouGstoryTask = ShowGstoryTask(genreType, titleId);
		StartCoroutine(mShouGstoryTask);
	}

	/// <summary> 物語一覧画面読み込みタスク </summary>
	/// <param name="genreType">1:わくふる 2:Loverous</param>
	/// <param name="titleId">タイトルID 0: 指定無し</param>
	public IEnumerator ShowGstoryTask(int genreType, int titleId = 0)
	{
		//ポップアップ開始から登録されているので表示待ち
		yield return new WaitForSeconds(0.5f);

		//テンプレートは常に表示しないので親をストーリーグリッドに変更
		mStoryBase.transform.parent = GameObject.Find("StoryContainer").transform;
		// The template has just been moved out of the grid, so it is neither destroyed with the
		// old rows nor placed by Reposition. GameObject.Find only returns an active object named
		// StoryContainer.
		mStoryBase.SetActive(false);

		//ストーリーリスト取得
		storyList = GetStoryData(genreType, titleId);

		//物語リストが生成されていた場合は破棄する
		if (0 < mStoryGrid.childCount)
		{
			// Old rows fade out and are destroyed 0.1 seconds after the fade ends. The task waits
			// the same time, so new rows never share the grid with fading ones.
			foreach (Transform t in mStoryGrid)
			{
				Destroy(t.gameObject, mStoryGridTween.duration + 0.1f);
			}
			// 非表示化
			mStoryGridTween.from = 1;
			mStoryGridTween.to = 0;
			mStoryGridTween.ResetToBeginning();
			mStoryGridTween.PlayForward();

			yield return new WaitForSeconds(mStoryGridTween.duration + 0.1f);
		}

		//物語が1件以上ある場合は表示
		if (storyList.Count != 0)
		{
			mSort.SetActive(true);   //ソートラベル表示
			comment.SetActive(false);//物語無しコメント非表示
									 //物語登録
			yield return StartCoroutine(SetStoryList());
		}
		else
		{
			// With an empty list, CouponDetailDao.PurchasedFlag decides which text the comment
			// label shows.
			mSort.SetActive(false);  //ソートラベル非表示
			comment.SetActive(true); //物語無しコメント表示
			//購入済み物語表示がTrueの場合
			if(CouponDetailDao.PurchasedFlag){
				//すべてのクーポン使用可能なクーポンを使って獲得済みです。
				comment.GetComponent<UILabel>().text = (string)Message.AllPurchasedLabel;
			} else {
				//該当する物語がありません。
				comment.GetComponent<UILabel>().text = (string)Message.NoStoryLabel;
			}
		}

		// These are stored only when a load completes. A load stopped by a newer ShowGstory leaves
		// the previous values in place.
		selectTab = genreType;
		selectTitle = titleId;
		// CouponDetailPopup.ResetIsRoll runs after each completed load; OnSortButton checks isRoll
		// before sorting.
		CouponDetailPopup.ResetIsRoll();
	}

	/// <summary>
	/// 物語リストを表示
	/// </summary>
	private IEnumerator SetStoryList()
	{
		// 初回表示分を生成
		var storyListFirstDisplayCountTmp = storyListFirstDisplayCount;
		// The first page is clamped to the list size. For example, 12 stories give 12 rows, while
		// 45 give 30 and leave 15 for ReadMore.
		if (storyListFirstDisplayCountTmp > storyList.Count)
		{
			storyListFirstDisplayCountTmp = storyList.Count;
		}

		for (int i = 0; i < storyListFirstDisplayCountTmp; i++)
		{
			CouponDetailDto dto = storyList[i];
			// Row names come from storyListIdx rather than i, so they continue from whatever the
			// field already held.
			CreateStory(storyListIdx, dto);
			storyListIdx++;
		}

		//Grid設定変更＆実行
		SetGrid();

		yield return null;
	}

	/// <summary>
	/// 物語ボタンを生成して表示
	/// </summary>
	/// <param name="index">ストーリーリストのインデックス</param>
	/// <param name="dto">生成対象</param>
	private void CreateStory(int index, CouponDetailDto dto)
	{
		// The clone takes the template's inactive state, so it is filled in before the
		// SetActive(true) at the end.
		GameObject createObject = Instantiate(mStoryBase, mStoryGrid);

		//インデックス・名称を設定
		createObject.name = index.ToString("000");

		//物語名称
		createObject.transform.Find("Name")
			.GetComponent<UILabel>().text = dto.Name;

		//イベント情報を設定
		EventDelegate onTapFunc = new EventDelegate(this, "OnTapStory");
		// OnTapStory receives only the story ID bound here.
		onTapFunc.parameters[0].value = dto.GstoryId;
		createObject.GetComponent<UIEventTrigger>().onClick.Add(onTapFunc);

		//画像処理
		createObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, (t) =>
			{
				createObject.transform.Find("Loading").gameObject.SetActive(false);
				UITexture uiTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
				uiTexture.mainTexture = t;
				//フェードIN効果再設定
				uiTexture.alpha = 0;
				// Alpha is set to 0 before TweenAlpha is enabled, so the image fades in from
				// invisible when it arrives.
				createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
			}
		);

		//表示する
		createObject.SetActive(true);
	}

	/// <summary>
	/// ストーリーのリストを取得する
	/// </summary>
	/// <returns></returns>
	private static IList<CouponDetailDto> GetStoryData(int genreType, int titleId)
	{
		//初期ソート順を公開順にしたいのでFlagをtrueに変更
		if (firstFlag)
		{
			// Only the first fetch after SetStoryContainer forces ascending order; later fetches
			// keep whatever OnSortButton chose.
			isSortAscending = true;
		}
		//ストーリーリスト　初期化
		storyList = new List<CouponDetailDto>();
		storyList = CouponDetailDao.GetDtoList(genreType, titleId, isSortAscending);
		firstFlag = false;
		return storyList;
	}

	/// <summary>
	/// Grid設定を変更
	/// </summary>
	private void SetGrid()
	{
		// Smooth animation is off so Reposition places rows at once, before the grid fades from 0
		// to 1.
		mStoryGridClass.animateSmoothly = false;
		mStoryGridClass.Reposition();

		// 表示
		mStoryGridTween.from = 0;
		mStoryGridTween.to = 1;
		mStoryGridTween.ResetToBeginning();
		mStoryGridTween.PlayForward();
	}

	/// <summary>
	/// 指定したGridの要素を破棄する
	/// </summary>
	private void ClearGrid(Transform grid)
	{
		foreach (Transform t in grid)
		{
			Destroy(t.gameObject);
		}
	}

	/// <summary>
	/// 物語ボタン押下時処理
	/// </summary>
	/// <param name="gstoryId"></param>
	public void OnTapStory(int gstoryId)
	{
		//物語IDからポップアップ表示
		EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_COUPON_STORY_CONTAINER);
		//物語詳細ポップアップ表示
		CommonPopupManager
			.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"),
			() =>
			{
				// Closing the story detail popup destroys every row immediately and sets
				// CouponDetailPopup.ResetLayoutFlag, leaving the grid empty until a new load.
				ClearGrid(mStoryGrid);
				CouponDetailPopup.ResetLayoutFlag = true;
			})
			.GetComponent<StoryDetailPopup>()
			.ShowStoryDetailPopup(gstoryId);
	}

	/// <summary>
	/// ソートボタン押下時
	/// </summary>
	public void OnSortButton()
	{
		// Sorting is ignored while CouponDetailPopup.isRoll is true.
		if (isRoll())
		{
			return;
		}
		// Resetting storyListIdx to 0 makes the reload name and page its rows from the start.
		resetMoreDisplayCount();	// 物語リスト追加読み込み件数をリセット
		UILabel label = transform.Find("StoryHeader/SelectBox/Label").GetComponent<UILabel>();
		//昇順の場合
		if (isSortAscending)
		{
			//新着順で表示します
			label.text = Message.SortByNewStory;
			//逆再生
			mSortArrowTween.PlayReverse();
			// The arrow tween plays forward for ascending and in reverse for descending, so its
			// direction follows isSortAscending.
			isSortAscending = false;
		}
		else
		{
			//物語順に表示します
			label.text = Message.SortByReleaseDay;
			mSortArrowTween.PlayForward();
			isSortAscending = true;
		}

		ShowGstory(selectTab, selectTitle);
	}

	/// <summary>
	/// 物語を追加で読み込む
	/// </summary>
	public IEnumerator ReadMore()
	{
		// 全部読み込んでいる場合は何もしない
		if (storyListIdx >= storyList.Count)
		{
			// Once storyListIdx has reached the list size, further calls do nothing, and no
			// loading panel is shown.
			yield break;
		}
		// ローディング表示
		CommonWebRequest.GetLoadingPanel().Visible(700); /* 700msの間はローディング表示 */

		// ローディング表示するために少しごまかして待ってから追加読み込みする
		yield return new WaitForSeconds(0.5f);

		readMoreStoryList();
	}

	// 物語を追加で読み込む
	private void readMoreStoryList()
	{
		// 一度に追加表示する数
		var storyListMoreDisplayCountTmp = storyListIdx + storyListMoreDisplayCount;
		// This page ends at storyListIdx plus 30, clamped to the list size. With 45 stories and 30
		// shown, rows 030 to 044 are added.
		if (storyListMoreDisplayCountTmp > storyList.Count)
		{
			storyListMoreDisplayCountTmp = storyList.Count;
		}

		for (int i = storyListIdx; i < storyListMoreDisplayCountTmp; i++)
		{
			CouponDetailDto dto = storyList[i];
			CreateStory(storyListIdx, dto);
			storyListIdx++;
		}

		//Grid設定変更＆実行
		SetGrid();
		// Hides the loading panel that ReadMore showed.
		CommonWebRequest.GetLoadingPanel().Invisibul();
	}

	/// <summary>
	/// 物語リスト追加読み込み件数をリセット
	/// </summary>
	public void resetMoreDisplayCount()
	{
		// OnSortButton calls this before reloading; ShowGstoryTask does not reset the index
		// itself.
		storyListIdx = 0;
	}

	private bool isRoll()
	{
		return CouponDetailPopup.isRoll;
	}
}
