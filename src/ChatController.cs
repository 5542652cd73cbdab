/*
 * Drives a chat-style story: the script engine hands it blocks of lines through the delegates
 * wired in SetStoryDelegates, and it shows them through ChatDialog, one per tap or all saved ones
 * at once when resuming. Each text is classed by its brackets as speech, inner voice, stamp or
 * plain text. _LINE_INDEX, _showCount and _Status are shared by the tap handler, the display
 * coroutines and the scroll-center callback, and _isBusy blocks taps while a line is being added.
 * When a block runs out and the player has ended, it loads the next script; permanent data keeps
 * the scenario id and last shown line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class ChatController : MonoBehaviour {
	/// <summary>
	/// playing lets center changes and the end of a block act; loading_api is set while the next
	/// script loads; finish is set once the next-chapter prompt is shown and gates
	/// UrgeReadNextChapter and ReadNextChapter.
	/// </summary>
	enum E_STATUS {
		playing,
		loading_api,
		finish,
	}

	public int _BGM_LINE = 1;	//　１行目には、重要なBGMが含まれていることが多いようです。BGMを指示していない場合は、２行目でも調べます。
	public int _showCount;	//0:まだ何も表示されていない。

	public event System.Action OnShowFullText;

	string _FullText;
	/// <summary>
	/// The count must pass the text length by this many before the text counts as fully shown;
	/// SetTextOption replaces it.
	/// </summary>
	float _StreamWait = 5.0f;
	float _StreamSpeed = 25.0f;
	float _StreamCount;

	/// <summary>
	/// Cached on first lookup; FindObjectOfType returns null if no ChatController is active, so the
	/// lookup repeats on each call until one is found.
	/// </summary>
	private static ChatController _Instance;
	/// <summary>
	/// Last item added by the resume loop in OnShowChatBlock; ChatDialog passes it to the center
	/// handler when scrolling stops.
	/// </summary>
	public static GameObject mainChatObject;
	public static ChatController Singleton()
	{
		if (_Instance == null) {
			_Instance = FindObjectOfType<ChatController>();
		}
		return _Instance;
	}
	
	/// <summary>
	/// Until this runs the engine has no handlers pointing here. All are assigned with = except
	/// OnAfterLoadScript, which is added with +=, so a second call subscribes that handler twice.
	/// </summary>
	public void SetStoryDelegates()
	{
		StoryHandler hnd = StoryHandler.Singleton();
		hnd.Engine2Site.OnShowFullText = new ShowFullTextHandler(ShowFullText);
		hnd.Engine2Site.IsFullTextShown = new IsFullTextShownHandler(IsFullTextShown);
		hnd.Engine2Site.OnSetTextOption = new SetTextOptionHandler(SetTextOption);
		hnd.Engine2Site.OnShowLoading = new ShowDialogHandler(OnShowLoading);
		hnd.Engine2Site.OnEndScript = new ConfigHandler(OnEndScript);
		hnd.Engine2Site.OnShowChatBlock = new ShowChatLinesHandler(OnShowChatBlock);

		hnd.Engine2Site.OnAfterLoadScript += new ConfigHandler(OnAfterLoadScript);
		
		// Replaces any existing subscribers of OnShowFullText with the engine's callback.
		OnShowFullText = hnd.Site2Engine.OnShownFullText;
	}

	void OnEndScript(Config config)
	{
	}
	void OnShowLoading(bool isShow)
	{
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Both images come from the downloaded-content folder of the current title; the background
	/// file is keyed by GSTORY_ID and the header by SCENARIO_ID. If a file does not load,
	/// ChatDialog shows its default instead.
	/// </summary>
	void Start () {
		ChatDialog.Singleton().OnCenterChanged += ChatController_OnCenterChanged;

		string path = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
		string header_fpath = path + string.Format("chatfiction_background_{0}.png", SessionData.Get<int>(SessionDataKey.GSTORY_ID));
		ChatDialog.Singleton().SetBackgroundImg(header_fpath);

		string chat_fpath = path + string.Format("chatfiction_header_{0}.png", SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
		ChatDialog.Singleton().SetHeaderImg(chat_fpath);
	}

	private bool _isBusy = false;
	/// <summary>
	/// Ignored while a line is being added. Otherwise stores the current scenario id if it differs
	/// from the saved one, which lets ViewText start saving progress, then shows the next line.
	/// </summary>
	public void OnTapAnyWhere()
	{
		if (_isBusy) {
			return;
		}

		int lastScenarioId = 0;
		if ( SolteDor.VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID") != "" ) {
			// The saved id must be numeric; int.Parse throws otherwise.
			lastScenarioId = int.Parse(SolteDor.VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID"));
		}

		if ( lastScenarioId != SessionData.Get<int>(SessionDataKey.SCENARIO_ID) ) {
			SolteDor.VCPermanentData.SetData("CHAT_STORY_SCENARIO_ID", SessionData.Get<int>(SessionDataKey.SCENARIO_ID).ToString());
		}

		StartCoroutine(ViewTextMove());
	}

	private void OnAfterLoadScript(Config config)
	{
		_Status = E_STATUS.playing;

		string titleName = SessionData.Get<string>(SessionDataKey.TITLE_NAME);
		int    chapterNo = SessionData.Get<int>(SessionDataKey.CHAPTER_NO);
		SetTitle(titleName, chapterNo);

		ChatDialog.Singleton().EnableScroll();
	}

	/// <summary>
	/// Example: title "A" and chapter 3 give "A  3話".
	/// </summary>
	private void SetTitle(string title_name, int chapter_no)
	{
		ChatDialog.Singleton().SetTitle(title_name + "  " + chapter_no + "話");
	}

	/// <summary>
	/// Reacts to the item the scroll settled on. While lines remain in the block the status is
	/// treated as Playing, so only the BGM changes; once the block has run out and the player is at
	/// PlayEnd, settling on the last child of the list loads the next script. Other statuses do
	/// nothing.
	/// </summary>
	private void ChatController_OnCenterChanged (GameObject center_child)
	{
		if (_Status != E_STATUS.playing) {
			return;
		}

		Player.StatusType status =  StoryHandler.Singleton().Player.Status;

		// チャットリストにScrollItem が追加されるのを　playing　の前に実施しているので、必ず１つ多くなるのに気をつける。
		if ( _LINE_INDEX < _CurrentBlock.Lines.Count ) {
			status = Player.StatusType.Playing;
		}
		switch (status)
		{
		case Player.StatusType.Playing:
			ChangeBGM(center_child);
			break;
		case Player.StatusType.PlayEnd:
		{
			GameObject end_of_child = ChatDialog.Singleton().GetEndOfChild();
			bool is_end_object_selected = false;
			if ( end_of_child != null &&  (end_of_child == center_child)) {
				is_end_object_selected =  true;
			}
			if (is_end_object_selected) {
				StartCoroutine (LoadNext());
			} else {
				ChangeBGM(center_child);
			}
		}
			break;
		}
	}

	/// <summary>
	/// Items without a ChatScrollItem, or lines without a BGM, leave the music unchanged.
	/// </summary>
	private void ChangeBGM(GameObject center_child) {
		if (center_child.GetComponent< ChatScrollItem >() != null) {
			Line data = center_child.GetComponent< ChatScrollItem >().m_data;
			if (data != null && data.articleBgm != null) {
				StoryHandler.Singleton().Site2Engine.OnAudioChanged(new ArticleSound[]{data.articleBgm});
			}
		}
	}

	/// <summary>
	/// Setting loading_api first makes the center handler and ReachedLast ignore later calls, so
	/// the next script is requested once.
	/// </summary>
	private IEnumerator LoadNext()
	{
		_Status = E_STATUS.loading_api;
		Config cfg = StoryHandler.Singleton().GetConfig();
		ChatDialog.Singleton().DisableScroll();
		yield return StartCoroutine(ScriptEngineChatController.Singleton().OnEndScript(cfg));
	}
	
	/// <summary>
	/// Only speed and wait are kept; the color is ignored.
	/// </summary>
	void SetTextOption(float speed, float wait, Color color)
	{
		_StreamSpeed = speed;
		_StreamWait = wait;
	}
	PersonalConfig _currentConfig;

	/// <summary>
	/// Runs once per finish state: it keeps the config for ReadNextChapter and appends the prompt,
	/// moving the layout cursor down 200 in all (two 50 gaps, the 50-high prompt, one more gap).
	/// </summary>
	public void UrgeReadNextChapter(PersonalConfig config) {

		if (_Status == E_STATUS.finish) {
			return;
		}
		_currentConfig = config;

		ChatDialog.Singleton().AddEmpty();
		ChatDialog.Singleton().AddEmpty();
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Scene/ChatPlay/ChatUrgeNext"));
		ChatDialog.Singleton().AddChild(obj, 50);
		ChatDialog.Singleton().AddEmpty();

		_Status = E_STATUS.finish;
		ChatDialog.Singleton().EnableScroll();
	}

	/// <summary>
	/// Acts only after UrgeReadNextChapter has set finish; clears the list and passes the stored
	/// config to the scene change.
	/// </summary>
	public void ReadNextChapter() {
		if (_Status != E_STATUS.finish) {
			return;
		}
		ClearDialog ();
		StartCoroutine(ScriptEngineChatController.Singleton().GoingToOtherScene(_currentConfig));
	}
	
	/// <summary>
	/// Resetting _showCount makes the next first line start its BGM again.
	/// </summary>
	public void ClearDialog(){
		_showCount = 0;
		ChatDialog.Singleton().Clear ();
	}

	/// <summary>
	/// True when 「 and 」 enclose at least one character, or form an empty pair, anywhere in the
	/// text. Callers test this before inner voice and stamp, so a line with both brackets and
	/// parentheses counts as speech.
	/// </summary>
	private bool isSpeech(string txt)
	{
		var dialogReg = "\\「(.+?)\\」";
		var dialogReg2 = "\\「\\」";
		
		if(System.Text.RegularExpressions.Regex.IsMatch(txt, dialogReg)||System.Text.RegularExpressions.Regex.IsMatch(txt, dialogReg2)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Matches full-width （…） or ASCII (...) with at least one character inside, anywhere in the
	/// text.
	/// </summary>
	private bool IsINnerVoice(string txt)
	{
		var dialogReg = "\\（(.+?)\\）";
		var dialogReg2 = "\\((.+?)\\)";
		
		if(System.Text.RegularExpressions.Regex.IsMatch(txt, dialogReg)||System.Text.RegularExpressions.Regex.IsMatch(txt, dialogReg2)){
			return true;
		}

		return false;
	}

	/// <summary>
	/// Matches &lt;…&gt; with at least one character inside; callers reach it only after speech and
	/// inner voice fail.
	/// </summary>
	private bool IsStamp(string txt)
	{
		var dialogReg = "\\<(.+?)\\>";
		
		if(System.Text.RegularExpressions.Regex.IsMatch(txt, dialogReg)){
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Removes every bracket and parenthesis anywhere, not only the outer pair: 「やあ（笑）」 becomes
	/// やあ笑. Angle brackets are kept.
	/// </summary>
	public static string RemoveKakko(string txt)
	{
		txt = txt.Replace("「","");
		txt = txt.Replace("」","");
		txt = txt.Replace("（","");
		txt = txt.Replace("）","");
		txt = txt.Replace("(","");
		txt = txt.Replace(")","");
		return txt;
	}

	/// <summary>
	/// The pattern is a regex, so the dot matches any character and the match may fall anywhere:
	/// "a_icon.png" and "a_icon.png.bak" both give true. The same holds for the heroine and stamp
	/// checks below.
	/// </summary>
	public static bool IsIconImageName(string icon)
	{
		var iconReg = "_icon.png";
		
		if(System.Text.RegularExpressions.Regex.IsMatch(icon, iconReg)){
			return true;
		}

		return false;
	}

	public static bool IsHeroineImageName(string icon)
	{
		var iconReg = "_heroine.png";
		
		if(System.Text.RegularExpressions.Regex.IsMatch(icon, iconReg)){
			return true;
		}
		
		return false;
	}

	public static bool IsStampImageName(string stamp)
	{
		var iconReg = "_stamp.png";
		
		if(System.Text.RegularExpressions.Regex.IsMatch(stamp, iconReg)){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The block being shown and the index of its next line; ViewText advances the index after each
	/// line.
	/// </summary>
	private ChatBlockData _CurrentBlock;
	private int _LINE_INDEX;

	private static GameObject graphicsRoot;

	private void OnShowChatBlock(ChatBlockData d)
	{
		_Status = E_STATUS.playing;

		string titleName = SessionData.Get<string>(SessionDataKey.TITLE_NAME);
		int    chapterNo = SessionData.Get<int>(SessionDataKey.CHAPTER_NO);
		SetTitle(titleName, chapterNo);

		ChatDialog.Singleton().EnableScroll();

		if ( d == null ) {
			return;
		}

		// function 会話終了前にシナリオ遷移を促す会話に切り替わると次のチャット読み込みまでの遷移で
		// 背景と動画が隠れて世界が壊れる問題に対処
		graphicsRoot = GameObject.Find("ScriptEngineGraphicsRoot");
		// The object is found by name and must exist, otherwise this throws. It is hidden before
		// the lines are shown, so a block that ends at once (ReachedLast) shows it again.
		graphicsRoot.SetActive(false);

		// 続き読みの準備
		_CurrentBlock = d;
		_LINE_INDEX = 0;

		// 続きを読む
		if ( SessionData.Get<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG) ) {

			int commentCount = int.Parse(SolteDor.VCPermanentData.GetData("CHAT_STORY_COMMENT_COUNT"));

			for ( int i=0; i<=commentCount; i++ ) {
				Line articleChat = d.Lines[i];
				List<string> imageName = d.Images[i].imageName;

				if (articleChat.articleText != null) {
					GameObject ret = null;

					if (isSpeech(articleChat.articleText.Message)) {
						ret = ChatDialog.Singleton().AddSpeech(articleChat, articleChat.articleText.Message, imageName);
					} else if (IsINnerVoice(articleChat.articleText.Message)) {
						ret = ChatDialog.Singleton().AddCloud(articleChat, articleChat.articleText.Message);
					} else if (IsStamp(articleChat.articleText.Message)) {
						ret = ChatDialog.Singleton().AddStamp(articleChat.articleText.Speaker, articleChat.articleText.Message);
					} else {
						ret = ChatDialog.Singleton().AddText(articleChat, articleChat.articleText.Message);
					}

					mainChatObject = ret;

					/* 表示カウントが0の時、つまり、まだ表示がまったく行われていない状態（初めての時）
					   メインの線（mainChatObject）をサインアップする。
					   この時に 特定の線の時、BGMをサインアップする。
					 */
					if (_showCount == 0) {
						// On a fresh list only the item at index _BGM_LINE starts music here.
						if ( i == this._BGM_LINE) {
							ChatController_OnCenterChanged(ret);
						}
					}
				}
				if (articleChat.articleSelector != null) {
					ChatSelectController.Singleton().ShowSelector(articleChat.articleSelector, d.CallBack_SelectChoice);
				}

				_LINE_INDEX ++;
			}

			// Rises by one for the whole restored batch, not per line.
			_showCount++;
			StartCoroutine(ChatDialog.Singleton().AddScroll());
		}
		// 最初から読む
		else {
			StartCoroutine(ViewTextMove());
		}
	}

	IEnumerator ViewTextMove() {
		if ( _LINE_INDEX >= _CurrentBlock.Lines.Count ) {
			_isBusy = false;
			ReachedLast();
			yield break;
		}

		int nextLineIndex;
		for ( nextLineIndex = _LINE_INDEX; nextLineIndex < _CurrentBlock.Lines.Count; nextLineIndex++ ) {
			Line articleChat = _CurrentBlock.Lines[nextLineIndex];

			if ( articleChat.articleText != null || articleChat.articleSelector !=null) {
				_LINE_INDEX = nextLineIndex;
				StartCoroutine(ViewText());
				break;
			}

			if ( nextLineIndex == _CurrentBlock.Lines.Count - 1) {
				_isBusy = false;
				ReachedLast();
				yield break;
			}
		}
		yield return null;
	}

	IEnumerator ViewText() {
		// StartCoroutine runs this up to its first yield, so _isBusy is set before the caller
		// returns and taps during the add are ignored.
		_isBusy = true;
		if ( _LINE_INDEX >= _CurrentBlock.Lines.Count ) {
			_isBusy = false;
			ReachedLast();
			yield break;
		}

		Line articleChat = _CurrentBlock.Lines[_LINE_INDEX];
		List<string> imageName = _CurrentBlock.Images[_LINE_INDEX].imageName;

		if (articleChat.articleText != null) {
			GameObject ret = null;

			if ( isSpeech(articleChat.articleText.Message) ) {
				// The _core variants add the item and scroll to the bottom before this coroutine
				// goes on.
				yield return StartCoroutine(ChatDialog.Singleton().AddSpeech_core(articleChat, articleChat.articleText.Message, imageName));
			} else
				if ( IsINnerVoice(articleChat.articleText.Message)) {
				yield return StartCoroutine(ChatDialog.Singleton().AddCloud_core(articleChat, articleChat.articleText.Message));
			} else
				if ( IsStamp(articleChat.articleText.Message) ) {
				yield return StartCoroutine(ChatDialog.Singleton().AddStamp_core(articleChat.articleText.Speaker, articleChat.articleText.Message));
			} else {
				yield return StartCoroutine(ChatDialog.Singleton().AddText_core(articleChat, articleChat.articleText.Message));
			}

			// On the first shown line, a ChatScrollItem found in the scene goes to the center
			// handler so the music starts.
			ret = FindObjectOfType<ChatScrollItem>().gameObject;
			if (_showCount == 0) {
				ChatController_OnCenterChanged(ret);
			}
		}

		// Counts every shown line, with or without text.
		_showCount++;
		if (articleChat.articleSelector != null) {
			ChatSelectController.Singleton().ShowSelector(articleChat.articleSelector, _CurrentBlock.CallBack_SelectChoice);
		}

		int lastScenarioId = 0;
		if ( SolteDor.VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID") != "" ) {
			lastScenarioId = int.Parse(SolteDor.VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID"));
		}

		// Saves only when this scenario's id is already stored (by a tap or an earlier session)
		// and no restore is pending; the value is the index just shown, which OnShowChatBlock
		// later restores through.
		if ( lastScenarioId == SessionData.Get<int>(SessionDataKey.SCENARIO_ID) && !SessionData.Get<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG) ) {
			SolteDor.VCPermanentData.SetData("CHAT_STORY_COMMENT_COUNT", _LINE_INDEX.ToString());
		}

		_LINE_INDEX ++;
		_isBusy = false;
	}

	/// <summary>
	/// Acts only while playing and once the player reports PlayEnd; otherwise nothing happens and
	/// the graphics stay hidden. It shows the graphics again, deletes the saved scenario id and
	/// loads the next script.
	/// </summary>
	private void ReachedLast()
	{
		if ( _Status != E_STATUS.playing ) {
			return;
		}
		Player.StatusType status =  StoryHandler.Singleton().Player.Status;
		if ( status != Player.StatusType.PlayEnd) {
			return;
		}

		graphicsRoot.SetActive(true);
		SolteDor.VCPermanentData.Delete("CHAT_STORY_SCENARIO_ID");
		StartCoroutine (LoadNext());
	}

	/// <summary>
	/// No initializer, so it starts as playing, the first enum value.
	/// </summary>
	E_STATUS _Status;

	/// <summary>
	/// Example: with 10 characters and a wait of 5, the text counts as shown once the count reaches
	/// 15; an empty or null text always counts as shown.
	/// </summary>
	public bool IsFullTextShown()
	{
		if (string.IsNullOrEmpty(_FullText) ||
			 	_StreamCount >= _FullText.Length + _StreamWait) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Jumps the count to the text length, skipping the stream but not the wait, and returns
	/// whether the wait had already passed. Example: count 3, length 10, wait 5: the count becomes
	/// 10 and false is returned.
	/// </summary>
	public bool ShowFullText()
	{
		if (string.IsNullOrEmpty(_FullText)) {
			return true;
		}
		bool isShown = _StreamCount >= _FullText.Length + _StreamWait;
		if (_StreamCount < _FullText.Length) {
			_StreamCount = _FullText.Length;
		}

		return isShown;
	}

	/// <summary>
	/// graphicsRoot is set only in OnShowChatBlock, so it is null before the first non-null block.
	/// </summary>
	public static void enableGraphicsRoot() {
		graphicsRoot.SetActive(true);
	}
}
