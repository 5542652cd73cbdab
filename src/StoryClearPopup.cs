/*
 * Holds several story-clear popup variants as child panels and activates one of them per
 * ShowClearPopup call, chosen by an integer matching CLEAR_POPUP_TYPE. Awake hides the shared
 * close panel and background and most of the variant panels. Each switch case then activates its
 * panel, turns the shared close panel and background on or off, and calls a Set…Panel helper that
 * hands control to that panel's container component. Two helpers pass the current G story id from
 * SessionData. Closing resets two session flags before closing through CommonPopupManager.
 */
using UnityEngine;

public class StoryClearPopup : MonoBehaviour
{
    /// <summary>
    /// ClosePanel and Backgroud are shared by every variant, and each case in ShowClearPopup sets
    /// them itself.
    /// </summary>
    [SerializeField]
    private Transform ClosePanel;
    [SerializeField]
    private Transform Backgroud;
    [SerializeField]
    private Transform NextStoryPopup;
    [SerializeField]
    private Transform GStoryPopup;
    [SerializeField]
    private Transform ReccomendPopup;
    [SerializeField]
    private Transform ReviewPopup;
    [SerializeField]
    private Transform GstoryReccomendPopup;
    [SerializeField]
    private Transform NextStoryFreePopup;
    [SerializeField]
    private Transform FreeGstoryRecommendPopup;
	[SerializeField]
	private Transform NextStoryPurchasePopup;
    [SerializeField]
    private Transform NextChapterPlayPopup;

    /// <summary>
    /// Callers pass these integer values to ShowClearPopup, which casts each member back to int for
    /// its switch cases.
    /// </summary>
    public enum CLEAR_POPUP_TYPE
    {
        NEXTSTORY = 1,
        GSTORY = 2,
        RECCOMNED = 3,
        REVIEW = 4,
        GSTORYRECOMMEND = 5,
        NEXTGSTORYFREE = 6,
        FREEGSTORYRECOMMEND = 7,
		NEXTSTORYPURCHASE = 8,
        NEXTCHAPTERPLAY = 9,
    }

    private void Awake()
    {
        ClosePanel.gameObject.SetActive(false);
        Backgroud.gameObject.SetActive(false);
        NextStoryPopup.gameObject.SetActive(false);
        GStoryPopup.gameObject.SetActive(false);
        ReccomendPopup.gameObject.SetActive(false);
        ReviewPopup.gameObject.SetActive(false);
        GstoryReccomendPopup.gameObject.SetActive(false);
        NextStoryFreePopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any value outside 1 to 9 falls to the default case and changes nothing.
    /// </summary>
    public void ShowClearPopup(int popup_type)
    {
        switch (popup_type)
        {
            case (int)CLEAR_POPUP_TYPE.NEXTSTORY:
                NextStoryPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);
                SetNextStoryPanel();
                break;

            case (int)CLEAR_POPUP_TYPE.GSTORY:
                GStoryPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);
                SetGStoryIntroPanel();
                break;

            case (int)CLEAR_POPUP_TYPE.RECCOMNED:
                ReccomendPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);
                SetReccomendPanel();
                break;

            case (int)CLEAR_POPUP_TYPE.REVIEW:
                ReviewPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);
                SetReviewPanel();
                break;

            // Types 5, 6 and 8 switch the close panel and background off, while types 1 to 4 and 7
            // switch them on.
            case (int)CLEAR_POPUP_TYPE.GSTORYRECOMMEND:
                GstoryReccomendPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(false);
                Backgroud.gameObject.SetActive(false);
                SetNextStoryReccomendPanel();
                break;

            case (int)CLEAR_POPUP_TYPE.NEXTGSTORYFREE:
                NextStoryFreePopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(false);
                Backgroud.gameObject.SetActive(false);
                SetNextStoryFreePanel();
                break;

            case (int)CLEAR_POPUP_TYPE.FREEGSTORYRECOMMEND:
                FreeGstoryRecommendPopup.gameObject.SetActive(true);
                ClosePanel.gameObject.SetActive(true);
                Backgroud.gameObject.SetActive(true);
                SetFreeGstoryRecommendPanel();
                break;

            case (int)CLEAR_POPUP_TYPE.NEXTSTORYPURCHASE:
			NextStoryPurchasePopup.gameObject.SetActive(true);
			ClosePanel.gameObject.SetActive(false);
			Backgroud.gameObject.SetActive(false);
			SetNextStoryPurchasePanel();
			break;

            // This case sets neither the close panel nor the background, so they keep the state
            // left by Awake or an earlier call.
            case (int)CLEAR_POPUP_TYPE.NEXTCHAPTERPLAY:
                NextChapterPlayPopup.gameObject.SetActive(true);
                SetNextChapterPlayPanel();
                break;

            default:
                break;
        }
    }

    private void SetNextStoryPanel()
    {
        NextStoryPopup.GetComponent<NextPopupContainer>().Show();
    }
    /// <summary>
    /// Reads GSTORY_ID from SessionData at the moment the popup is shown, so that key has to hold
    /// the intended story id before type 2 is requested.
    /// </summary>
    private void SetGStoryIntroPanel()
    {
        GStoryPopup.GetComponent<GstoryPopupContainer>().ShowFromFreeEndStory(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
    }
    private void SetReccomendPanel()
    {
        ReccomendPopup.GetComponent<RecommendPopupContainer>().Show();
    }
    private void SetReviewPanel()
    {
        ReviewPopup.GetComponent<ReviewPopupContainer>().Show();
    }

    private void SetNextStoryReccomendPanel()
    {
        GstoryReccomendPopup.GetComponent<NextGstoryReccomendPopupContainer>().Show();
    }

    private void SetNextStoryFreePanel()
    {
        NextStoryFreePopup.GetComponent<NextStoryFreePopupContainer>().Show();
    }

    private void SetFreeGstoryRecommendPanel()
    {
        FreeGstoryRecommendPopup.GetComponent<FreeGstoryRecommendPopupContainer>().Show();
    }

    private void SetNextStoryPurchasePanel()
    {
		NextStoryPurchasePopup.GetComponent<NextStoryPurchasePopupContainer>().Show();
    }

    /// <summary>
    /// Like the G story intro panel, it is given the GSTORY_ID held in SessionData when this runs.
    /// </summary>
    private void SetNextChapterPlayPanel()
    {
        NextChapterPlayPopup.GetComponent<NextChapterPlayPopupContainer>().ShowPopup(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
    }

    /// <summary>
    /// Both exchange flags are reset to 0 before the popup closes, so code that reads them later
    /// sees them cleared.
    /// </summary>
    public void OnTapCloseutton()
    {
        SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_FLAG, 0);
        SessionData.Set<int>(SessionDataKey.CLEAR_POPUP_EXCHANGE_COMP_FLAG, 0);
        CommonPopupManager.ClosePopup();
    }
}
