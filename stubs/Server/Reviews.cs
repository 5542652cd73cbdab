// Stand-in for the game server's story reviews: the review list with the users' own reviews, likes, reports and user pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public partial class GameServer
{
    /// <summary>Reviews written by users (review_list_api's row fields, plus "m_gstory_id" and "_uid" of the writer).</summary>
    public readonly List<JsonObject> UserReviews = new List<JsonObject>();

    /// <summary>Reports received: u_story_review_id, report_type, report_comment and the reporter's uid.</summary>
    public readonly List<JsonObject> ReviewReports = new List<JsonObject>();

    /// <summary>Review id -> uids of the users who like it.</summary>
    readonly Dictionary<int, HashSet<string>> reviewLikes = new Dictionary<int, HashSet<string>>();

    int nextReviewId = 9000;

    void RegisterReviewHandlers()
    {
        handlers["/api/review_list_api.php"] = ReviewList;
        handlers["/api/review_regist_api.php"] = ReviewRegist;
        handlers["/api/review_like_api.php"] = ReviewLike;
        handlers["/api/review_report_api.php"] = ReviewReport;
        handlers["/api/review_user_page_api.php"] = ReviewUserPage;
    }

    /// <summary>Every review of review_list_api.json's entries (the data set's readers), by id.</summary>
    IEnumerable<JsonObject> DataReviews()
    {
        foreach (var kv in Entries("api/review_list_api"))
        {
            foreach (JsonNode n in kv.Value?["review_list"] as JsonArray ?? new JsonArray())
            {
                JsonObject o = (JsonObject)n.DeepClone();
                o["m_gstory_id"] = int.Parse(kv.Key);
                yield return o;
            }
        }
    }

    /// <summary>A review row as this caller sees it: the writer's current name and icon, likes counted, own like and report marks.</summary>
    JsonObject ReviewRow(JsonObject review, UserState viewer)
    {
        JsonObject row = (JsonObject)review.DeepClone();
        int id = (int)row["u_review_id"];
        UserState writer = row["_uid"] != null ? FindUser(row["_uid"].ToString()) : null;
        if (writer != null)
        {
            row["nickname"] = writer.Nickname;
            row["image_id"] = writer.ProfileImageId;
            row["profile_private_flag"] = writer.ProfilePrivateFlag;
        }
        HashSet<string> likes;
        reviewLikes.TryGetValue(id, out likes);
        row["total_like_count"] = (row["total_like_count"] != null ? (int)row["total_like_count"] : 0) + (likes != null ? likes.Count : 0);
        row["like_flag"] = likes != null && likes.Contains(viewer.Uid) ? 1 : 0;
        row["report_flag"] = ReviewReports.Any(x => (int)x["u_story_review_id"] == id && x["_uid"].ToString() == viewer.Uid) ? 1 : 0;
        row.Remove("_uid");
        return row;
    }

    /// <summary>The reviews of story GS as VIEWER sees them: the data set's and the users', newest first (sort 0) or most liked first (1).</summary>
    List<JsonObject> ReviewRows(int gs, UserState viewer, int sort)
    {
        JsonArray data = Entries("api/review_list_api")[gs.ToString()]?["review_list"] as JsonArray ?? new JsonArray();
        List<JsonObject> rows = data.Select(x => ReviewRow((JsonObject)x, viewer)).ToList();
        rows.AddRange(UserReviews.Where(x => (int)x["m_gstory_id"] == gs).Select(x => ReviewRow(x, viewer)));
        rows = sort == 1
            ? rows.OrderByDescending(x => (int)x["total_like_count"]).ToList()
            : rows.OrderByDescending(x => x["edit_date"].ToString(), StringComparer.Ordinal).ToList();
        foreach (JsonObject row in rows)
        {
            row.Remove("m_gstory_id");
        }
        return rows;
    }

    /// <summary>
    /// review_list_api.json's reviews of the story asked for with those users wrote, newest first (sort_type 0) or most
    /// liked first (1); my_review is the caller's own review, or the defaults to write one (story_clear_flag 1 once a
    /// chapter of the story was played to its end).
    /// </summary>
    JsonNode ReviewList(Call c)
    {
        UserState u = c.User;
        JsonObject r = Lookup("api/review_list_api", c) as JsonObject ?? new JsonObject();
        int gs = c.Int("m_gstory_id");
        r["review_list"] = new JsonArray(ReviewRows(gs, u, c.Int("sort_type")).ToArray());

        JsonObject mine = UserReviews.FirstOrDefault(x => (int)x["m_gstory_id"] == gs && x["_uid"].ToString() == u.Uid);
        JsonObject my = new JsonObject
        {
            ["nickname"] = u.Nickname, ["image_id"] = u.ProfileImageId, ["rating_number"] = 0, ["review_title"] = "", ["comment"] = "",
            ["introduction"] = u.Introduction, ["spoil_flag"] = 0, ["private_flag"] = 0, ["profile_private_flag"] = u.ProfilePrivateFlag,
            ["report_status"] = 0, ["story_clear_flag"] = u.PlayedGstories.Contains(gs) ? 1 : 0
        };
        if (mine != null)
        {
            foreach (string k in new[] { "rating_number", "review_title", "comment", "spoil_flag", "private_flag" })
            {
                my[k] = mine[k].DeepClone();
            }
        }
        r["my_review"] = my;
        return r;
    }

    /// <summary>Writes (or rewrites) the caller's review of the story.</summary>
    JsonNode ReviewRegist(Call c)
    {
        UserState u = c.User;
        int gs = c.Int("m_gstory_id");
        JsonObject mine = UserReviews.FirstOrDefault(x => (int)x["m_gstory_id"] == gs && x["_uid"].ToString() == u.Uid);
        if (mine == null)
        {
            mine = new JsonObject
            {
                ["u_review_id"] = ++nextReviewId, ["m_gstory_id"] = gs, ["_uid"] = u.Uid, ["total_like_count"] = 0,
                ["report_status"] = 0, ["pickup_flag"] = 0
            };
            UserReviews.Add(mine);
        }
        mine["rating_number"] = c.Int("rating_number");
        mine["review_title"] = c.Param("review_title") ?? "";
        mine["comment"] = c.Param("review_comment") ?? "";
        mine["spoil_flag"] = c.Int("spoil_flag");
        mine["private_flag"] = c.Int("private_flag");
        mine["edit_date"] = Now();
        return Lookup("api/review_regist_api", c) ?? new JsonObject();
    }

    /// <summary>A like of the review, or its withdrawal when the caller already likes it.</summary>
    JsonNode ReviewLike(Call c)
    {
        int id = c.Int("u_story_review_id");
        HashSet<string> likes;
        if (!reviewLikes.TryGetValue(id, out likes))
        {
            likes = new HashSet<string>();
            reviewLikes[id] = likes;
        }
        if (!likes.Remove(c.User.Uid))
        {
            likes.Add(c.User.Uid);
        }
        return Lookup("api/review_like_api", c) ?? new JsonObject();
    }

    JsonNode ReviewReport(Call c)
    {
        ReviewReports.Add(new JsonObject
        {
            ["u_story_review_id"] = c.Int("u_story_review_id"), ["report_type"] = c.Int("report_type"),
            ["report_comment"] = c.Param("report_comment") ?? "", ["_uid"] = c.User.Uid
        });
        return Lookup("api/review_report_api", c) ?? new JsonObject();
    }

    /// <summary>A review as a user page lists it.</summary>
    static JsonObject UserPageReview(JsonObject row)
    {
        return new JsonObject
        {
            ["u_story_review_id"] = row["u_review_id"].DeepClone(), ["m_gstory_id"] = row["m_gstory_id"].DeepClone(),
            ["rating_number"] = row["rating_number"].DeepClone(), ["like_count"] = row["total_like_count"].DeepClone(),
            ["review_title"] = row["review_title"].DeepClone(), ["comment"] = row["comment"].DeepClone(), ["edit_date"] = row["edit_date"].DeepClone(),
            ["like_flag"] = row["like_flag"].DeepClone(), ["spoil_flag"] = row["spoil_flag"].DeepClone(), ["private_flag"] = row["private_flag"]?.DeepClone() ?? 0,
            ["report_status"] = row["report_status"].DeepClone(), ["nickname"] = row["nickname"].DeepClone()
        };
    }

    string ProfileImageFile(int id)
    {
        JsonNode img = (Master()["m_profile_image"] as JsonArray ?? new JsonArray()).FirstOrDefault(x => x["m_profile_image_id"] != null && (int)x["m_profile_image_id"] == id);
        return img != null ? img["image_file_name"].ToString() : "";
    }

    /// <summary>
    /// The page of the writer of u_story_review_id (a reader of the data set, or a user), else the caller's own page
    /// (page_type 1) with the reviews the caller wrote.
    /// </summary>
    JsonNode ReviewUserPage(Call c)
    {
        UserState u = c.User;
        JsonObject r = Lookup("api/review_user_page_api", c) as JsonObject ?? new JsonObject();
        List<JsonObject> rows;
        if (c.Param("u_story_review_id") != null)
        {
            int id = c.Int("u_story_review_id");
            JsonObject review = UserReviews.FirstOrDefault(x => (int)x["u_review_id"] == id) ?? DataReviews().FirstOrDefault(x => (int)x["u_review_id"] == id);
            if (review == null)
            {
                throw new ApiErrorException(1500, "This review is no longer available.");
            }
            UserState writer = review["_uid"] != null ? FindUser(review["_uid"].ToString()) : null;
            if (writer != null)
            {
                return OwnPage(r, writer, 2);
            }
            JsonObject row = ReviewRow(review, u);
            row["m_gstory_id"] = review["m_gstory_id"].DeepClone();
            rows = new List<JsonObject> { row };
            r["page_type"] = 2;
            r["nickname"] = row["nickname"].DeepClone();
            r["m_profile_image_id"] = row["image_id"].DeepClone();
            r["image_file_name"] = ProfileImageFile((int)row["image_id"]);
            r["private_flag"] = row["profile_private_flag"].DeepClone();
            r["review_count"] = 1;
            r["total_like_count"] = row["total_like_count"].DeepClone();
            r["review_list"] = new JsonArray(rows.Select(x => (JsonNode)UserPageReview(x)).ToArray());
            return r;
        }
        return OwnPage(r, u, 1);
    }

    JsonObject OwnPage(JsonObject r, UserState u, int pageType)
    {
        List<JsonObject> rows = UserReviews.Where(x => x["_uid"].ToString() == u.Uid).Select(x =>
        {
            JsonObject row = ReviewRow(x, u);
            row["m_gstory_id"] = x["m_gstory_id"].DeepClone();
            return row;
        }).OrderByDescending(x => x["edit_date"].ToString(), StringComparer.Ordinal).ToList();
        r["page_type"] = pageType;
        r["nickname"] = u.Nickname;
        r["name"] = u.LastName + " " + u.FirstName;
        r["birthday"] = u.Birthday;
        r["introduction"] = u.Introduction;
        r["m_profile_image_id"] = u.ProfileImageId;
        r["image_file_name"] = ProfileImageFile(u.ProfileImageId);
        r["private_flag"] = u.ProfilePrivateFlag;
        r["review_count"] = rows.Count;
        r["total_like_count"] = rows.Sum(x => (int)x["total_like_count"]);
        r["review_list"] = new JsonArray(rows.Select(x => (JsonNode)UserPageReview(x)).ToArray());
        return r;
    }
}
