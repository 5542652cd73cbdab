/*
 * Closes the current popup through CommonPopupManager when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftCompletePopup : MonoBehaviour
{
	/// <summary>
	/// OKボタン
	/// </summary>
	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

}
