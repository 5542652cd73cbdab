/*
 * Shows a beginner ticket offer in a vertical or horizontal layout, filling its labels from coupon
 * master data or the user's ticket data. In horizontal mode an intro image comes first, until
 * BEGINNER_TICKET_FIRST_IMAGE_FLAG is stored. Closing the image stores that flag and rebuilds the
 * popup with the main panel. The use buttons show a notice while an unlimited ticket has status 1.
 * Otherwise they post the exchange API, record BEGINNER_TICKET_USE_FLAG, and then either close the
 * popup or load the story scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeginnerTicketUsePopup : MonoBehaviour
{

	//モードの種類
	public enum POPUP_MODE{
		/// <summary>
		/// The numeric values are explicit, so casting from stored ints still maps 1 and 2 to these
		/// modes.
		/// </summary>
		VERTICAL = 1,		// 縦モード
		HORIZONTAL = 2    //横モード
	}
	[SerializeField] private Transform verticalPanel;
	[SerializeField] private Transform horizontalPanel;
	[SerializeField] private Transform imagePanel;
	[SerializeField] private Transform mainPanel;

	POPUP_MODE popupMode;
	int mGetItemId;
	private string UNLIMITED_BEGINNER_LP = "unlimited_beginner_lp";
	//ポップアップ表示
	public void ShowPopup(POPUP_MODE mode, int getItemId = 0)
	{
		// The default of 0 reaches the coupon lookup in vertical mode. Horizontal mode replaces
		// this id with the one from the user's ticket data.
		mGetItemId = getItemId;
		this.popupMode = mode;

		if(popupMode == POPUP_MODE.VERTICAL){
			SetVerticalMode();
		}else if(popupMode == POPUP_MODE.HORIZONTAL){
			SetHorizontalMode();
		}
	}
	//縦モードでポップアップを開く
	private void SetVerticalMode(){

		//exchange_item_mの情報取得
		CouponInfoDto itemInfoDto = StoryDetailDao.GetCouponInfoDto(mGetItemId);

		verticalPanel.Find("MainLabel").GetComponent<UILabel>().text   = Message.BeginnerTicketTopLabel;
		// The limit time template is filled with the coupon's hours and minutes, in that order.
		verticalPanel.Find("LimitLabel").GetComponent<UILabel>().text  = string.Format(Message.BeginnerTicketLimitTime, itemInfoDto.LimitHours, itemInfoDto.LimitMinutes);
		verticalPanel.Find("UseButton/Label").GetComponent<UILabel>().text     = Message.BeginnerTicketUseButton;
		verticalPanel.Find("CancelButton/Label").GetComponent<UILabel>().text     = Message.BeginnerTicketCancelButton;
		verticalPanel.Find("CancelButton/Notice").GetComponent<UILabel>().text     = Message.BeginnerTicketCancelNotice;
		verticalPanel.gameObject.SetActive(true);
	}

	//横モードでポップアップを開く
	private void SetHorizontalMode(){
		// The check fails until OnTapCloseButton stores "1" under this key, so only the first
		// horizontal showing gets the image page.
		if(!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_TICKET_FIRST_IMAGE_FLAG")){
			imagePanel.Find("Image").GetComponent<UISprite>().spriteName = UNLIMITED_BEGINNER_LP;
			imagePanel.Find("Button/Label").GetComponent<UILabel>().text     = Message.BeginnerTicketContinueButton;
			imagePanel.gameObject.SetActive(true);
		}else{
			BeginnerTicketDataDto itemInfoDto = UserDao.BeginnerTicketData;
			// Overwrites the id from ShowPopup, so Using posts the id held in
			// UserDao.BeginnerTicketData.
			mGetItemId = itemInfoDto.GetItemId;
			mainPanel.Find("MainLabel").GetComponent<UILabel>().text   = Message.BeginnerTicketTopLabel;
			mainPanel.Find("LimitLabel").GetComponent<UILabel>().text  = string.Format(Message.BeginnerTicketLimitTime, itemInfoDto.LimitHours, itemInfoDto.LimitMinutes);
			mainPanel.Find("UseButton/Label").GetComponent<UILabel>().text     = Message.BeginnerTicketUseReadButton;
			mainPanel.Find("CancelButton/Label").GetComponent<UILabel>().text     = Message.BeginnerTicketCancelButton;
			mainPanel.Find("Notice").GetComponent<UILabel>().text     = Message.BeginnerTicketCancelNotice2;
			mainPanel.gameObject.SetActive(true);
		}
		// The horizontal container is enabled in both branches. Only the inner image or main panel
		// differs.
		horizontalPanel.gameObject.SetActive(true);
	}
	//使う押下
	public void OnUseButton()
	{

		//使用チケットが有って、通知が未確認の場合
		if(UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1){

			// かんたんポップアップ用フォーマットの作成
			MessagePopup.Format format = new MessagePopup.Format();
			// The OK button only closes the popup. The ticket is not used in this branch.
			format.SetButton(Message.OK, () => {
				CommonPopupManager.ClosePopup();
			});
			//かんたんポップアップで特別なお知らせを表示
			CommonPopupManager.ShowPopupMessage(Message.BeginnerTicketUsingNotice, null,20, format);
		}else{
			// Runs only when no unlimited ticket is in status 1 (or none exists).
			StartCoroutine(UseTicket());
		}
	}
	//使うて読む押下
	public void OnUseAndReadButton()
	{

		//使用チケットが有って、通知が未確認の場合
		if(UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1){

			// かんたんポップアップ用フォーマットの作成
			MessagePopup.Format format = new MessagePopup.Format();
			format.SetButton(Message.OK, () => {
				CommonPopupManager.ClosePopup();
			});
			//かんたんポップアップで特別なお知らせを表示
			CommonPopupManager.ShowPopupMessage(Message.BeginnerTicketUsingNotice, null,20, format);
		}else{
			StartCoroutine(UseTicketAndRead());
		}
	}
	//取消押下
	public void OnCancelButton()
	{
		OnTapCloseButton();
	}
	//チケットを使用する
	IEnumerator UseTicket(){
		yield return StartCoroutine(Using(mGetItemId));
		OnTapCloseButton();
	}
	//チケットを使用して読む
	IEnumerator UseTicketAndRead(){
		yield return StartCoroutine(Using(mGetItemId));
		// The current SCENARIO_ID is copied into STORY_SCENARIO_ID before the story scene loads,
		// so that scene opens the scenario being viewed.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
		// The scene load is started without waiting. The popup session and BeginnerTicketData are
		// cleared in the same frame.
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
		ClearPopupSceneController.ClearPopupSession();

		//データをクリア
		UserDao.BeginnerTicketData = null;
	}
	/// <summary>
	/// Static, so it can be run from outside this popup. It posts the item id as
	/// ticket_m_get_item_id.
	/// </summary>
	public static IEnumerator Using(int getItemId)
	{
		IDictionary<string, object> data = new Dictionary<string, object>();
		data.Add("ticket_m_get_item_id", getItemId);
		IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/post_exchange_item_api.php", data);
		// The request enumerator is stepped once per frame. The use flag below is written after
		// the loop without checking any result.
		while(process.MoveNext()){
			yield return null;
		}
		//チケット使用したことを記録する
		SolteDor.VCPermanentData.SetData("BEGINNER_TICKET_USE_FLAG", "1");
	}
	//強制終了対策
	public static bool isRoll = false;

	//閉じる押下
	public void OnTapCloseButton()
	{
		//ローディング中は動作させない
		if(isRoll) return;
		// The flag is static, so it blocks all instances. Both exits reset it, since an early
		// return left it true would block every later close.
		isRoll = true;

		if(popupMode == POPUP_MODE.HORIZONTAL){
			// On the first horizontal close the popup stays open. The image page is hidden and the
			// main panel is built in its place.
			if(!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_TICKET_FIRST_IMAGE_FLAG")){
						SolteDor.VCPermanentData.SetData("BEGINNER_TICKET_FIRST_IMAGE_FLAG", "1");
						imagePanel.gameObject.SetActive(false);
						SetHorizontalMode();
						isRoll = false;
						return;
			}
		}
		CommonPopupManager.ClosePopup();
		isRoll = false;
	}
	/// <summary>
	/// Returns true once the check on BEGINNER_TICKET_USE_FLAG passes. Using stores "1" under that
	/// key.
	/// </summary>
	public static bool CheckUseBeginnerTicket()
	{
		//チケットを使用済みの場合
		if(SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("BEGINNER_TICKET_USE_FLAG")){
			return true;
		}
		return false;
	}


}
