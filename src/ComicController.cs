/*
 * Drives a comic-style reader for the script engine. SetStoryDelegates plugs this component's
 * handlers into the engine, and each chat block then becomes a vertical stack of ComicPage prefabs
 * under _ChildRoot. Update watches the scroll bar: once every page is placed and the user pulls
 * past the end, it asks whether to go on, and a yes starts LoadNext. _Status tracks progress:
 * LoadNext sets loading_api, and OnAfterLoadScript and OnShowComicPage set playing. The static _Y
 * and graphicsRoot are shared across instances and must be set by OnShowComicPage before nextPopup
 * or enableGraphicsRoot use them.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// シーン処理
/// </summary>
[SuppressMessage("ReSharper", "CheckNamespace")]
[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "IdentifierTypo")]
[SuppressMessage("ReSharper", "CheckNamespace")]
public class ComicController : MonoBehaviour
{
    /// <summary>
    /// 状況
    /// </summary>
    private enum E_STATuS
    {
        playing, //スクリプトエンジン進行中
        loading_api, //新スクリプトのクラス情報取得中
        finish //スクリプトエンジン最終行表示後の待機
    }

    public event Action OnShownFullText;
    [SerializeField]
    private Transform _ChildRoot;
    [SerializeField]
    private UIScrollBar _ScrollBar;
    [SerializeField]
    private GameObject _Guide; //タップしてね文言
    [SerializeField]
    private GameObject _Header;
    private static ComicController _Instance = null;
    private string _FullText = null;
    /// <summary>
    /// Together with _StreamCount, in the same units, this decides when IsFullTextShown turns true.
    /// </summary>
    private float _StreamWait = 5; //セリフ文字が出力終わった後の待ち時間(tickで指定)
    private float _StreamSpeed = 25; //セリフ文字が出力される速さ
    private float _StreamCount = 0; // 秒
    private E_STATuS _Status = E_STATuS.playing;
    private ScriptEngine.ChatBlockData _CurrentBlock = null;
    private int _LINE_INDEX = 0;
    /// <summary>
    /// Local Y for the next page. It is static, so it is shared across instances.
    /// </summary>
    private static float _Y = 0;

    // popup追加要望
    private bool isAllPage = false; //table処理
    private bool isPossiblePopup = false; //popup表示ok or no

    //ヘッダ
    bool isActiveHeader = false;

    /// <summary>
    /// ScrollBarとV2ScrollPaneの整合
    /// </summary>
    bool isScrollReturn;
    /// <summary>
    /// Scroll bar size recorded while the list is not being pulled back; Update compares the live
    /// size against it.
    /// </summary>
    float barSize;

    private static GameObject graphicsRoot;

    private PersonalConfig _currentConfig;

    /// <summary>
    /// Caches the first ComicController found in the scene; returns null if there is none.
    /// </summary>
    public static ComicController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<ComicController>();
        }
        return _Instance;
    }

    /// <summary>
    /// シーンのデリゲートを全て設定
    /// </summary>
    public void SetStoryDelegates()
    {
        // Fills the engine's callback slots with this component's handlers. Plain assignment
        // replaces any earlier handler, but OnAfterLoadScript is added with +=.
        ScriptEngine.StoryHandler sh = ScriptEngine.StoryHandler.Singleton();
        sh.Engine2Site.OnShowFullText = ShowFullText;
        sh.Engine2Site.IsFullTextShown = IsFullTextShown;
        sh.Engine2Site.OnSetTextOption = SetTextOption;
        sh.Engine2Site.OnShowLoading = OnShowLoading;
        sh.Engine2Site.OnEndScript = OnEndScript;
        sh.Engine2Site.OnShowChatBlock = OnShowComicPage;
        sh.Engine2Site.OnAfterLoadScript += OnAfterLoadScript;

        // Copies the engine's current handler into this event, so whoever raises OnShownFullText
        // reaches the engine.
        OnShownFullText = sh.Site2Engine.OnShownFullText;
    }

    private void OnEndScript(ScriptEngine.Config config)
    {
    }

    private void OnShowLoading(bool isShow)
    {
    }

    void OnDisable()
    {
    }

    /// <summary>初期化</summary>
    private void Start()
    {
        // The guide shows only until the persistent flag has been written once.
        if (SolteDor.VCPermanentData.GetData("COMIC_STORY_TUTORIAL") != "checked")
        {
            _Guide.SetActive(true);
            SolteDor.VCPermanentData.SetData("COMIC_STORY_TUTORIAL", "checked");
        }


        isActiveHeader = true;
        //ヘッダー表示
        string filename = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + string.Format("chatfiction_header_{0}.png", SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        ChatDialog.Singleton().SetBackgroundImg(filename);
    }

    private void Update()
    {
        // ScrollBarとV2Sp
        if (_ScrollBar.value >= 1 && isAllPage && isPossiblePopup && barSize > _ScrollBar.barSize)
        {
            isScrollReturn = true;
        }

        if (!isScrollReturn)
        {
            barSize = _ScrollBar.barSize;
        }

        // When the bar grows back to the frozen size (0.30 again), the popup fires once and
        // isPossiblePopup blocks repeats until No is chosen.
        if (isScrollReturn && barSize <= _ScrollBar.barSize)
        {
            isScrollReturn = false;
            isPossiblePopup = false;
            nextPopup();
        }
    }

    private void OnAfterLoadScript(ScriptEngine.Config config)
    {
        _Status = E_STATuS.playing;
        ChatDialog.Singleton().EnableScroll();
    }

    /// <summary>
    /// これ以降に続くストーリー情報をAPIから取得して必要に応じてダウンロード＆コールバックを実行
    /// </summary>
    private IEnumerator LoadNext()
    {
        // Scrolling stays off until OnAfterLoadScript turns it back on.
        _Status = E_STATuS.loading_api;
        ScriptEngine.Config config = ScriptEngine.StoryHandler.Singleton().GetConfig();
        ChatDialog.Singleton().DisableScroll();

        yield return StartCoroutine(ScriptEngineChatController.Singleton().OnEndScript(config));
    }

    /// <summary>
    /// テキスト表示オプションを設定
    /// </summary>
    private void SetTextOption(float speed, float wait, Color color)
    {
        // The color argument is not used.
        _StreamSpeed = speed;
        _StreamWait = wait;
    }

    //全記憶解放 => とじる
    public void ReadNextChapter()
    {
        // Does nothing unless _Status is finish.
        if (_Status != E_STATuS.finish)
        {
            return;
        }
        // 次のストーリーがあれば更新。なければ終了ということで、ビジュアルは隠す
        ClearDialog();

        StartCoroutine(ScriptEngineChatController.Singleton().GoingToOtherScene(_currentConfig));
    }

    /// <summary>
    /// 表示をクリア
    /// </summary>
    public void ClearDialog()
    {
        ChatDialog.Singleton().Clear();
    }

    /// <summary>
    /// マンガモードの処理
    /// </summary>
    /// <param name="d"></param>
    private void OnShowComicPage(ScriptEngine.ChatBlockData d)
    {
        // Resets the stack to start 85 units below the root. When d is null, the status, scroll
        // and header are still reset, but no pages are added and the popup flags stay as they
        // were.
        _Y = -85;
        _Status = E_STATuS.playing;
        ChatDialog.Singleton().EnableScroll();
        _Header.SetActive(true);
        if (d == null)
        {
            return;
        }
        _CurrentBlock = d;
        _LINE_INDEX = 0;
        for (int i = 0; i < d.Lines.Count; i++)
        {
            ScriptEngine.Line linedata = d.Lines[i];
            // Only lines that carry articleText become pages; _LINE_INDEX still counts every line.
            if (linedata.articleText != null)
            {
                AddPage(linedata);
            }
            _LINE_INDEX++;
        }

        // Both flags must be true before Update can trigger the continue popup.
        isAllPage = true;
        isPossiblePopup = true;

        // Looked up by name and hidden while pages are shown; nextPopup's Yes and
        // enableGraphicsRoot show it again.
        graphicsRoot = GameObject.Find("ScriptEngineGraphicsRoot");
        graphicsRoot.SetActive(false);
    }

    /// <summary>
    /// 演出などフル表示完了かどうか
    /// </summary>
    public bool IsFullTextShown()
    {
        // With no text, both checks report fully shown.
        if (string.IsNullOrEmpty(_FullText))
        {
            return true;
        }
        // Example: 10 characters with _StreamWait 5 is full once _StreamCount reaches 15.
        return (_StreamCount >= (_FullText.Length + _StreamWait));
    }

    /// <summary>
    /// 演出などをその時点でのフル表示
    /// </summary>
    public bool ShowFullText()
    {
        if (string.IsNullOrEmpty(_FullText))
        {
            return true;
        }
        // Result is taken before the jump, so it reports whether the wait had already elapsed.
        // _StreamCount is moved only up to the text length, never past it.
        bool r = (_StreamCount >= (_FullText.Length + _StreamWait));
        if (_StreamCount < _FullText.Length)
        {
            _StreamCount = _FullText.Length;
        }
        return r;
    }
    private void AddPage(ScriptEngine.Line line_data)
    {
        // Each page goes at the current _Y, and _Y then drops by the page height. Example: the
        // first page sits at -85; with a height of 600, the next one sits at -685.
        GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Scene/ComicPlay/ComicPage"));
        obj.transform.parent = _ChildRoot;
        ComicPage page = obj.GetComponent<ComicPage>();
        obj.transform.localPosition = new Vector3(0, _Y, 0);
        obj.transform.localScale = Vector3.one;
        // The speaker string is what ComicPage.Set uses to pick the page image file.
        page.Set(line_data.articleText.Speaker);
        _Y -= page._Height;
    }

    private void nextPopup()
    {
        string message = Message.ComicStoryPopup;

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            // Yes restores the graphics root, resets the stack origin and clears isAllPage so
            // Update can't fire again, then loads the next script.
            graphicsRoot.SetActive(true);
            CommonPopupManager.ClosePopup();
            _Y = -85;
            isAllPage = false;
            StartCoroutine(LoadNext());
        }, Message.No, () =>
        {
            // No re-arms the popup so another pull past the end can raise it again.
            isPossiblePopup = true;
            CommonPopupManager.ClosePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
    }
    public void onTap()
    {
        _Guide.SetActive(false);
        // Tapping toggles the header; the guide is hidden for good either way.
        if (isActiveHeader)
        {
            _Header.SetActive(false);
            isActiveHeader = false;
        }
        else
        {
            _Header.SetActive(true);
            isActiveHeader = true;

        }
    }

    public void onDragScroll()
    {
        _Guide.SetActive(false);
        _Header.SetActive(false);
        isActiveHeader = false;
    }

    /// <summary>
    /// Throws if called before OnShowComicPage has set graphicsRoot.
    /// </summary>
    public static void enableGraphicsRoot()
    {
        graphicsRoot.SetActive(true);
    }
}
