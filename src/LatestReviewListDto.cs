/*
 * Holds one entry of a latest-reviews list, built from a deserialized JSON object whose keys are
 * the server's snake_case field names. Fields are read-only once the constructor fills them; with
 * null input every field keeps its default (0 or null).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;

public class LatestReviewListDto
{
    private int storyReviewId;
    private int gstoryId;
    private string reviewTitle;
    private string reviewComment;
    private string editDate;
    private int likeCount;
    private int ratingNumber;
    private string storyTitle;
    private string storyIconUrl;

    /// <summary>
	/// レビューID
	/// </summary>
    public int StoryReviewId
    {
        get { return storyReviewId; }
    }

    /// <summary>
	/// gstoryId
	/// </summary>
    public int GstoryId
    {
        get { return gstoryId; }
    }

    /// <summary>
	/// レビュータイトル
	/// </summary>
    public string ReviewTitle
    {
        get { return reviewTitle; }
    }

    /// <summary>
	/// レビューコメント
	/// </summary>
    public string ReviewComment
    {
        get { return reviewComment; }
    }

    /// <summary>
    /// The date string is kept exactly as the server sent it and is never parsed here.
    /// </summary>
    public string EditDate
    {
        get { return editDate; }
    }

    /// <summary>
	/// レビューいいね数
	/// </summary>
    public int LikeCount
    {
        get { return likeCount; }
    }

    /// <summary>
	/// レビュー評価数
	/// </summary>
    public int RatingNumber
    {
        get { return ratingNumber; }
    }

    /// <summary>
	/// 物語タイトル
	/// </summary>
    public string StoryTitle
    {
        get { return storyTitle; }
    }

    /// <summary>
	/// 物語アイコンURL
	/// </summary>
    public string StoryIconUrl
    {
        get { return storyIconUrl; }
    }

    /// <summary>
    /// Every key is read with the indexer, so a missing key throws KeyNotFoundException. Numbers go
    /// through Convert.ToInt32, which accepts the long or double values a JSON parser produces and
    /// turns null into 0. Strings use a direct cast, so a non-string value throws
    /// InvalidCastException and a JSON null gives null.
    /// </summary>
    public LatestReviewListDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            storyReviewId = Convert.ToInt32(data["u_story_review_id"]);
            gstoryId = Convert.ToInt32(data["m_gstory_id"]);
            reviewTitle = (string)data["review_title"];
            reviewComment = (string)data["review_comment"];
            editDate = (string)data["edit_date"];
            likeCount = Convert.ToInt32(data["like_count"]);
            ratingNumber = Convert.ToInt32(data["rating_number"]);
            storyTitle = (string)data["story_title"];
            storyIconUrl = (string)data["story_icon_url"];
        }
    }
}
