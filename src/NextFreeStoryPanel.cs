/*
 * Shows a card recommending the next story, using a name, image and scenario id that the caller
 * supplies. SetData fills the label, lazily loads and fades in the image, and wires the start
 * button to OnReadStory. OnReadStory writes the continue-session data, loads StoryScene and posts
 * a log of the tap. A quick downward flick, by touch or by mouse, plays a 0.3 s fade once, after
 * which Finish calls OnCloseButton to run the callback and destroy the panel.
 */
using UnityEngine;

public class NextFreeStoryPanel : MonoBehaviour
{
    private Vector2 _tapStartPosition;    // タップした位置
    private Vector2 _tapEndPosition;      // フリックしてタップ終了時の位置
    private float _tapTimer;              // タップする間にかかる時間
    private float _flickTime = 0.1f;          // タッチ時間制限
    /// <summary>
    /// Minimum distance in screen pixels between press and release for a flick.
    /// </summary>
    private float _flickMagnitude = 50.0f;       // フリックとみなす距離

    /// <summary>
    /// Makes the fade-out run only for the first flick.
    /// </summary>
    private bool _animationPlayedFlag = false;

    /// <summary>
    /// Stored only when a non-null callback is passed in.
    /// </summary>
    private System.Action _OnCloseCallback;     // 閉じる時のコールバック
    /**
    * 情報を挿入する
    */
    public void SetData(int gstoryId, int scenarioId, string storyName, string storyImg, System.Action callback = null)
    {
        // SetData needs the NextFreeStory child and its Name, Texture and StartButton descendants.
        var nextFreeStoryObj = transform.Find("NextFreeStory").gameObject;
        var nameLabel = transform.Find("NextFreeStory/Name").GetComponent<UILabel>();
        var name = storyName;
        nameLabel.text = name;

        var imgObj = nextFreeStoryObj.AddComponent<LazyLoadTexture>();
        // The texture arrives later. Its callback hides the spinner, sets alpha to 0 and enables
        // the TweenAlpha that fades it in.
        imgObj.SetUrl(storyImg, (texture) =>
        {
            nextFreeStoryObj.transform.Find("Texture/Loading").gameObject.SetActive(false);
            var tex = nextFreeStoryObj.transform.Find("Texture").GetComponent<UITexture>();
            tex.mainTexture = texture;
            tex.alpha = 0;
            nextFreeStoryObj.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        var startButtonObj = transform.Find("NextFreeStory/StartButton").gameObject;
        // The caller's scenario id is used as the resume point without any lookup.
        var continueScenarioId = scenarioId;
        // OnReadStory is bound by name, and parameters 0 and 1 map to gstoryId and nextScenarioId.
        EventDelegate ed = new EventDelegate(this, "OnReadStory");
        ed.parameters[0].value = gstoryId;
        ed.parameters[1].value = continueScenarioId;
        // Calling SetData again adds a second handler to the button.
        startButtonObj.GetComponent<UIEventTrigger>().onClick.Add(ed);
        nextFreeStoryObj.SetActive(true);

        // コールバックを引数に入れる
        if (callback != null)
        {
            // An earlier callback is kept when this call passes null.
            _OnCloseCallback = callback;
        }
    }
    /**
    * 閉じるボタン
    */
    public void OnCloseButton()
    {
        if (_OnCloseCallback != null)
        {
            // The callback runs before the panel is destroyed.
            _OnCloseCallback();
        }
        GameObject.Destroy(this.gameObject);
    }
    /**
    * スキャンダル記事を読みに行く
    */
    public void OnReadStory(int gstoryId, int nextScenarioId = 0)

    {
        // ストーリーシーン用のセッションデータを作る
        StoryHelper.SetContinueSession(gstoryId, nextScenarioId);

        // ストーリー再生シーンに移行する
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        // The log message is Message.TapReadNextStoryFromHome formatted with the story id, and it
        // is sent alongside the scene load.
        StartCoroutine(
            LogCallDao.DoLogCallPostAPI(string.Format(Message.TapReadNextStoryFromHome, gstoryId),
            LogCallDao.LOG_TYPE.NEXT_STORY_RECOMMEND, 1.0f)
        );
    }


    /**
    * 下フリックの挙動
    * タップした位置と指を離した位置による
    */
    private void Update()
    {
        // スマホ入力
        if (Input.touchCount > 0)
        {
            // タップ開始
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Only the first touch's start position is recorded.
                _tapStartPosition = Input.GetTouch(0).position;
            }

            // フリックチェック
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // タップ終了
                _tapEndPosition = Input.GetTouch(0).position;

                // スワイプ入力を読む
                var direction = _tapEndPosition - _tapStartPosition;
                // フリック最低距離以上かつフリック最低時間内かつ下方向
                if (direction.magnitude >= _flickMagnitude && _tapTimer <= _flickTime && (direction.y <= 0.0f) && Mathf.Abs(direction.x) < Mathf.Abs(direction.y))
                {
                    // カードスワイプが呼ばれる
                    PlaySwipe();
                }

                // カウンター初期化
                _tapTimer = 0.0f;
            }
        }

        // エディター入力
        if (Input.GetMouseButtonDown(0))
        {
            // Press and release positions also come from the mouse, and they overwrite the touch
            // values when both are present.
            _tapStartPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            // A release counts as a flick only when the drag is at least 50 pixels, points down or
            // is level, and is more vertical than horizontal.
            _tapEndPosition = Input.mousePosition;

            // スワイプ入力を読む
            var direction = _tapEndPosition - _tapStartPosition;
            // フリック最低距離以上かつフリック最低時間内かつ下方向
            if (direction.magnitude >= _flickMagnitude && _tapTimer <= _flickTime && (direction.y <= 0.0f) && Mathf.Abs(direction.x) < Mathf.Abs(direction.y))
            {
                // カードスワイプが呼ばれる
                PlaySwipe();
            }

            // カウンター初期化
            _tapTimer = 0.0f;
        }
    }

    /**
    * プレイヤーのフリック空振り演出
    */
    public void PlaySwipe()
    {
        if (!_animationPlayedFlag)
        {
            // The flag is set right after the fade starts, so later flicks are ignored.
            CloseSwipe();
            _animationPlayedFlag = true;
        }
    }

    /**
    * コンテニュー時の空振り退場演出 
    */
    public void CloseSwipe()
    {
        // A new TweenAlpha on the root fades the whole card from 1 to 0 over 0.3 s.
        TweenAlpha tweenAlpha = this.gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.from = 1.0f;
        tweenAlpha.to = 0.0f;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.Play();
        tweenAlpha.onFinished.Add(new EventDelegate(this, "Finish"));
    }

    /// <summary>
    /// Runs when the fade ends and closes the panel the same way the close button does.
    /// </summary>
    private void Finish()
    {
        this.OnCloseButton();
    }
}
