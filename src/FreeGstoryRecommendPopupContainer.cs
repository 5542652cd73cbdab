/*
 * Shows a popup that recommends up to three free stories, based on the story whose id is stored in
 * session data. Show activates the object and starts StartTask. StartTask posts that id and a flag
 * to the recommend API and waits while Using fills the id list and the id-to-caption map from the
 * JSON reply. If no ids came back, the popup is hidden and closed; otherwise a template button is
 * cloned once per id whose story and title master records both exist. Tapping a clone opens a
 * detail popup with that id's caption and posts a log entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class FreeGstoryRecommendPopupContainer : MonoBehaviour
{
    Transform thumbnailButtonBase;
    IList<int> recommendFreeGstoryIdList;
    /// <summary>
    /// Created with the field so that OnTapThumbnail's lookup works even when the reply had no
    /// caption object.
    /// </summary>
    IDictionary<int,string> recommendFreeGstoryDic = new Dictionary<int, string>();
    private MTitleDto mTitleDto;
    private MGstoryDto mGstoryDto;
	private const int FLAG_ON = 1;

    public void Show()
    {
        gameObject.SetActive(true);
        StartCoroutine(StartTask());
    }

    IEnumerator StartTask()
    {
        var gstoryId = SessionData.Get<int>(SessionDataKey.GSTORY_ID, 0);

		Dictionary<string, object> send_dic = new Dictionary<string, object>();
		send_dic.Add("free_gstory_recommend_flag", FLAG_ON);
		send_dic.Add("read_gstory_id", gstoryId);

        // Waiting here ensures Using has set the fields before they are checked below.
        yield return StartCoroutine(
            Using("/api/get_recommend_api.php", send_dic)
        );

        // The list stays null when the request returned an empty response, because Using exits
        // before creating it.
        if(recommendFreeGstoryIdList == null || recommendFreeGstoryIdList.Count == 0)
        {
            transform.gameObject.SetActive(false);
            CommonPopupManager.ClosePopup();
        }else{
            ShowPopup(recommendFreeGstoryIdList);
        }
    }

    #region ShowPopup

    void ShowPopup(IList<int> list)
    {
        // CreateThumbnail clones this template and reparents each clone under the template's
        // parent, so it must be found first.
        thumbnailButtonBase = transform.Find("Table/ThumbnailButtonBase");
        transform.Find("Message").GetComponent<UILabel>().text = Message.RecommendFreeStoryMessage;

        CreateThumbnail(list);
    }


    void CreateThumbnail(IList<int> list)
    {
        var col = 3;
        var grid = transform.Find("Table").GetComponent<UIGrid>();
        var count = 0;
        foreach (int gstoryId in list)
        {
            // count rises only when a button is actually built, so ids without master data are
            // skipped without using a slot. For example, with ids [5, 9, 12, 20] where 9 has no
            // story record, buttons are made for 5, 12 and 20.
            if(count >= col) break;
            mGstoryDto = MasterDao.MGstoryDao.GetDto (gstoryId);
            if(mGstoryDto != null) {
                mTitleDto =  MasterDao.MTitleDao.GetDto (mGstoryDto.TitleId);
                if(mTitleDto != null) {
                    var gobj = Object.Instantiate(thumbnailButtonBase.gameObject) as GameObject;
                    var button = gobj.transform;
                    button.parent = thumbnailButtonBase.parent;
                    button.localScale = new Vector3(1f, 1f, 1f);
                    button.Find("ThumbnailTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(
                        mGstoryDto.ImgUrl,
                        texture => {
                            // The loading indicator stays visible until the thumbnail texture
                            // arrives.
                            button.Find("ThumbnailTexture/Loading").gameObject.SetActive(false);
                            button.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
                        }
                    );
                    button.Find("TitleTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(
                        mTitleDto.ImgUrl, 
                        texture => {
                            button.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
                        }
                    );
                    button.Find("StoryLabel").GetComponent<UILabel>().text = mGstoryDto.Name;
                    button.Find("StoryLabel").GetComponent<UILabel>().color = GetColor("#0E143AFF");
                    gobj.name = gstoryId.ToString();
                    // The delegate resolves OnTapThumbnail by name, and its first parameter is
                    // bound to this clone's id, so each button reports its own story.
                    EventDelegate onClick = new EventDelegate(this, "OnTapThumbnail");
                    onClick.parameters [0].value = gstoryId;
                    button.GetComponent<UIEventTrigger>().onClick.Add(onClick);
                    ++count;
                }
            }
        }
        // The template is hidden only after cloning, so the clones stay active while the template
        // itself does not appear among them.
        thumbnailButtonBase.gameObject.SetActive(false);
        grid.Reposition();
    }

    void OnTapThumbnail(int gstory)
    {
        // Stays empty when the API sent no caption for this id.
        var recommendTag = "";
        if(recommendFreeGstoryDic.ContainsKey(gstory))
        {
            recommendTag = recommendFreeGstoryDic[gstory];
        }
        CommonPopupManager.ShowPopup (Resources.Load<GameObject> ("Prefabs/Popup/ReccomendDetailPopup"), null).GetComponent<ReccomendDetailPopup>().Show (gstory, recommendTag);
        StartCoroutine(LogCallDao.DoLogCallPostAPI(
            string.Format(Message.TapRecommendFreeStory, gstory),
            LogCallDao.LOG_TYPE.NEXT_STORY_RECOMMEND, 1f));
    }
    #endregion

    public IEnumerator Using(string url, Dictionary<string, object> sendDic)
	{
		string recommendFreeGstoryData = "";

		IEnumerator process = CommonWebRequest.Api(
			url,
			sendDic,
			response => recommendFreeGstoryData = response,
			true,
			null
		);
		// Steps the request enumerator by hand, one frame per step; the response callback sets
		// recommendFreeGstoryData before the loop ends.
		while (process.MoveNext()) {
			yield return null;
		}

		if (string.IsNullOrEmpty (recommendFreeGstoryData))
			yield break;

		// For a reply like
		// {"free_gstory_id_list":[12,7],"reccomend_free_gstory_caption_list":{"12":"New"}}, the
		// list becomes [12, 7] and the map becomes {12: "New"}. Convert.ToInt32 turns the parsed
		// numbers and the string keys into ints.
		var jsonChara = MiniJson.Deserialize(recommendFreeGstoryData) as Dictionary<string, object>;
		var freeGstoryIdList = jsonChara ["free_gstory_id_list"] as IList;
		var recommendFreeGstoryCaptionList = jsonChara ["reccomend_free_gstory_caption_list"] as Dictionary<string, object>;
		recommendFreeGstoryIdList = new List<int> ();
		foreach (var int_recommendFreeGstoryIdCount in freeGstoryIdList) {
			recommendFreeGstoryIdList.Add (System.Convert.ToInt32(int_recommendFreeGstoryIdCount));
		}

		// The caption object is optional; only the id list is required.
		if (recommendFreeGstoryCaptionList != null) {
			foreach (var dic_pair in recommendFreeGstoryCaptionList) {
                recommendFreeGstoryDic.Add (System.Convert.ToInt32(dic_pair.Key), (string)dic_pair.Value);
            }
        }
	}

    /// <summary>
    /// Parses an HTML-style hex code such as #RRGGBBAA through Unity's ColorUtility. The success
    /// flag is ignored.
    /// </summary>
    private Color GetColor(string colorCode)
    {
        var color = new Color();
        ColorUtility.TryParseHtmlString ( colorCode, out color );
        return color;
    }
}
