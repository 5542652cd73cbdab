/*
 * Fills the popup from HomeRecommendPopupDao. ShowPopup sets the heading and starts ShowTask,
 * which waits for the Dao's Using call before it reads the header URL and the review list. It then
 * clones one cell per review from a hidden template, and binds each cell's Read button to
 * ShowPopupStoryDetail with that review's story id. Closing clears the home flag before the popup
 * closes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// "View all" of the home recommendations: every recommended review with its story, opening the
/// story detail on tap.
/// </summary>
public class HomeRecommendPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UITexture headerTexture;

    [SerializeField]
    private UIGrid reviewGrid;

    [SerializeField]
    private GameObject reviewBase;

    /// <summary>
    /// ポップアップ表示
    /// </summary>
    /// <param name="displayLabel">見出し</param>
    public void ShowPopup(string displayLabel)
    {
        titleLabel.text = displayLabel;
        StartCoroutine(ShowTask());
    }

    private IEnumerator ShowTask()
    {
        // Waiting here keeps the header URL and the list from being read before the Dao has loaded
        // them.
        yield return StartCoroutine(HomeRecommendPopupDao.Using());

        StartCoroutine(CommonWebRequest.Texture(HomeRecommendPopupDao.HeaderImageFileUrl, (Texture2D texture) =>
        {
            headerTexture.mainTexture = texture;
        }));

        // The template stays hidden so that only clones show. Each clone copies the inactive
        // state, so it has to be activated.
        reviewBase.SetActive(false);
        foreach (RecommendReviewListDto dto in HomeRecommendPopupDao.RecommendReviewPopupList)
        {
            GameObject cell = NGUITools.AddChild(reviewGrid.gameObject, reviewBase);
            cell.SetActive(true);
            cell.transform.Find("StoryTitle").GetComponent<UILabel>().text = dto.StoryTitle;
            cell.transform.Find("ReviewTitle").GetComponent<UILabel>().text = dto.ReviewTitle;
            cell.transform.Find("ReviewComment").GetComponent<UILabel>().text = dto.ReviewComment;
            cell.transform.Find("LikeCount").GetComponent<UILabel>().text = string.Format(Message.Like + " {0}", dto.LikeCount);
            cell.transform.Find("Read/Label").GetComponent<UILabel>().text = Message.HomeRecommendPopupRead;
            // Each cell gets its own texture reference, so every download callback fills its own
            // cell even when downloads finish out of order.
            UITexture storyTexture = cell.transform.Find("Texture").GetComponent<UITexture>();
            StartCoroutine(CommonWebRequest.Texture(dto.StoryIconUrl, (Texture2D texture) =>
            {
                storyTexture.mainTexture = texture;
            }));
            // The delegate finds the method by its name string, so renaming ShowPopupStoryDetail
            // breaks the tap without a compile error. parameters[0] is its gstoryId.
            EventDelegate eventDelegate = new EventDelegate(this, "ShowPopupStoryDetail");
            eventDelegate.parameters[0].value = dto.GstoryId;
            cell.transform.Find("Read").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        reviewGrid.Reposition();
    }

    public void ShowPopupStoryDetail(int gstoryId)
    {
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_HOME_RECOMMEND_POPUP);
        // HOME_RECOMMEND_POPUP_OPEN_FLAG stays set while this popup is open, so a story started
        // from the detail brings this popup back on the return to Home.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(gstoryId);
    }

    public void OnCloseButton()
    {
        // Cleared before closing so the return to Home no longer reopens this popup.
        SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_OPEN_FLAG, 0);
        CommonPopupManager.ClosePopup();
    }
}
