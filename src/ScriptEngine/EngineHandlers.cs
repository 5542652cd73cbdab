using System.Collections.Generic;
using UnityEngine;

namespace ScriptEngine
{
    /// <summary>
    /// Handlers the engine calls on the reading screen (see DelegateEngine2Site).
    /// </summary>
    public delegate void ConfigHandler(Config config);
    public delegate bool PressHandler();
    public delegate void PlayMovieHandler(string movieName);
    public delegate bool ShowFullTextHandler();
    public delegate bool IsFullTextShownHandler();
    public delegate void SetTextOptionHandler(float speed, float wait, Color color);
    public delegate void ShowDialogHandler(bool isShow);
    public delegate void ShowChatLinesHandler(ChatBlockData data);

    /// <summary>
    /// Receives the index of the picked choice among the selector's ArticleChoice units.
    /// </summary>
    public delegate void SelectChoiceHandler(int index);

    /// <summary>
    /// Receives the texts handed to the screen so far, oldest first.
    /// </summary>
    public delegate void ReadyToShowHistoryHandler(List<ArticleText> history);
}
