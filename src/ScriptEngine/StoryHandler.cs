/*
 * Sits between the site and the script data. DelegateEngine2Site holds the calls out to the
 * screen, and the site calls back through the DelegateSite2Engine methods on this same object. Run
 * is a single coroutine that makes one pass per script: load, let the site hold progress, hand
 * over lines, then wait on StoryResource.LoadedScriptId. Handing over lines is synchronous. After
 * a selector, the next batch comes only when the screen calls the SelectChoice callback.
 * _Selector, _SelectorSheet and the pending sheet and label carry state between these calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using NovelParse;
using ScriptEngine.Site;

namespace ScriptEngine
{
    /// <summary>
    /// The engine. HierarchyBuilder puts it in the play scene when the controller registers.
    /// It then calls the controller's OnEngineAwake and OnEngineStart, loads the script named by
    /// the config (OnBeforeLoadScript, the .bytes file in temp_dir, OnAfterLoadScript), waits while
    /// the text progress is held, and hands the screen the lines from the first sheet up to a
    /// selector or the end of the script. A choice is recorded in PlayerChoiced and the lines from
    /// its sheet follow. With the last line handed over, Player.Status is PlayEnd and OnEndScript
    /// runs; the engine then waits for the site to clear the story resource (next script) or to
    /// call Finish.
    /// </summary>
    public class StoryHandler : MonoBehaviour, DelegateSite2Engine
    {
        /// <summary>
        /// Run parses the PermanentMemory entry under this key into the config before the
        /// controller's OnEngineStart.
        /// </summary>
        public const string MEMORY_KEY = "Story";

        /// <summary>
        /// How long the engine waits for the script file to appear, in seconds of game time.
        /// </summary>
        private const float SCRIPT_WAIT_SECONDS = 30f;

        /// <summary>
        /// Cached on the first Singleton call. While no StoryHandler exists, FindObjectOfType gives
        /// null, and each later call searches again.
        /// </summary>
        private static StoryHandler _Instance = null;

        private DelegateEngine2Site _Engine2Site = new DelegateEngine2Site();
        private Player _Player = new Player();
        /// <summary>
        /// Replaced with a new dictionary by each LoadScript, so a reference taken earlier keeps
        /// the old script's choices.
        /// </summary>
        private Dictionary<string, object> _PlayerChoiced = new Dictionary<string, object>();
        /// <summary>
        /// Starts out moving, so the engine only waits when the site sends a progress that is held.
        /// </summary>
        private TextProgress _Progress = new TextProgress() { IsMoving = true };
        private PlaySetting _Setting = new PlaySetting();
        private FinishSetting _FinishSetting = new FinishSetting();
        /// <summary>
        /// Every text handed to the screen is appended. LoadScript does not clear it, so it spans
        /// all scripts this engine plays.
        /// </summary>
        private List<ArticleText> _History = new List<ArticleText>();

        /// <summary>
        /// Set at the start of Run; until then GetConfig falls back to Config.Instance.
        /// </summary>
        private Config _Config;
        private List<Sheet> _Sheets;
        /// <summary>
        /// Set by Collect when lines stop at a selector. SelectChoice clears it, so only the first
        /// pick for a shown selector counts.
        /// </summary>
        private ArticleSelector _Selector;
        private Sheet _SelectorSheet;
        private bool _Finished = false;
        /// <summary>
        /// Set by OnLoadScript for the next script and reset after use. 0 and null mean the first
        /// sheet's first block.
        /// </summary>
        private int _PendingSheetNumber = 0;
        private string _PendingLabel = null;

        private AudioResource _Audio;
        /// <summary>
        /// Created on the first BGM played and reused after that.
        /// </summary>
        private AudioSource _BgmSource;
        private bool _SeOn = true;
        private bool _VoiceOn = true;
        private bool _VibrationOn = true;
        private bool _MenuShown = false;
        private bool _Forwarding = false;
        private bool _AutoForwarding = false;

        public static StoryHandler Singleton()
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<StoryHandler>();
            }
            return _Instance;
        }

        public DelegateEngine2Site Engine2Site
        {
            get { return _Engine2Site; }
        }

        public DelegateSite2Engine Site2Engine
        {
            get { return this; }
        }

        public PlaySetting Setting
        {
            get { return _Setting; }
        }

        public Player Player
        {
            get { return _Player; }
        }

        public TextProgress Progress
        {
            get { return _Progress; }
        }

        /// <summary>
        /// Choices of the current script: sheet number (string) to the chosen index counted from 1.
        /// </summary>
        public Dictionary<string, object> PlayerChoiced
        {
            get { return _PlayerChoiced; }
        }

        /// <summary>
        /// True once Finish has run.
        /// </summary>
        public bool IsFinished
        {
            get { return _Finished; }
        }

        public Config GetConfig()
        {
            return _Config != null ? _Config : Config.Instance;
        }

        void Start()
        {
            StartCoroutine(Run());
        }

        /// <summary>
        /// HierarchyBuilder.MainController and Config.Instance must both be set before Start, since
        /// both are used without a null check.
        /// </summary>
        private IEnumerator Run()
        {
            IController controller = HierarchyBuilder.MainController;
            controller.OnEngineAwake();

            _Config = Config.Instance;
            // Parse returns at once on null, so a missing memory entry leaves the config as it
            // was.
            _Config.Parse(PermanentMemory.Singleton().Get(MEMORY_KEY));
            // A StoryResource already set by the site is kept.
            if (StoryResource.Instance == null)
            {
                StoryResource.Instance = new StoryResource();
            }
            _Audio = new AudioResource();
            _Audio.SetConfig(_Config);

            controller.OnEngineStart(_Config);
            // Nothing is loaded until the controller reports ready.
            while (!controller.IsReady)
            {
                yield return null;
            }

            string scriptId = _Config.GotoScenarioId;
            while (!_Finished)
            {
                yield return StartCoroutine(LoadScript(scriptId));
                // A failed load ends Run, so nothing more is handed over and later OnLoadScript
                // calls have no effect.
                if (_Sheets == null)
                {
                    yield break;
                }

                if (_Engine2Site.OnAfterLoadScript != null)
                {
                    _Engine2Site.OnAfterLoadScript(_Config);
                }
                // One frame passes so the site can hold the progress in response to
                // OnAfterLoadScript before the wait below checks it.
                yield return null;
                // The site holds the progress while its dialogs show.
                while (!_Progress.IsMoving && !_Finished)
                {
                    yield return null;
                }
                if (_Finished)
                {
                    yield break;
                }

                // A pending number of 0, or one no sheet has, falls back to the first sheet.
                Sheet sheet = FindSheet(_PendingSheetNumber);
                if (sheet == null)
                {
                    sheet = _Sheets[0];
                }
                int index = BlockIndex(sheet, _PendingLabel);
                // Reset so that a later script loaded without a start point begins at the top.
                _PendingSheetNumber = 0;
                _PendingLabel = null;
                // Hands the first batch at once. The script then runs on through SelectChoice
                // callbacks while this loop only waits below.
                Deliver(sheet, index);

                // The site ends the script: a cleared story resource loads the config's next script.
                while (!_Finished && StoryResource.Instance.LoadedScriptId != null)
                {
                    yield return null;
                }
                // OnLoadScript set this when it cleared the resource. Example: OnLoadScript("20",
                // 3, "s3.t5") loads 20.bytes and starts at block s3.t5 of sheet 3.
                scriptId = _Config.GotoScenarioId;
            }
        }

        /// <summary>
        /// Clears the previous script's sheets, selector and choices before anything else, so a
        /// failed load leaves no old state behind.
        /// </summary>
        private IEnumerator LoadScript(string scriptId)
        {
            _Sheets = null;
            _Selector = null;
            _SelectorSheet = null;
            _PlayerChoiced = new Dictionary<string, object>();
            _Player.Status = Player.StatusType.Playing;

            ShowLoading(true);
            if (_Engine2Site.OnBeforeLoadScript != null)
            {
                _Engine2Site.OnBeforeLoadScript(_Config);
            }
            yield return null;

            // Plain concatenation: TempDir "cache/" and id "12" give "cache/12.bytes", so TempDir
            // must end with a separator.
            string path = _Config.TempDir + scriptId + ".bytes";
            // Time.time follows Time.timeScale, so the 30 seconds are game time and do not run
            // while the game is paused at scale 0.
            float limit = Time.time + SCRIPT_WAIT_SECONDS;
            while (!File.Exists(path) && Time.time < limit)
            {
                yield return null;
            }

            // Tried even after the wait runs out. A missing file makes LoadFile log and return
            // null.
            List<Sheet> sheets = Adapter.LoadFile(path);
            ShowLoading(false);
            // An empty sheet list counts as a failure too, and _Sheets stays null for Run to
            // check.
            if (sheets == null || sheets.Count == 0)
            {
                Log.Singleton().Error = "StoryHandler.LoadScript(): no sheet in " + path;
                yield break;
            }
            _Sheets = sheets;
            // Run's wait after delivery watches this; OnLoadScript clearing it is what moves on to
            // the next script.
            StoryResource.Instance.LoadedScriptId = scriptId;
            Log.Singleton().Info = "LoadScript(): " + scriptId + " sheets=" + sheets.Count;
        }

        private void ShowLoading(bool isShow)
        {
            if (_Engine2Site.OnShowLoading != null)
            {
                _Engine2Site.OnShowLoading(isShow);
            }
        }

        private Sheet FindSheet(int number)
        {
            // 0 marks the end of the script, so no sheet is searched.
            if (_Sheets == null || number == 0)
            {
                return null;
            }
            foreach (Sheet sheet in _Sheets)
            {
                // The first sheet with the number wins when numbers repeat.
                if (sheet.Number == number)
                {
                    return sheet;
                }
            }
            return null;
        }

        /// <summary>
        /// The index of the block with this label, or 0 (the sheet's first text).
        /// </summary>
        private int BlockIndex(Sheet sheet, string label)
        {
            // The index counts every unit, so a selector before a block would shift it. Collect
            // uses the same indexes.
            for (int i = 0; i < sheet.Units.Count; i++)
            {
                ArticleBlock block = sheet.Units[i] as ArticleBlock;
                if (block != null && block.Label == label)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Hands the screen the lines from this block on, through NEXT_NO, up to a selector or
        /// the end of the script.
        /// </summary>
        private void Deliver(Sheet sheet, int index)
        {
            List<Line> lines = new List<Line>();
            List<List<string>> images = new List<List<string>>();
            // A null sheet, such as a choice pointing at a missing sheet, hands over no lines and
            // ends the script.
            bool end = sheet == null || Collect(sheet, index, lines, images);
            HandOver(lines, images, end);
        }

        /// <summary>
        /// Returns true when the script ends and false when lines stop at a selector. visited stops
        /// loops: with sheets 1→2→1, sheet 2's next is already visited, so the result is the end.
        /// </summary>
        private bool Collect(Sheet sheet, int index, List<Line> lines, List<List<string>> images)
        {
            List<int> visited = new List<int>();
            while (true)
            {
                // After the loop, this is the selector's sheet or the last sheet read.
                _Player.CurrentSheetNumber = sheet.Number;
                visited.Add(sheet.Number);

                ArticleSelector selector = null;
                // Starts at the given block on the first sheet and at 0 on each later one. Units
                // that are not blocks, such as the selector, are skipped.
                for (int i = index; i < sheet.Units.Count; i++)
                {
                    ArticleBlock block = sheet.Units[i] as ArticleBlock;
                    if (block == null)
                    {
                        continue;
                    }
                    AddBlock(block, lines, images);
                    // Blocks after an end label in this sheet are not read, but the sheet's
                    // selector is still looked for.
                    if (sheet.EndLabels.Contains(block.Label))
                    {
                        break;
                    }
                }
                // The whole sheet is scanned, so the last selector in it wins, wherever reading
                // stopped.
                foreach (Unit unit in sheet.Units)
                {
                    if (unit is ArticleSelector)
                    {
                        selector = unit as ArticleSelector;
                    }
                }

                if (selector != null)
                {
                    _Selector = selector;
                    _SelectorSheet = sheet;
                    // The selector becomes the batch's last line, with an empty image list to keep
                    // both lists aligned.
                    lines.Add(new Line() { articleSelector = selector });
                    images.Add(new List<string>());
                    return false;
                }

                // NextNumber 0, or a number no sheet has, ends the script.
                Sheet next = FindSheet(sheet.NextNumber);
                if (next == null || visited.Contains(next.Number))
                {
                    return true;
                }
                sheet = next;
                index = 0;
            }
        }

        /// <summary>
        /// Example: a block with three texts and a BGM gives three lines, with the BGM only on the
        /// first. A block with no text but a BGM gives one BGM-only line. A block with neither adds
        /// nothing.
        /// </summary>
        private void AddBlock(ArticleBlock block, List<Line> lines, List<List<string>> images)
        {
            List<string> names = new List<string>();
            ArticleSound bgm = null;
            foreach (Unit unit in block.Units)
            {
                if (unit is ArticleImage)
                {
                    names.Add((unit as ArticleImage).Name);
                }
                // Only the first sound of a block is used.
                if (unit is ArticleSound && bgm == null)
                {
                    bgm = unit as ArticleSound;
                }
            }

            bool added = false;
            foreach (Unit unit in block.Units)
            {
                ArticleText text = unit as ArticleText;
                if (text == null)
                {
                    continue;
                }
                // The block's BGM goes with its first line only.
                lines.Add(new Line() { articleText = text, articleBgm = added ? null : bgm });
                // Every line of a block gets the same names list object.
                images.Add(names);
                _History.Add(text);
                added = true;
            }
            if (!added && bgm != null)
            {
                lines.Add(new Line() { articleBgm = bgm });
                images.Add(names);
            }
        }

        private void HandOver(List<Line> lines, List<List<string>> images, bool end)
        {
            // Set before the handlers run, so the screen already sees PlayEnd while showing the
            // last batch.
            _Player.Status = end ? Player.StatusType.PlayEnd : Player.StatusType.Playing;

            // The chat handler takes precedence. The novel one is used only when no chat handler
            // is set, and with neither the lines are dropped.
            if (_Engine2Site.OnShowChatBlock != null)
            {
                ChatBlockData data = new ChatBlockData();
                data.Lines = lines;
                foreach (List<string> names in images)
                {
                    data.Images.Add(new ChatBlockData.ImageNames() { imageName = names });
                }
                // Both screen types are given the same entry point, which leads back into Deliver.
                data.CallBack_SelectChoice = new SelectChoiceHandler(SelectChoice);
                _Engine2Site.OnShowChatBlock(data);
            }
            else if (_Engine2Site.OnShowNovelLines != null)
            {
                NovelBlockData data = new NovelBlockData();
                data.Lines = lines;
                data.Images = images;
                data.CallBack_SelectChoice = new SelectChoiceHandler(SelectChoice);
                _Engine2Site.OnShowNovelLines(data);
            }

            // OnEndScript comes after the lines have been handed over, so the screen already has
            // the last batch.
            if (end && _Engine2Site.OnEndScript != null)
            {
                _Engine2Site.OnEndScript(_Config);
            }
        }

        /// <summary>
        /// The choice at this index among the shown selector's choices: recorded, then the lines
        /// from its sheet and text are handed over.
        /// </summary>
        private void SelectChoice(int index)
        {
            // No selector is shown, or it was already picked, so the call is ignored.
            if (_Selector == null)
            {
                return;
            }
            // The index counts only ArticleChoice units, so other units in the selector do not
            // shift it.
            List<ArticleChoice> choices = new List<ArticleChoice>();
            foreach (Unit unit in _Selector.Units)
            {
                if (unit is ArticleChoice)
                {
                    choices.Add(unit as ArticleChoice);
                }
            }
            // An out-of-range index is ignored, and the selector stays open for another pick.
            if (index < 0 || index >= choices.Count)
            {
                return;
            }
            ArticleChoice choice = choices[index];
            // Stored counted from 1: picking index 1 on sheet 12 stores "12" → 2. A later pick on
            // the same sheet overwrites it.
            _PlayerChoiced[_SelectorSheet.Number.ToString()] = index + 1;
            // Cleared before Deliver, because Deliver may set a new selector.
            _Selector = null;
            Log.Singleton().Info = "SelectChoice(): sheet=" + _SelectorSheet.Number + " choice=" + (index + 1) + " to " + choice.ToLabel;

            Sheet target = FindSheet(choice.ToSheet);
            // A missing target sheet ends the script. A label that is not found starts at the
            // sheet's first unit.
            Deliver(target, target == null ? 0 : BlockIndex(target, choice.ToLabel));
        }

        /// <summary>
        /// Ends the story: the finish setting goes to the site, then the site leaves the scene.
        /// </summary>
        public void Finish()
        {
            if (_Finished)
            {
                return;
            }
            _Finished = true;
            _Player.Status = Player.StatusType.PlayEnd;
            if (_Engine2Site.OnDispatchFinishSetting != null)
            {
                _Engine2Site.OnDispatchFinishSetting(_FinishSetting);
            }
            if (_Engine2Site.OnGotoAnotherScene != null)
            {
                _Engine2Site.OnGotoAnotherScene(GetConfig());
            }
        }

        public void PlayMovieDefault(string movieName)
        {
            // Uses Unity's handheld full-screen player; any input stops the movie.
            Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput);
        }

        #region DelegateSite2Engine

        public void OnPressAnywhere()
        {
            // Passed straight on to the site when it has set a handler.
            if (_Engine2Site.OnPressAnywhere != null)
            {
                _Engine2Site.OnPressAnywhere();
            }
        }

        public void OnFastForward()
        {
            // Fast and auto forwarding exclude each other; each call clears the other flag.
            _Forwarding = true;
            _AutoForwarding = false;
        }

        public void OnAutoForward()
        {
            _Forwarding = false;
            _AutoForwarding = true;
        }

        public void OnStopForward()
        {
            _Forwarding = false;
            _AutoForwarding = false;
        }

        public void OnReceiveTextProgress(TextProgress speed)
        {
            // The object is replaced. Run's wait reads IsMoving from whichever object was sent
            // last, so sending a held progress pauses the next script.
            _Progress = speed;
        }

        /// <summary>
        /// Loads this script next, from this sheet and label, once the current one is done.
        /// </summary>
        public void OnLoadScript(string scriptName, int sheetNumber, string label)
        {
            // Takes effect when Run loops. Clearing LoadedScriptId below ends Run's wait after
            // delivery. A sheet number of 0 starts at the first sheet.
            _Config.GotoScenarioId = scriptName;
            _PendingSheetNumber = sheetNumber;
            _PendingLabel = label;
            StoryResource.Instance.LoadedScriptId = null;
        }

        public void OnSetBgm(bool flag)
        {
            _Setting.BgmOnOFf = flag;
            if (_BgmSource != null)
            {
                // Volume 0 mutes the BGM without stopping it, so switching back resumes where it
                // is.
                _BgmSource.volume = flag ? 1f : 0f;
            }
        }

        public void OnSetSe(bool flag)
        {
            _SeOn = flag;
        }

        public void OnSetVoice(bool flag)
        {
            _VoiceOn = flag;
        }

        public void OnSetVibration(bool flag)
        {
            _VibrationOn = flag;
        }

        public void OnReceiveFinishSetting(FinishSetting finish)
        {
            // Replaces the object that Finish hands to the site.
            _FinishSetting = finish;
        }

        public void OnReceivePlaySetting(PlaySetting play)
        {
            // Replaces the whole setting. The BGM switch read by OnAudioChanged comes from this
            // object afterwards.
            _Setting = play;
        }

        public void OnReceiveJumpOrder(StoryJumpType jump)
        {
        }

        public void OnRequestToShowHistory(ReadyToShowHistoryHandler callback)
        {
            // A copy, so the callback cannot change the engine's history. It is called
            // synchronously.
            callback(new List<ArticleText>(_History));
        }

        public void OnShownFullText()
        {
        }

        public void OnShownMenu(bool shown)
        {
            _MenuShown = shown;
        }

        public void OnReceiveErrorAction(ErrorActionType error)
        {
        }

        public void OnSetNovelBgm(bool flag)
        {
            // The novel BGM switch shares the same flag and audio source.
            OnSetBgm(flag);
        }

        /// <summary>
        /// Plays the first sound as BGM from the material folder.
        /// </summary>
        public void OnAudioChanged(ArticleSound[] sounds)
        {
            // Only the first sound is played.
            if (sounds == null || sounds.Length == 0 || sounds[0] == null)
            {
                return;
            }
            // A clip that cannot be loaded leaves the current BGM playing.
            AudioClip clip = _Audio.Load(sounds[0].Name);
            if (clip == null)
            {
                return;
            }
            if (_BgmSource == null)
            {
                // Added once to this object and reused for later tracks.
                _BgmSource = gameObject.AddComponent<AudioSource>();
            }
            _BgmSource.clip = clip;
            _BgmSource.volume = _Setting.BgmOnOFf ? 1f : 0f;
            // Play restarts from the start, replacing any track already playing.
            _BgmSource.Play();
        }

        #endregion
    }
}
