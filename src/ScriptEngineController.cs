using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

/// <summary>
/// The normal mode's play screen part (PlayScene): every choice is answered through
/// story_choice_answer_api (StorySelectPayDao) before the engine gets it. With coupons at hand the
/// coupon list popup comes first; a failed answer shows the selector again.
/// </summary>
public class ScriptEngineController : MonoBehaviour
{
	/// <summary>
	/// Coupons the player may use on a choice, in the coupon popup's order.
	/// </summary>
	public static IList<LCCouponInfoDto> CouponInfoList = new List<LCCouponInfoDto>();

	private static ScriptEngineController _Instance;
	public static ScriptEngineController Singleton()
	{
		if (_Instance == null) {
			_Instance = FindObjectOfType<ScriptEngineController>();
		}
		return _Instance;
	}

	ArticleSelector _Selector;
	SelectChoiceHandler _OnSelectChoice;

	public void ShowSelector(ArticleSelector selector, SelectChoiceHandler h)
	{
		_Selector = selector;
		_OnSelectChoice = h;
		ReDisplaySelector();
	}

	public void ReDisplaySelector()
	{
		if (_Selector == null) {
			return;
		}
		NovelDialog.Singleton().ShowSelector(_Selector, OnSelectChoice);
	}

	void OnSelectChoice(int index)
	{
		SessionData.Set<int>(SessionDataKey.SELECT_PAY_CHOICED_INDEX, index);
		if (CouponInfoList.Count > 0) {
			// The choice's point is the heart cost the popup takes a coupon's discount from.
			ArticleChoice choice = _Selector.GetChoice(index);
			GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>(PortalConfig.POPUP_COUPON_LC_LIST), null);
			popup.GetComponent<CouponLCListPopup>().SetLayout(choice != null ? choice.Point : 0);
			return;
		}
		StartCoroutine(UsingchoiceAnswerApi(index, 0));
	}

	/// <summary>
	/// Sends the choice (and coupon, 0 for none); on success the engine gets the choice.
	/// </summary>
	public IEnumerator UsingchoiceAnswerApi(int choicedIndex, int couponId)
	{
		yield return StartCoroutine(StorySelectPayDao.Using(choicedIndex, couponId));

		if (StorySelectPayDao._StorySelectPay.m_Response.pay_result != StorySelectPayDto.Response.Status.Success) {
			ReDisplaySelector();
			yield break;
		}
		SelectChoiceHandler h = _OnSelectChoice;
		_Selector = null;
		_OnSelectChoice = null;
		h(choicedIndex);
	}
}
