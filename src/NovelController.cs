using UnityEngine;
using System.Collections;
using ScriptEngine;
using NovelParse;

/// <summary>
/// Shows a novel story's lines in NovelDialog, one a tap. A selector waits for a choice; after the
/// last line the play controller's OnEndScript runs once the engine reports PlayEnd.
/// </summary>
public class NovelController : MonoBehaviour
{
	enum E_STATUS {
		playing,
		loading_api,
		finish,
	}

	private static NovelController _Instance;
	public static NovelController Singleton()
	{
		if (_Instance == null) {
			_Instance = FindObjectOfType<NovelController>();
		}
		return _Instance;
	}

	E_STATUS _Status;
	NovelBlockData _CurrentBlock;
	int _LINE_INDEX;
	PersonalConfig _currentConfig;

	/// <summary>
	/// OnAfterLoadScript is added with +=, like ChatController, the others are replaced.
	/// </summary>
	public void SetStoryDelegates()
	{
		StoryHandler hnd = StoryHandler.Singleton();
		hnd.Engine2Site.OnEndScript = new ConfigHandler(OnEndScript);
		hnd.Engine2Site.OnShowNovelLines = new ShowNovelLinesHandler(OnShowNovelLines);

		hnd.Engine2Site.OnAfterLoadScript += new ConfigHandler(OnAfterLoadScript);
	}

	void OnEndScript(Config config)
	{
	}

	private void OnAfterLoadScript(Config config)
	{
		_Status = E_STATUS.playing;

		string titleName = SessionData.Get<string>(SessionDataKey.TITLE_NAME);
		int    chapterNo = SessionData.Get<int>(SessionDataKey.CHAPTER_NO);
		NovelDialog.Singleton().SetTitle(titleName + "  " + chapterNo + "話");
	}

	private void OnShowNovelLines(NovelBlockData d)
	{
		_Status = E_STATUS.playing;
		_CurrentBlock = d;
		_LINE_INDEX = 0;
		ShowNext();
	}

	/// <summary>
	/// A tap on the text: the next line, or after the urge to read on, the next chapter.
	/// </summary>
	public void OnTapAnyWhere()
	{
		StoryHandler.Singleton().Site2Engine.OnPressAnywhere();

		if (_Status == E_STATUS.finish) {
			ReadNextChapter();
			return;
		}
		if (_Status != E_STATUS.playing || _CurrentBlock == null || NovelDialog.Singleton().IsSelectorShown) {
			return;
		}
		ShowNext();
	}

	/// <summary>
	/// Lines with neither text nor a selector only change the music.
	/// </summary>
	private void ShowNext()
	{
		while (_LINE_INDEX < _CurrentBlock.Lines.Count) {
			Line line = _CurrentBlock.Lines[_LINE_INDEX];
			_LINE_INDEX++;

			if (line.articleBgm != null) {
				StoryHandler.Singleton().Site2Engine.OnAudioChanged(new ArticleSound[]{line.articleBgm});
			}
			if (line.articleText != null) {
				NovelDialog.Singleton().SetText(line.articleText.Speaker, line.articleText.Message);
				return;
			}
			if (line.articleSelector != null) {
				// The normal mode's controller answers choices through the choice API first.
				if (ScriptEngineController.Singleton() != null) {
					ScriptEngineController.Singleton().ShowSelector(line.articleSelector, _CurrentBlock.CallBack_SelectChoice);
				} else {
					NovelDialog.Singleton().ShowSelector(line.articleSelector, _CurrentBlock.CallBack_SelectChoice);
				}
				return;
			}
		}
		ReachedLast();
	}

	private void ReachedLast()
	{
		if (StoryHandler.Singleton().Player.Status != Player.StatusType.PlayEnd) {
			return;
		}
		StartCoroutine(LoadNext());
	}

	private IEnumerator LoadNext()
	{
		// Leaving playing first makes later taps return early, so LoadNext starts only once.
		_Status = E_STATUS.loading_api;
		Config cfg = StoryHandler.Singleton().GetConfig();
		NovelDialog.Singleton().DisableScroll();
		yield return StartCoroutine(HierarchyBuilder.MainController.OnEndScript(cfg));
		NovelDialog.Singleton().EnableScroll();
	}

	/// <summary>
	/// Shows the urge to read on; the next tap goes to the next chapter. Runs once a chapter.
	/// </summary>
	public void UrgeReadNextChapter(PersonalConfig config)
	{
		if (_Status == E_STATUS.finish) {
			return;
		}
		_currentConfig = config;
		NovelDialog.Singleton().ShowUrge();
		_Status = E_STATUS.finish;
		NovelDialog.Singleton().EnableScroll();
	}

	public void ReadNextChapter()
	{
		if (_Status != E_STATUS.finish) {
			return;
		}
		_Status = E_STATUS.loading_api;
		StartCoroutine(HierarchyBuilder.MainController.GoingToOtherScene(_currentConfig));
	}
}
