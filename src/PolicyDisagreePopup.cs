/*
 * Shows a policy popup with a Disagree path. Awake fixes which buttons are visible and fills the
 * static labels. ShowPopup sets the heading and starts ShowTask, which waits for GetPolicyVersion
 * to fetch the text into mPolicyText. It then splits the text into ten-line chunks and stacks one
 * cloned label per chunk inside Panel. The Disagree button asks for confirmation, and on Yes it
 * wipes local user data and returns to the top scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolteDor;
using UnityEngine;

/// <summary>
/// ポリシー同意時
/// </summary>
public class PolicyDisagreePopup : MonoBehaviour {
	#region Unity methods

	/// <summary>
	/// Leaves Close and Disagree visible and hides Not Agree and Agree, then fills each visible
	/// label from Message.
	/// </summary>
	private void Awake() {
		this.transform.Find("ButtonClose").gameObject.SetActive( true );
		this.transform.Find("ButtonDisagree").gameObject.SetActive(true);
		this.transform.Find("ButtonNotAgree").gameObject.SetActive( false );
		this.transform.Find("ButtonAgree").gameObject.SetActive( false );
		this.transform.Find("ButtonClose/Label").GetComponent<UILabel>().text = Message.Close;
		this.transform.Find("Label").GetComponent<UILabel>().text = Message.DisagreeLabel;
		this.transform.Find( "CautionLabel" ).GetComponent<UILabel>().text = Message.DisagreeCautionLavel;
		this.transform.Find("ButtonDisagree/Label").GetComponent<UILabel>().text = Message.Disagree;
	}

	#endregion

	#region private

	/// <summary>
	/// Written by GetPolicyVersion and read by ShowTask only after that coroutine has finished.
	/// </summary>
	private string mPolicyText = "";
	/// <summary>
	/// Holds the policy text in chunks of up to ten lines, one cloned label per entry.
	/// </summary>
	private List<string> PolicyTextList = new List<string>();
	private GameObject go;
	private Transform panel;
	
	/// <summary>
	/// The url picks both the endpoint and the JSON key that GetPolicyVersion reads from its
	/// response.
	/// </summary>
	public void ShowPopup( string url, string toptext ) {
		this.transform.Find( "TopLabel" ).GetComponent<UILabel>().text = toptext;
		this.StartCoroutine(this.ShowTask(url));
	}
	
	private IEnumerator ShowTask(string url) {
		Vector3 aboveLabelPosition = Vector3.zero;
		var sb = new StringBuilder();
		int count = 0;
		int panelCount = 0;
		int aboveLabelHeight = 0;
		// 1、ポリシーバージョンを取得
		yield return this.StartCoroutine( this.GetPolicyVersion(url) );
		
		// Each line gets its line break back, and every tenth line closes a chunk, so 25 lines
		// give chunks of 10, 10 and 5.
		var splitLineText = this.mPolicyText.Split('\n');
		foreach (string text in splitLineText) {
			sb.Append(text).AppendLine();
			if ((++count % 10) == 0) {
				PolicyTextList.Add(sb.ToString());
				sb = new StringBuilder();
			}
		}

		// Adds the remainder; when the line count is a multiple of ten this is an empty string,
		// which still gets a label.
		PolicyTextList.Add(sb.ToString());
		
		// The existing label is the template, and each chunk gets a clone of it under Panel.
		go = this.transform.Find("Panel/LabelPolicyText").gameObject;
		panel = this.transform.Find("Panel");
		
		foreach (var policyText in this.PolicyTextList) {
			var policyLabel = (Instantiate(go, panel) as GameObject).GetComponent<UILabel>();
			policyLabel.text = policyText;
			// Rendered height as top edge minus bottom edge, read after the text is assigned.
			var labelHeight = (int)(policyLabel.drawingDimensions.w - policyLabel.drawingDimensions.y);
			// The first clone keeps the template's position; each later one sits half the previous
			// label's height below it, so a label at y 0 with height 301 puts the next at y -150
			// by integer division.
			if (panelCount > 0) {
				var half = aboveLabelHeight / 2;
				policyLabel.transform.localPosition = new Vector3(0, aboveLabelPosition.y - half);
			}

			aboveLabelHeight = labelHeight;
			aboveLabelPosition = policyLabel.transform.localPosition;
			panelCount++;
		}
	}
	
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnCloseButton() {
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 同意ボタン（非同意に修正）
	/// </summary>
	public void OnDisagreeBotton() {
		// Only shows a confirmation; nothing is deleted unless Yes is chosen.
		var format = new MessagePopup.Format();
		format.SetButton( Message.Yes, () => {
			// ユーザー情報の削除
			VCUserRegisterUtility.UserDelete();
			PlayerPrefs.DeleteAll();
			FileUtility.AllDeleteDirectory();
			FileUtility.DeleteDirectory( VCPlugin.GetPersistentDataPath() + "/Data" );
			ShortCutStoryHelper.RemoveStory();
			UserDao.ResetUnlimitedTicketInfo();
			this.StartCoroutine( CommonSceneManager.LoadScene( SceneName.TopScene ) );
		}, Message.No, () => {
			CommonPopupManager.ClosePopup();
		} );
		CommonPopupManager.ShowSmallPopupMessage( Message.DisagreeCautionMessage , () => {}, 20, format, true , false , "[0e1438]");
	}
	
	/// <summary>
	/// 同意ボタン
	/// </summary>
	public void OnAgreeButton() {
		// Records the current master policy version as the accepted one.
		VCPermanentData.SetData( "POLICY_VERSION", MasterDao.MPolicyVersion );
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// 非同意ボタン（close実装用）
	/// </summary>
	public void OnNotAgreeButton() {
		CommonPopupManager.ClosePopup();
		// Closes this popup first, then shows the not-agreed notice with no button format.
		CommonPopupManager.ShowSmallPopupMessage( Message.PolicyNotAgree , () => {} , 20 , null , false , false , "[0e1438]");
	}
	
	private IEnumerator GetPolicyVersion( string url ) {
		string responseData = "";
		var sendParams = new Dictionary<string, object>();
		// The callback keeps the response body, and the loop below steps the request one frame at
		// a time until it ends.
		var get_policy_version_process = CommonWebRequest.Api( url, sendParams, (response) => {
			responseData = response;
		});
		while ( get_policy_version_process.MoveNext() ) {
			yield return null;
		}
	
		// The response must be a JSON object: the two privacy-policy endpoints carry the text
		// under privacy_policy_text and every other url under policy_text, and the indexer throws
		// if the key is absent.
		var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		if (url == "/api/get_privacy_policy_api.php" || url == "/api/get_initial_privacy_policy_api.php")
		{
			this.mPolicyText = (string)dic["privacy_policy_text"];
		}
		else
		{
			this.mPolicyText = (string)dic["policy_text"];
		}
		
	}
	#endregion
}
