/*
 * Holds one entry of a recommended-reviews list, parsed from a deserialized JSON object in the
 * constructor and exposed through read-only properties. Unlike the latest-review entry it carries
 * a title id, a review get type and a favorite flag, and two of its keys are optional.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;

public class RecommendReviewListDto
{
    public int StoryReviewId
    {
        get { return storyReviewId; }
    }
    private int storyReviewId;

    public int GstoryId
    {
        get { return gstoryId; }
    }
    private int gstoryId;

    public int TitleId
    {
        get { return titleId; }
    }
    private int titleId;

    public string ReviewTitle
    {
        get { return reviewTitle; }
    }
    private string reviewTitle;

    public string ReviewComment
    {
        get { return reviewComment; }
    }
    private string reviewComment;

    public int LikeCount
    {
        get { return likeCount; }
    }
    private int likeCount;

    public int RatingNumber
    {
        get { return ratingNumber; }
    }
    private int ratingNumber;

    public string StoryTitle
    {
        get { return storyTitle; }
    }
    private string storyTitle;

    public string StoryIconUrl
    {
        get { return storyIconUrl; }
    }
    private string storyIconUrl;

    /// <summary>
    /// Kept as the raw integer from review_get_type, with no enum mapping.
    /// </summary>
    public int ReviewGetType
    {
        get { return reviewGetType; }
    }
    private int reviewGetType;

    public int FavoriteFlag
    {
        get { return favoriteFlag; }
    }
    private int favoriteFlag;

    /// <summary>
    /// Required keys use the indexer and throw KeyNotFoundException when absent. m_title_id and
    /// favorite_flag are checked first and keep their default 0 when missing. A null dictionary
    /// leaves every field at its default.
    /// </summary>
    public RecommendReviewListDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            storyReviewId = Convert.ToInt32(data["u_story_review_id"]);
            gstoryId = Convert.ToInt32(data["m_gstory_id"]);
            titleId = data.ContainsKey("m_title_id") ? Convert.ToInt32(data["m_title_id"]) : titleId;
            reviewTitle = (string)data["review_title"];
            reviewComment = (string)data["review_comment"];
            likeCount = Convert.ToInt32(data["like_count"]);
            ratingNumber = Convert.ToInt32(data["rating_number"]);
            storyTitle = (string)data["story_title"];
            storyIconUrl = (string)data["story_icon_url"];
            reviewGetType = Convert.ToInt32(data["review_get_type"]);
            favoriteFlag = data.ContainsKey("favorite_flag") ? Convert.ToInt32(data["favorite_flag"]) : favoriteFlag;
        }
    }
}
