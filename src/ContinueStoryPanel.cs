/*
 * Shows a card for resuming a story and handles how it closes. SetData fills in the name label and
 * lazily loads and fades in the story image. It also wires the start button to OnReadStory with
 * the story id and the resume scenario id taken from UserDao. OnReadStory writes the continue and
 * special-story session data and then loads StoryScene. Update watches touch and mouse input for a
 * downward flick. A qualifying flick plays a 0.3 s fade-out once, and when the fade finishes,
 * Finish calls OnCloseButton, which runs the stored callback and destroys the panel.
 */
using UnityEngine;

public class ContinueStoryPanel : MonoBehaviour
{
    private Vector2 _tapStartPosition;    // タップした位置
    private Vector2 _tapEndPosition;      // フリックしてタップ終了時の位置
    private float _tapTimer;              // タップする間にかかる時間
    private float _flickTime = 0.1f;          // タッチ時間制限
    /// <summary>
    /// Minimum flick length, measured in screen pixels between press and release.
    /// </summary>
    private float _flickMagnitude = 50.0f;       // フリックとみなす距離

    /// <summary>
    /// Set by the first swipe so that the fade and close run only once.
    /// </summary>
    private bool _animationPlayedFlag = false;

    /// <summary>
    /// Assigned only when SetData receives a non-null callback, so a later call without one keeps
    /// the earlier callback.
    /// </summary>
    private System.Action _OnCloseCallback;     // 閉じる時のコールバック
    /**
    * 情報を挿入する
    */
    public void SetData(int gstoryId, string scenarioName, System.Action callback = null)
    {
        // These child paths must exist under the panel for SetData to work.
        var gstoryObj = transform.Find("ContinueStory").gameObject;
        var nameLabel = transform.Find("ContinueStory/Name").GetComponent<UILabel>();
        var gstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        nameLabel.text = scenarioName;
        var imgObj = gstoryObj.AddComponent<LazyLoadTexture>();
        // The image arrives later. The callback hides the loading spinner, sets alpha to 0 and
        // enables the existing TweenAlpha so the texture fades in.
        imgObj.SetUrl(gstoryDto.ImgUrl, (texture) =>
        {
            gstoryObj.transform.Find("Texture/Loading").gameObject.SetActive(false);
            var tex = gstoryObj.transform.Find("Texture").GetComponent<UITexture>();
            tex.mainTexture = texture;
            tex.alpha = 0;
            gstoryObj.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        var startButtonObj = transform.Find("ContinueStory/StartButton").gameObject;
        // The resume point is read when SetData runs and is stored in the button's delegate.
        var continueScenarioId = UserDao.GetGstoryContinueScenario(gstoryId);
        // The delegate calls OnReadStory by name, and parameters 0 and 1 fill gstoryId and
        // continueScenarioId by position.
        EventDelegate ed = new EventDelegate(this, "OnReadStory");
        ed.parameters[0].value = gstoryId;
        ed.parameters[1].value = continueScenarioId;
        // Each SetData call adds another click handler to the button.
        startButtonObj.GetComponent<UIEventTrigger>().onClick.Add(ed);
        gstoryObj.SetActive(true);

        // コールバックを引数に入れる
        if (callback != null)
        {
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
            // The callback runs before the object is destroyed.
            _OnCloseCallback();
        }
        GameObject.Destroy(this.gameObject);
    }
    /**
    * スキャンダル記事を読みに行く
    */
    public void OnReadStory(int gstoryId,int continueScenarioId = 0)

    {
        // ゲートでフラグを見て、ストーリーに分岐する
        int type = UserDao.ResumeStoryType;
        // Both resume values come from UserDao and are stored in the session before the scene
        // changes, so StoryScene can read them.
        int chapterEpisodeId = UserDao.ResumeChapterStoryType;

        // ストーリーシーン用のセッションデータを作る
        StoryHelper.SetContinueSession(gstoryId, continueScenarioId);
        StoryHelper.SetSpecialStorySession(type, chapterEpisodeId);

        // ストーリー再生シーンに移行する
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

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
                // Only the first touch is tracked. Example: a press at (300,800) and a release at
                // (310,700) give a direction of (10,-100), which is long enough, points down and
                // is mostly vertical, so it counts as a swipe.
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
            // The mouse path runs every frame as well. If touches also produce mouse events,
            // PlaySwipe's flag means only the first call acts.
            _tapStartPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            // Uses the same downward test as the touch path.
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
            // The flag is set after CloseSwipe adds the tween, so later flicks do nothing.
            CloseSwipe();
            _animationPlayedFlag = true;
        }
    }

    /**
    * コンテニュー時の空振り退場演出 
    */
    public void CloseSwipe()
    {
        // The tween is added to the panel's root, so the whole card fades from 1 to 0 over 0.3 s.
        TweenAlpha tweenAlpha = this.gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.from = 1.0f;
        tweenAlpha.to = 0.0f;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.Play();
        // When the tween finishes, Finish is invoked by name and closes the panel through
        // OnCloseButton.
        tweenAlpha.onFinished.Add(new EventDelegate(this, "Finish"));
    }

    private void Finish()
    {
        this.OnCloseButton();
    }
}
