using System.Collections;
using UnityEngine;

/// <summary>
/// The draw effect between GachaPlayExchangePopup and the result: the performance picture of the
/// first prize drawn is shown for a while, then the result scene follows. A tap skips the wait.
/// </summary>
public class GachaEventPlaySceneController : MonoBehaviour
{
    /// <summary>
    /// 演出時間（秒）
    /// </summary>
    private const float EFFECT_TIME = 3.0f;

    [SerializeField]
    private UITexture performanceTexture;

    private bool isNext;

    void Awake()
    {
        CommonSceneManager.AwakeScene(Message.GachaEventResultSceneName, SelectedFooterButtonType.MYROOM, true);
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "GachaEventPlayScene", "", "", ""));
    }

    void Start()
    {
        StartCoroutine(StartTask());
    }

    private IEnumerator StartTask()
    {
        if (GachaPlayDao.GetItemInfoList != null && GachaPlayDao.GetItemInfoList.Count > 0)
        {
            StartCoroutine(CommonWebRequest.Texture(GachaPlayDao.GetItemInfoList[0].PerformanceImageUrl, (Texture2D texture) =>
            {
                performanceTexture.mainTexture = texture;
            }));
        }
        StartCoroutine(CommonSceneManager.StartScene());
        yield return new WaitForSeconds(EFFECT_TIME);
        GoResult();
    }

    /// <summary>
    /// 画面タップ：演出スキップ
    /// </summary>
    public void OnTapScreen()
    {
        GoResult();
    }

    private void GoResult()
    {
        if (isNext)
        {
            return;
        }
        isNext = true;
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventResultScene));
    }
}
