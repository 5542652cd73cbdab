using UnityEngine;
using ScriptEngine;

/// <summary>
/// Asks whether to stop reading. Yes ends the story towards the story select scene; No closes.
/// </summary>
public class NFinishDialog : MonoBehaviour
{
    private static NFinishDialog _Instance;

    [SerializeField]
    GameObject _panel;
    [SerializeField]
    UIButton _YesButton;
    [SerializeField]
    UIButton _NoButton;

    public static NFinishDialog Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<NFinishDialog>();
        }
        return _Instance;
    }

    void Awake()
    {
        EventDelegate.Add(_YesButton.onClick, OnTapYes);
        EventDelegate.Add(_NoButton.onClick, OnTapNo);
        _panel.SetActive(false);
    }

    public void Show()
    {
        _panel.SetActive(true);
    }

    public void OnTapYes()
    {
        _panel.SetActive(false);
        StoryHandler handler = StoryHandler.Singleton();
        // Once the story has finished, the engine no longer dispatches, so the scene is left here.
        if (handler.IsFinished)
        {
            StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
            return;
        }
        FinishSetting finish = new FinishSetting();
        finish.Destination = FinishDestination.STORY_SELECT;
        handler.Site2Engine.OnReceiveFinishSetting(finish);
        handler.Finish();
    }

    public void OnTapNo()
    {
        _panel.SetActive(false);
    }
}
