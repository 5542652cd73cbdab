/*
 * Static scene-flow helper used by every scene. AwakeScene creates the persistent controllers once
 * and resets per-scene state, StartScene fades the screen in, and LoadScene fades out, sets the
 * BGM, and then either loads the target directly or goes through SceneConnectScene. Routing relies
 * on the static mNextScene together with the SessionData keys SCENE_NAME and NEXT_SCENE_NAME, and
 * Connect loads mNextScene to finish a hop through the connect scene. mScreenPanel is the fade
 * overlay: AwakeScene creates it and Connect drops it, so fades only run once AwakeScene has set
 * one up. ErrorScene and LoadSceneSync also lead into the connect path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// シーン共通処理用クラス
/// </summary>
public class CommonSceneManager : MonoBehaviour
{
    ///<summary>　初回起動管理フラグ</summary>
    private static bool mIsFirstScene = true;

    /// <summary>
    /// Target of the pending transition. LoadScene, LoadSceneSync and ErrorScene set it, and
    /// Connect reads it. Because it is static, it survives the load of SceneConnectScene.
    /// </summary>
    private static SceneName mNextScene;

    /// <summary>
    /// Fade overlay for the current scene. AwakeScene creates it when it is null, and Connect sets
    /// it back to null.
    /// </summary>
    private static ScreenPanel mScreenPanel;
    private static string mSceneName;

    /// <summary>
    /// シーン開始前準備用
    /// （各シーンのNameSpace外で使われている）
    /// </summary>
    public static void AwakeScene()
    {
        //（引数）FPSを30に
        Application.targetFrameRate = 30;
        // Only this overload sets the frame rate. It then runs the full setup with an empty title,
        // no selected footer button, and analytics logging on.
        AwakeScene("", SelectedFooterButtonType.NONE, true);
    }

    /// <summary>
    /// シーン開始前準備用
    /// </summary>
    /// <param name="headerTitle">ヘッダー帯タイトル名</param>
    /// <param name="isAnalyticsLogEvent">firebaseロギング</param>
    public static void AwakeScene(string headerTitle, SelectedFooterButtonType selectedFooterButtonType = SelectedFooterButtonType.NONE, bool isAnalyticsLogEvent = true)
    {
        // Runs once per process. The three controllers sit on DontDestroyOnLoad objects so they
        // persist across scene loads, and clearing the flag stops later scenes from creating
        // duplicates.
        if (mIsFirstScene)
        {

            // レジデントコントローラ生成
            GameObject residentControllerObj = new GameObject(typeof(ResidentController).ToString());
            DontDestroyOnLoad(residentControllerObj);
            residentControllerObj.AddComponent<ResidentController>();

            // 例外監視コントローラ生成
            GameObject exceptionCatchControllerObj = new GameObject(typeof(ExceptionCatchController).ToString());
            DontDestroyOnLoad(exceptionCatchControllerObj);
            exceptionCatchControllerObj.AddComponent<ExceptionCatchController>();

            // 解析ログマネージャ生成
            GameObject firebaseAnalyticsManagerObj = new GameObject(typeof(FirebaseAnalyticsManager).ToString());
            DontDestroyOnLoad(firebaseAnalyticsManagerObj);
            firebaseAnalyticsManagerObj.AddComponent<FirebaseAnalyticsManager>();

            mIsFirstScene = false;
        }

        WindowMargin.Create();

        // 画面をフェードアウト状態に（真っ黒）
        if (mScreenPanel == null)
        {
            // Created only when missing, so a second AwakeScene in the same scene reuses the
            // overlay. After Connect clears the field, the next call builds a new one.
            mScreenPanel = new GameObject().AddComponent<ScreenPanel>();
        }
        // When the webview-story flag is 1, the black overlay is hidden instead of shown. The flag
        // is reset to 0 straight after, so it affects only the next AwakeScene.
        if (SessionData.Get<int>(SessionDataKey.WEBVIEW_STORY_START_FLAG, 0) == 1)
        {
            mScreenPanel.gameObject.SetActive(false);
        }
        else
        {
            mScreenPanel.gameObject.SetActive(true);
        }
        SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 0);

        // ヘッダー更新
        if (SceneManager.GetActiveScene().name != SceneName.TopScene.ToString())
        {
            // TopScene is skipped. In other scenes, a missing HeaderFooterPanel object just leaves
            // the header unchanged.
            GameObject obj = GameObject.Find("HeaderFooterPanel");
            if (obj != null)
            {
                HeaderFooterPanel headerFooterPanel = obj.GetComponent<HeaderFooterPanel>();
                // シーン作成時にシーン名をセットしておく (後で処理がぶつかるためここでセットしておく)。
                headerFooterPanel.SetSceneName(headerTitle);
                // シーン作成時にフッターの選択ボタンをセットしておく (後で処理がぶつかるためここでセットしておく)
                headerFooterPanel.SetSelectedFooterButton(selectedFooterButtonType);
            }
        }
        //既存フロー分岐用：ホーム画面のタブ取得
        SessionData.Set<int>(SessionDataKey.TAPLOG_HOME_TAB_ID, 0);//ホーム画面のタブ取得ログ

        //既存フロー分岐用：課金情報ログ
        SessionData.Set<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0);

        // シーン遷移ログ
        if (isAnalyticsLogEvent)
        {
            FirebaseAnalyticsManager.AnalyticsLoadScene(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// シーン開始前処理用
    /// （各シーンのコルーチン内で毎回挟んでいる）
    /// </summary>
    public static IEnumerator StartScene()
    {
        if (mScreenPanel != null)
        {
            // 画面をフェードイン(暗転->シーンに遷移)
            IEnumerator process = mScreenPanel.FadeIn();
            // Steps the fade enumerator by hand, one frame per step. Whatever FadeIn yields is
            // discarded, so each of its steps lasts exactly one frame here.
            while (process.MoveNext())
            {
                yield return null;//ここでフレーム進行のタメ
            }
        }
    }

    /// <summary>
    /// シーン同期読み込みによるシーン遷移
    /// 任意のシーンに遷移
    /// </summary>
    /// <param name="sceneName">遷移シーン名</param>
    public static void LoadSceneSync(SceneName sceneName)
    {

        // Goes to SceneConnectScene with no fade, BGM change or IsConnectScene check.
        // NEXT_SCENE_NAME is stored, but SCENE_NAME is not updated.
        mNextScene = sceneName;

        string nextSceneName = SceneName.SceneConnectScene.ToString();

        SessionData.Set(SessionDataKey.NEXT_SCENE_NAME, mNextScene);

        SceneManager.LoadScene(nextSceneName);
    }

    /// <summary>
    /// シーン遷移
    /// 任意のシーンに遷移
    /// </summary>
    /// <param name="sceneName">遷移シーン名</param>
    public static IEnumerator LoadScene(SceneName sceneName)
    {

        // Story requests are redirected. A novel known to MNovelDao, a chat story or a comic story
        // forces novel mode, and novel mode, whether forced or stored in PLAY_MODE, loads
        // StorySceneNovel instead. For example, STORY_GSTORY_ID 0 with both flags false keeps the
        // stored mode. The novel session is cleared for every StoryScene request.
        if (sceneName == SceneName.StoryScene)
        {
            var playMode = SessionData.Get<ScriptEngine.PlaySetting.E_PlayMode>(
                SessionDataKey.PLAY_MODE,
                ScriptEngine.PlaySetting.E_PlayMode.normal
            );

            // プレイモード取得
            bool chatStoryFlag = SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG);
            bool comicStoryFlag = SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG);
            int novelStoryID = SessionData.Get<int>(SessionDataKey.STORY_GSTORY_ID);
            // Evaluation order means an ID of 0 or a null MNovelDao skips the isNovel lookup.
            bool isNovel = novelStoryID != 0
              && MasterDao.MNovelDao != null
              && MasterDao.MNovelDao.isNovel(novelStoryID);
            if (isNovel || chatStoryFlag || comicStoryFlag)
            {
                playMode = ScriptEngine.PlaySetting.E_PlayMode.novel;
            }

            if (playMode == ScriptEngine.PlaySetting.E_PlayMode.novel)
            {
                sceneName = SceneName.StorySceneNovel;
            }
            // 小説モード用のセッション情報を削除する
            StoryDownloadController.ClearNovelModeSession();
        }

        mNextScene = sceneName;

        // NEXT_SCENE_NAME is written before IsConnectScene reads it back, together with
        // SCENE_NAME, which records the target of the last direct load.
        SessionData.Set(SessionDataKey.NEXT_SCENE_NAME, mNextScene);

        // コネクトシーンを"挟むか"の判別
        bool isConnect = IsConnectScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME), SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME));

        //ヘッダーのフェードアウト処理

        if (mScreenPanel != null)
        {
            if (isConnect)
            {
                mScreenPanel.transform.Find("Screen").GetComponent<UITexture>().height = 1000;
                mScreenPanel.transform.Find("Screen").GetComponent<UITexture>().width = 1000;
            }
            // 画面をフェードアウト状態に（真っ黒）
            IEnumerator process = mScreenPanel.FadeOut();
            while (process.MoveNext())
            {
                yield return null;//ここでフレーム進行のタメ
            }
        }


        //次シーンのBGMによって現在BGMの音量を調整 BGM指定なしは0.5f
        bool isBgmFlg = true;
        // Matching is by name because the two enum types differ. A next scene named in
        // BgmPlaySceneName keeps its BGM at volume 0.3, or 0.1 for GachaEventPlayScene. Any other
        // scene leaves isBgmFlg true, so the BGM is stopped with a 0.2 argument.
        foreach (BgmPlaySceneName s in System.Enum.GetValues(typeof(BgmPlaySceneName)))
        {
            if (s.ToString() == mNextScene.ToString())
            {
                isBgmFlg = false;
                float bgmVolume = 0.3f;
                if (mNextScene.ToString() == BgmPlaySceneName.GachaEventPlayScene.ToString())
                {
                    bgmVolume = 0.1f;
                }
                VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, bgmVolume);
            }
        }
        //BGM指定がない場合はBGM停止処理を行う
        if (isBgmFlg)
        {
            VCSoundUtility.Stop(VCSoundUtility.SoundType.BGM, 0.2f);
        }

        // コネクトシーンを"挟む"場合は、遷移先をコネクトシーンに設定する
        if (isConnect)
        {
            // コネクトシーンに遷移
            SceneManager.LoadScene(SceneName.SceneConnectScene.ToString());
        }

        // 画面遷移!!
        else
        {
            // 特定の動的ポップアップの表示状態の破棄
            SessionData.Delete(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG);

            // Only direct loads copy NEXT_SCENE_NAME into SCENE_NAME and delete it. On the connect
            // path both keys stay, so SCENE_NAME still names the scene from before the hop.
            SessionData.Set(SessionDataKey.SCENE_NAME, SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME));
            SessionData.Delete(SessionDataKey.NEXT_SCENE_NAME);

            // シーン遷移
            SceneManager.LoadScene(mNextScene.ToString());
        }
    }//LoadScene


    /// <summary>
    /// ロードのエラー時のシーン
    /// 任意のシーンに遷移
    /// </summary>
    public static IEnumerator ErrorScene()
    {
        //必ず表示するポップアップ
        bool close = false;
        // The coroutine waits until the data-error popup is closed, then fades out and returns to
        // TopScene through SceneConnectScene.
        CommonPopupManager.ShowSmallPopupMessage(Message.DataError, () =>
          {
              close = true;
          });
        while (!close)
        {
            yield return null;
        }

        //ヘッダーのフェードアウト処理
        if (mScreenPanel != null)
        {
            // 画面をフェードアウト状態に（真っ黒）
            IEnumerator process = mScreenPanel.FadeOut();
            while (process.MoveNext())
            {
                yield return null;
            }
        }

        // シーン遷移
        mNextScene = SceneName.TopScene;
        // Only mNextScene is set here. Unlike in LoadScene, the SessionData scene keys are left
        // untouched.
        SceneManager.LoadScene(SceneName.SceneConnectScene.ToString());
    }//ErrorScene()

    /// <summary>
    /// 実際のシーン変更 (コネクトシーンから遷移先に遷移)
    /// </summary>
    public static void Connect()
    {
        // Clearing the reference makes the next AwakeScene build a new overlay. The old overlay
        // was not marked DontDestroyOnLoad, so it is not reused.
        mScreenPanel = null;

        // Records the real destination, because SCENE_NAME is not updated on the connect path.
        SessionData.Set(SessionDataKey.REAL_NOW_SCENE_NAME, mNextScene);

        // シーンを読み込む。 引数にシーンの名称を入れれば、そのシーンが読み込まれる。
        SceneManager.LoadScene(mNextScene.ToString());
    }

    /// <summary>
    /// コネクトシーン挟むかどうかを判断
    /// </summary>
    public static bool IsConnectScene(SceneName sceneName, SceneName nextSceneName)
    {
        // A hop is needed when reloading the same scene, for example when SCENE_NAME and the next
        // scene are both HomeScene, or when going from None to HomeScene. Otherwise only next
        // scenes listed by name in ConnectSceneName need one.
        if (sceneName.ToString() == nextSceneName.ToString() || (sceneName == SceneName.None && nextSceneName == SceneName.HomeScene))
        {
            return true;
        }
        // コネクトシーンを挟む指定されているなら、
        foreach (ConnectSceneName c in System.Enum.GetValues(typeof(ConnectSceneName)))
        {
            if (c.ToString() == nextSceneName.ToString())
            {
                return true;
            }
        }
        // 挟む必要なし
        return false;
    }

    /// <summary>
    /// プレイモードへ遷移
    /// </summary>
    public static void GotoPlayScene(MonoBehaviour controller)
    {
        var playMode = SessionData.Get<ScriptEngine.PlaySetting.E_PlayMode>(
            SessionDataKey.PLAY_MODE,
            ScriptEngine.PlaySetting.E_PlayMode.normal
        );
        // The chat flag is checked before the comic flag, and both before PLAY_MODE. A play mode
        // other than normal or novel loads nothing. Each coroutine runs on the caller's
        // MonoBehaviour, so destroying that object stops the transition.
        if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG))
        {
            controller.StartCoroutine(LoadScene(SceneName.PlaySceneChatMode));
        }
        else if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            controller.StartCoroutine(LoadScene(SceneName.PlaySceneComicMode));
        }
        else if (playMode == ScriptEngine.PlaySetting.E_PlayMode.normal)
        {
            controller.StartCoroutine(LoadScene(SceneName.PlayScene));
        }
        else if (playMode == ScriptEngine.PlaySetting.E_PlayMode.novel)
        {
            controller.StartCoroutine(LoadScene(SceneName.PlaySceneNovelMode));
        }
    }
}
