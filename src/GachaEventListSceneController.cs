/*
 * Builds the scene that lists the gacha events now running. Awake registers the scene and logs a
 * screen view. StartTask waits for GachaEventListDao, clones a hidden template cell into the grid
 * for each event, and only then calls CommonSceneManager.StartScene. A tap stores the event's
 * gacha id in the session and loads the event top scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The list of gacha events: one banner per event now running; tapping one opens its event top.
/// </summary>
public class GachaEventListSceneController : MonoBehaviour
{
    /// <summary>
    /// 表示タブ (SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB)
    /// </summary>
    public enum TAB
    {
        ACTIVE, // 開催中
    }

    [SerializeField]
    private UIGrid eventGrid;

    [SerializeField]
    private GameObject eventBase;

    void Awake()
    {
        CommonSceneManager.AwakeScene(Message.GachaEventTopSceneName, SelectedFooterButtonType.MYROOM, true);
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "GachaEventListScene", "", "", ""));
    }

    void Start()
    {
        StartCoroutine(StartTask());
    }

    private IEnumerator StartTask()
    {
        yield return StartCoroutine(GachaEventListDao.Using(new Dictionary<string, object>()));

        // The template stays hidden, so only its clones appear in the grid.
        eventBase.SetActive(false);
        foreach (GachaEventListDto dto in GachaEventListDao.getMDtoList)
        {
            GameObject cell = NGUITools.AddChild(eventGrid.gameObject, eventBase);
            cell.SetActive(true);
            cell.name = dto.MGachaId.ToString();
            cell.transform.Find("TitleLabel").GetComponent<UILabel>().text = dto.Title;
            cell.transform.Find("DetailLabel").GetComponent<UILabel>().text = dto.Detail;
            // EndDate is parsed with the invariant culture, so the device locale does not change
            // how it is read.
            DateTime endDate = DateTime.Parse(dto.EndDate, CultureInfo.InvariantCulture);
            cell.transform.Find("EndDateLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventEndDate, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute);
            UITexture banner = cell.transform.Find("Banner").GetComponent<UITexture>();
            // Each banner loads in its own coroutine, so the list is built without waiting for the
            // images.
            StartCoroutine(CommonWebRequest.Texture(dto.BannerImagePath, (Texture2D texture) =>
            {
                banner.mainTexture = texture;
            }));
            EventDelegate eventDelegate = new EventDelegate(this, "OnTapEvent");
            // The gacha id is bound as the delegate's argument, so OnTapEvent gets the id of the
            // tapped cell.
            eventDelegate.parameters[0].value = dto.MGachaId;
            cell.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        eventGrid.Reposition();

        StartCoroutine(CommonSceneManager.StartScene());
    }

    /// <summary>
    /// イベントバナータップ
    /// </summary>
    public void OnTapEvent(int gachaId)
    {
        SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, gachaId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }
}
