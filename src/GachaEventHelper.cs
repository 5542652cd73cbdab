/*
 * Decides when to show the MyRoom bonus-chance popup for a gacha series, using a session flag that
 * each display path clears before showing the popup, so one setting of the flag yields at most one
 * popup. The scene-start, item-close and direct paths add different guards: series id 0 and
 * subscription members are skipped, and scene start also needs and consumes a story-play flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GachaEventHelper : MonoBehaviour
{
	/// <summary>
	/// Session lookups default to FLAG_OFF, so a key never set reads as off.
	/// </summary>
	private int FLAG_OFF = 0;
	private int FLAG_ON = 1;

	public IEnumerator ShowBonusChancePopupSceneStart(int gachaSeriesId)
	{
		if (gachaSeriesId == 0)
		{
			yield break;
		}

		if (UserDao.IsSubscriptionMember())
		{
			yield break;
		}

		if (SessionData.Get(SessionDataKey.GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, FLAG_OFF) == FLAG_ON)
		{
			// The story flag is consumed even when the bonus flag is off.
			SessionData.Set(SessionDataKey.GACHA_ITEM_DETAIL_STORY_PLAY_FLAG, FLAG_OFF);

			if (SessionData.Get(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
			{
				// Cleared before the wait, so no other path shows a second popup during the delay.
				SessionData.Set(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF);

				//　★0.3秒だけ表示を遅くする
				yield return new WaitForSeconds(0.3f);

				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup"), null).GetComponent<MyRoomBonusChancePopup>().ShowPopup(gachaSeriesId);
			}
		}
	}

	public void ShowBonusChancePopupItemClose(int gachaSeriesId, bool getFlag, int itemType)
	{
		if (gachaSeriesId == 0)
		{
			return;
		}

		// Only when an item was obtained and its type is not 1.
		if (getFlag && itemType != 1)
		{
			if (UserDao.IsSubscriptionMember())
			{
				return;
			}

			if (SessionData.Get(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
			{
				SessionData.Set(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF);
				CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup"), null).GetComponent<MyRoomBonusChancePopup>().ShowPopup(gachaSeriesId);
			}
		}
	}

	/// <summary>
	/// No series-id or subscription checks here; callers must apply them.
	/// </summary>
	public void ShowBonusChancePopup(int gachaSeriesId)
	{
		if (SessionData.Get(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) == FLAG_ON)
		{
			SessionData.Set(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF);
			CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomBonusChancePopup"), null).GetComponent<MyRoomBonusChancePopup>().ShowPopup(gachaSeriesId);
		}
	}

	/// <summary>
	/// Reads the flag without clearing it, so a true result still leaves the popup available to the
	/// show methods.
	/// </summary>
	public bool CheckShowBonusChancePopup()
	{
		if (UserDao.IsSubscriptionMember())
		{
			return false;
		}

		if (SessionData.Get(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_OFF) != FLAG_ON)
		{
			return false;
		}

		string scene = SceneManager.GetActiveScene().name;
		if (scene == SceneName.GachaEventResultScene.ToString() || scene == SceneName.GachaEventItemListScene.ToString())
		{
			return true;
		}
		return false;
	}
}
