/*
 * Asks whether to use a coupon to unlock a story, then routes the user onward according to the
 * screen that opened it. SetLayout must be called first, since it stores the item, story,
 * source-screen mode, list index and sale flag that both tap handlers read. Yes opens a coupon
 * story list. No returns to the source screen, either by closing and telling that screen's object
 * to update its purchase state, or by stacking the regular exchange popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GstoryExchangeCouponPopup : MonoBehaviour
{

	//持ち越し情報取得
	private int itemId;
	private int storyId;
	private int modeFlag;
	private int idx;
	private bool saleFlag;


	//画面遷移させるフラグ
	private const int STORY_DEATIL = 0;
	private const int TITLELIST = 1;  // タイトル一覧
	private const int SEEMORE = 2;  // もっと見るボタン
	private const int NEWLIST = 3;  // 最新ストーリー 全タイトル
	private const int SUBLIST = 4;
	private const int NEXT_STORY = 5;  //続きもっと見る
	private const int USER_SALE = 6;  //セールページ

	private StoryDetailPopup storyDetailPopup;
	private SeeMorePopup seeMorePopup;
	private StoryListContainer storyListContainer;
	private TitleMainContainer titleMainContainer;
	private TitleSubContainer titleSubContainer;
	private GstoryPopupContainer nextStoryDetailPopup;
	private StoryTimeSalePopup storyTimeSalePopup;



	/// <summary>
	/// When the sale flag is set, the attention label shows the pre-sale price: in STORY_DEATIL
	/// mode it comes from the currently open story's info, in every other mode from master data for
	/// storyId.
	/// </summary>
	public void SetLayout(int Id , int gstory, int flag , int index ,bool saleFlag_)
	{
		itemId = Id;
		storyId = gstory;
		modeFlag = flag;
		idx = index;
		saleFlag = saleFlag_;
		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.CouponExchangeMessage;
		transform.Find("ExchangeButton/Label").GetComponent<UILabel>().text = Message.Yes;
		transform.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.No;

		if (saleFlag == true) {
			transform.Find("AttentionLabel").gameObject.SetActive(true);
			if (modeFlag == STORY_DEATIL) {
			transform.Find("AttentionLabel").GetComponent<UILabel>().text = string.Format(Message.CouponAttentionMessage, StoryDetailDao.GStoryinfo.SaleBeforePoint);
			}else {
			transform.Find("AttentionLabel").GetComponent<UILabel>().text = string.Format(Message.CouponAttentionMessage, MasterDao.MGstoryDao.GetDto(storyId).SaleBeforeExchangePoint);
			}
		}

	}


	public void OnTapExchangeButton()
	{

		// Only NEXT_STORY uses the next-story list, which takes the item id alone; every other
		// mode passes item, story and mode.
		if (modeFlag == NEXT_STORY)
		{
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponNextStoryListPopup"), () =>
			{
				CommonPopupManager.ClosePopup();
			}).GetComponent<CouponNextStoryListPopup>().SetLayout(itemId);
		}
		else {
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponStoryListPopup"), () =>
			{
				CommonPopupManager.ClosePopup();
			}).GetComponent<CouponStoryListPopup>().SetLayout(itemId, storyId	, modeFlag);
		}

	}

	public void OnTapCloseButton()
	{

		// The list modes close this popup, then find the source object in the scene and hand back
		// idx, plus storyId where it needs it; a modeFlag outside 0 to 6 matches no branch and
		// does nothing.
		if (modeFlag == SEEMORE)
		{
			CommonPopupManager.ClosePopup();
			seeMorePopup = FindObjectOfType<SeeMorePopup>();
			seeMorePopup.SetPurchase(idx, storyId);
		}
		else if (modeFlag == NEWLIST)
		{
			CommonPopupManager.ClosePopup();
			storyListContainer = FindObjectOfType<StoryListContainer>();
			storyListContainer.SetExchange( idx , storyId);
		}
		else if (modeFlag == TITLELIST)
		{
			CommonPopupManager.ClosePopup();
			titleMainContainer = FindObjectOfType<TitleMainContainer>();
			titleMainContainer.SetPurchaseButton( idx );
		}
		else if (modeFlag == SUBLIST)
		{
            CommonPopupManager.ClosePopup();
			titleSubContainer = FindObjectOfType<TitleSubContainer>();
			titleSubContainer.SetPurchaseButton(idx);
		}
		else if (modeFlag == STORY_DEATIL)
		{
			// The story detail and next-story modes keep this popup open and stack the regular
			// exchange popup for the same story on top.
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () =>
			{
				CommonPopupManager.ClosePopup();
			}).GetComponent<GstoryExchangePopup>().SetData(storyId);
		}
		else if (modeFlag == NEXT_STORY)
		{
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () =>
			{
				CommonPopupManager.ClosePopup();
			}).GetComponent<GstoryExchangePopup>().SetData(storyId);
		}
		else if (modeFlag == USER_SALE)
        {
			CommonPopupManager.ClosePopup();
			storyTimeSalePopup = FindObjectOfType<StoryTimeSalePopup>();
			storyTimeSalePopup.OnExchangePopup(itemId);

        }

	}
}
