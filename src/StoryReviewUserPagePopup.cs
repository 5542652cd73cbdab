using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A reviewer's page: icon, nickname, introduction, counts and the reviews written. Opened for the
/// writer of a review, or for the user's own profile, which can be edited from here.
/// </summary>
public class StoryReviewUserPagePopup : MonoBehaviour
{
    [SerializeField]
    private UITexture profileTexture;

    [SerializeField]
    private UILabel nicknameLabel;

    [SerializeField]
    private UILabel introductionLabel;

    [SerializeField]
    private UILabel reviewCountLabel;

    [SerializeField]
    private UILabel likeCountLabel;

    [SerializeField]
    private UIGrid reviewGrid;

    [SerializeField]
    private GameObject reviewBase;

    [SerializeField]
    private GameObject editButton;

    /// <summary>
    /// 生成したレビュー行
    /// </summary>
    private List<GameObject> reviewCellList = new List<GameObject>();

    /// <summary>
    /// レビューを書いたユーザーのページを表示
    /// </summary>
    /// <param name="reviewId">レビューID</param>
    public void ShowPopup(int reviewId)
    {
        editButton.SetActive(false);
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("u_story_review_id", reviewId);
        StartCoroutine(ShowTask(sendDic));
    }

    /// <summary>
    /// 自分のプロフィールページを表示
    /// </summary>
    public void ShowPopupProfile()
    {
        editButton.SetActive(true);
        StartCoroutine(ShowTask(null));
    }

    private IEnumerator ShowTask(Dictionary<string, object> sendDic)
    {
        // The DAO keeps its last page until Reset, so each opening loads the page asked for.
        StoryReviewUserPageDao.Reset();
        yield return StartCoroutine(StoryReviewUserPageDao.Using(sendDic));

        nicknameLabel.text = StoryReviewUserPageDao.Nickname;
        introductionLabel.text = StoryReviewUserPageDao.Introduction;
        reviewCountLabel.text = string.Format(Message.ReviewCount, StoryReviewUserPageDao.ReviewCount);
        likeCountLabel.text = string.Format(Message.Like + " {0}", StoryReviewUserPageDao.TotalLikeCount);
        if (StoryReviewUserPageDao.ImageFileName != "")
        {
            StartCoroutine(CommonWebRequest.Texture(StoryReviewUserPageDao.ImageFileName, (Texture2D texture) =>
            {
                profileTexture.mainTexture = texture;
            }));
        }

        reviewBase.SetActive(false);
        foreach (GameObject oldCell in reviewCellList)
        {
            Destroy(oldCell);
        }
        reviewCellList.Clear();
        foreach (StoryReviewUserPageReviewDto dto in StoryReviewUserPageDao.ReviewList)
        {
            GameObject cell = NGUITools.AddChild(reviewGrid.gameObject, reviewBase);
            cell.SetActive(true);
            reviewCellList.Add(cell);
            cell.transform.Find("ReviewTitle").GetComponent<UILabel>().text = dto.ReviewTitle;
            cell.transform.Find("ReviewComment").GetComponent<UILabel>().text = dto.Comment;
            cell.transform.Find("EditDate").GetComponent<UILabel>().text = dto.EditDate;
        }
        reviewGrid.Reposition();
    }

    /// <summary>
    /// プロフィール編集
    /// </summary>
    public void OnEditButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ProfileEditPopup"), null).GetComponent<ProfileEditPopup>().ShowPopup(
            StoryReviewUserPageDao.Introduction,
            StoryReviewUserPageDao.PrivateFlag,
            StoryReviewUserPageDao.MProfileImageId,
            false,
            (introduction, privateFlag, imageId) =>
            {
                // The page is loaded again to show the saved profile.
                StartCoroutine(ShowTask(null));
            });
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
