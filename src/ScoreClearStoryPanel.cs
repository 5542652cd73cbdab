/*
 * Shows a score-clear notice built from HomeDao.ScoreNoticeListDto. SetData formats the character
 * name, story name and score into three labels and lazily loads the story image. The card has
 * three clips: heart get, close and swipe. They share one flag, so whichever is called first is
 * the only one that plays. Update treats an upward flick that begins above y = 700 as a swipe.
 * OnFinished runs the _onFinished callback and destroys the panel.
 */
using UnityEngine;

public class ScoreClearStoryPanel : MonoBehaviour
{
    /// <summary>
    /// Must contain clips named ScoreClearStoryHeartGetEffect, ScoreClearStoryClose and
    /// ScoreClearStorySwipe.
    /// </summary>
    [SerializeField]
    private Animation _effectAnimation;

    private Vector2 _tapStartPosition;    // タップした位置
    private Vector2 _tapEndPosition;      // フリックしてタップ終了時の位置
    private float _tapTimer;              // タップする間にかかる時間
    private float _flickTime = 0.1f;          // タッチ時間制限
    private float _flickMagnitude = 50.0f;       // フリックとみなす距離

    /// <summary>
    /// Shared by all three Play methods; after one of them runs, the other two do nothing.
    /// </summary>
    private bool _animationPlayedFlag = false;

    /// <summary>
    /// Set from outside and run by OnFinished just before the panel is destroyed.
    /// </summary>
    public System.Action _onFinished { get; set; }   // 終了時のコールバック


    /**
     * 送られた情報を表示する
     */
    public void SetData()
    {
        var scoreClearObj = transform.Find("ScoreClearStory").gameObject;

        // スコアスキャンダルの情報を取得する
        var dto = HomeDao.ScoreNoticeListDto;
        // The story and the character are looked up from ids held in the current score notice.
        var gstory = MasterDao.MGstoryDao.GetDto(dto.GstoryId);
        var mChara = MasterDao.MCharaDao.GetDto(dto.CharaId);
        var mCharaName = mChara.Name;

        // 文字の挿入
        var labelLabel = scoreClearObj.transform.Find("Label").GetComponent<UILabel>();
        var captionLabel = scoreClearObj.transform.Find("Caption").GetComponent<UILabel>();
        var statusLabel = scoreClearObj.transform.Find("Status/StatusLabel").GetComponent<UILabel>();
        var gstoryName = gstory.Name;
        var score = HomeDao.ScoreNoticeListDto.Score;

        // The label takes the character name and the score, and the caption takes the story name
        // and the same score.
        labelLabel.text = string.Format(Message.ScoreClearLabel, mCharaName, score); // 文字の挿入はフォーマット使う
        captionLabel.text = string.Format(Message.ScoreClearCaption, gstoryName, score); // 文字の挿入はフォーマット使う
        statusLabel.text = string.Format(Message.ScoreClearStatus);

        // 画像の挿入
        var imgObj = scoreClearObj.AddComponent<LazyLoadTexture>();
        // When the image arrives, the spinner is hidden and the texture starts at alpha 0 and
        // fades in through its TweenAlpha.
        imgObj.SetUrl(gstory.ImgUrl, (texture)=> {
            scoreClearObj.transform.Find("Texture/Loading").gameObject.SetActive(false);
            var tex = scoreClearObj.transform.Find("Texture").GetComponent<UITexture>();
            tex.mainTexture = texture;
            tex.alpha = 0;
            scoreClearObj.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // 結果を再生する
        scoreClearObj.SetActive(true);

    }

    /**
    * 上フリックの挙動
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
                // Only the first touch's start point is recorded, and it decides whether the flick
                // started high enough.
                _tapStartPosition = Input.GetTouch(0).position;
            }

            // フリックチェック
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // タップ終了
                _tapEndPosition = Input.GetTouch(0).position;

                // スワイプ入力を読む
                var direction = _tapEndPosition - _tapStartPosition;
                // Example: a start at (200,800) and an end at (210,900) give (10,100), which is
                // long enough, points up, is mostly vertical and starts above y 700, so it passes.
                // A start at y 600 fails whatever the direction.
                if (direction.magnitude >= _flickMagnitude && _tapTimer <= _flickTime
                        && (direction.y >= 0.0f) && _tapStartPosition.y > 700.0f
                        && Mathf.Abs(direction.x) < Mathf.Abs(direction.y))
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
            // The mouse path covers non-touch input with the same upward test.
            _tapStartPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            _tapEndPosition = Input.mousePosition;

            // スワイプ入力を読む
            var direction = _tapEndPosition - _tapStartPosition;
            if (direction.magnitude >= _flickMagnitude && _tapTimer <= _flickTime
                    && (direction.y >= 0.0f) && _tapStartPosition.y > 700.0f
                    && Mathf.Abs(direction.x) < Mathf.Abs(direction.y))
            {
                // カードスワイプが呼ばれる
                PlaySwipe();
            }

            // カウンター初期化
            _tapTimer = 0.0f;
        }
    }

    /**
    * プレイヤーのタップで開封演出
    */
    public void PlayHeartGetEffect()
    {
        // アニメーションが再生済みでなければ再生する
        if (!_animationPlayedFlag)
        {
            // Plays only while no other clip of this card has played.
            _effectAnimation.Play("ScoreClearStoryHeartGetEffect");
            _animationPlayedFlag = true;
        }
    }

    /**
    * カードを閉じるアニメーション
    */
    public void PlayClose()
    {
        // アニメーションが再生済みでなければ再生する
        if (!_animationPlayedFlag)
        {
            // Also blocked by the shared flag, so a close after a swipe or heart effect does
            // nothing.
            _effectAnimation.Play("ScoreClearStoryClose");
            _animationPlayedFlag = true;
        }
    }

    /**
    * プレイヤーのフリック空振り演出
    */
    public void PlaySwipe()
    {
        if (!_animationPlayedFlag)
        {
            // A qualifying flick plays the swipe clip, but only if nothing has played yet.
            _effectAnimation.Play("ScoreClearStorySwipe");
            _animationPlayedFlag = true;
        }
    }

    /**
    * ポップアップ閉じる（アニメーションイベント）
    */
    public void OnFinished()
    {
        if (_onFinished != null)
        {
            // The callback runs before destruction so it can still reach the panel.
            _onFinished();
        }
        GameObject.Destroy(this.gameObject);
    }

}
