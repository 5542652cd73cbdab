/*
 * Shows a policy popup whose text comes from a given API path. Awake leaves only the single Button
 * visible. ShowPopup sets the heading and runs ShowTask, which waits for GetPolicyVersion to store
 * the text. It then lays the text out as ten-line label chunks stacked downward in Panel. Agreeing
 * stores the current policy version, and not agreeing closes the popup and shows a notice.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolteDor;
using UnityEngine;

/// <summary>
/// ポリシー同意時
/// </summary>
public class PolicyPopup : MonoBehaviour {
	#region Unity methods

	/// <summary>
	/// Shows Button and hides both the agree and not-agree buttons.
	/// </summary>
	private void Awake() {
		this.transform.Find("Button").gameObject.SetActive( true );
		this.transform.Find("ButtonNotAgree").gameObject.SetActive( false );
		this.transform.Find("ButtonAgree").gameObject.SetActive( false );
	}

	#endregion

	#region private

	/// <summary>
	/// Set by GetPolicyVersion before ShowTask splits it.
	/// </summary>
	private string mPolicyText = "";
	/// <summary>
	/// Chunk list of up to ten lines each, one label per entry.
	/// </summary>
	private List<string> PolicyTextList = new List<string>();
	private GameObject go;
	private Transform panel;
	private UILabel policyText;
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
		
		// A text of 12 lines gives a chunk of 10 here, and the remaining 2 are added after the
		// loop.
		var splitLineText = this.mPolicyText.Split('\n');
		foreach (string text in splitLineText) {
			sb.Append(text).AppendLine();
			if ((++count % 10) == 0) {
				PolicyTextList.Add(sb.ToString());
				sb = new StringBuilder();
			}
		}

		// The leftover chunk is added even when empty, as happens for exactly 10 or 20 lines.
		PolicyTextList.Add(sb.ToString());
		
		go = this.transform.Find("Panel/LabelPolicyText").gameObject;
		panel = this.transform.Find("Panel");
		
		foreach (var policyText in this.PolicyTextList) {
			// Clones the template label into Panel for this chunk.
			var policyLabel = (Instantiate(go, panel) as GameObject).GetComponent<UILabel>();
			policyLabel.text = policyText;
			var labelHeight = (int)(policyLabel.drawingDimensions.w - policyLabel.drawingDimensions.y);
			// Stacks each label below the previous by half that label's height; the first keeps
			// the template's position.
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
	/// 同意ボタン
	/// </summary>
	public void OnAgreeButton() {
		// Saves the master policy version under POLICY_VERSION, then closes.
		VCPermanentData.SetData( "POLICY_VERSION", MasterDao.MPolicyVersion );
		CommonPopupManager.ClosePopup();
	}
	
	public void OnNotAgreeButton() {
		CommonPopupManager.ClosePopup();
		// Shown after the popup has closed.
		CommonPopupManager.ShowSmallPopupMessage( Message.PolicyNotAgree , () => {} , 20 , null , false , false , "[0e1438]");
	}
	
	private IEnumerator GetPolicyVersion( string url ) {
		string responseData = "";
		var sendParams = new Dictionary<string, object>();
		var get_policy_version_process = CommonWebRequest.Api( url, sendParams, (response) => {
			responseData = response;
		});
		// Steps the request enumerator once per frame, so the response is ready when the loop
		// exits.
		while ( get_policy_version_process.MoveNext() ) {
			yield return null;
		}
	
		var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// The two privacy-policy endpoints use privacy_policy_text; any other url reads
		// policy_text.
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
