/*
 * Shows a forced story prompt in the room and reports the player's choice to the server. Awake
 * caches the four labels, which SetLayout then fills from MyRoomDao, so SetLayout needs Awake to
 * have run first. Play loads the story scene, while close and skip only dismiss the popup. Every
 * path then runs ShowTask, which posts the choice, refreshes the room data and opens a fresh copy
 * of this popup if a forced story is still flagged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyRoomCompelMessagePopup : MonoBehaviour {
    private UILabel titleLabel;
    private UILabel messageLabel;
    private UILabel playButtonLabel;
    private UILabel skipButtonLabel;
    //通信種類
    private int action_type;
	
	// 強制ストーリー発生フラグ
	private int compelMessageFlag;
	// 強制ストーリーID
	private int compelMessageId;
	/** 強制ストーリーポップアップ文章  */
	private string compelMessagePopupSentence;

	/** フラグ用  */
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	// MyRoomCompelMessageActionType
	/** ストーリー再生ボタン押下  */
	private const int COMPEL_MESSAGE_ACTION_TYPE_POPUP_PLAY = 0;
	/** 閉じるボタン押下   */
	private const int COMPEL_MESSAGE_ACTION_TYPE_CANCEL = 1;
	
	void Awake () {
        titleLabel = transform.Find("TitleHeader/Label").GetComponent<UILabel>();
        messageLabel = transform.Find("MessageLabel").GetComponent<UILabel>();
        playButtonLabel = transform.Find("PlayButton/Label").GetComponent<UILabel>();
        skipButtonLabel = transform.Find("SkipButton/Label").GetComponent<UILabel>();
    }
    
	public void SetLayout() {
        // These texts are assigned as they are, so a { or } in them is shown literally.
        titleLabel.text = MyRoomDao.CompelMessagePopupTitle;
        messageLabel.text = MyRoomDao.CompelMessagePopupSentence;
        playButtonLabel.text = Message.MyRoomCompelMessagePlay;
        skipButtonLabel.text = Message.MyRoomCompelMessageSkip;
	}
    
    private void OnPlayButton() {
			
				action_type = COMPEL_MESSAGE_ACTION_TYPE_POPUP_PLAY;
			
		CommonPopupManager.ClosePopup();

		int m_gstory_id = MyRoomDao.CompelMessageId;
        SessionData.Set(SessionDataKey.STORY_GSTORY_ID, m_gstory_id);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

				// ShowTask still starts after the scene load begins, posting play type 0 for the
				// same MyRoomDao.CompelMessageId.
				action_type = COMPEL_MESSAGE_ACTION_TYPE_POPUP_PLAY;
		StartCoroutine(ShowTask(action_type));
	}

	public void OnCloseButton() {
			
				action_type = COMPEL_MESSAGE_ACTION_TYPE_CANCEL;  
			
        CommonPopupManager.ClosePopup();
		

		StartCoroutine(ShowTask(action_type));
	}

	public void OnSkipButton() {
			
				action_type = COMPEL_MESSAGE_ACTION_TYPE_CANCEL;  
			
        CommonPopupManager.ClosePopup();
		

		StartCoroutine(ShowTask(action_type));
	}

	public IEnumerator ShowTask(int action_type) {
		int m_gstory_id = MyRoomDao.CompelMessageId;
		
		IDictionary<string, object> param = new Dictionary<string, object> {
			{"m_gstory_id", m_gstory_id},
			{"play_message_type", action_type}
		};

			// Only a cancel sets the session check flag to FLAG_ON; playing leaves that flag
			// untouched.
			if(action_type == COMPEL_MESSAGE_ACTION_TYPE_CANCEL) {
			    // 強制ストーリーのチェック持続用フラグON
				SessionData.Set(SessionDataKey.MYROOM_COMPEL_MESSAGE_CHECK_FLAG, FLAG_ON);
			}
			
		// 強制ストーリーの情報を更新
		yield return StartCoroutine(CommonWebRequest.Api("/api/post_compel_message_api.php", param));

		// マイルームSceneの情報を更新
		yield return StartCoroutine(CommonWebRequest.Api("/api/myroom_top_api.php"));
		
		// The flag is read after the top API refresh, so the popup reappears only if that
		// refreshed data still reports a forced story.
		if (MyRoomDao.CompelMessageFlag) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomCompelMessagePopup")).GetComponent<MyRoomCompelMessagePopup>().SetLayout();
		}
	}

}
