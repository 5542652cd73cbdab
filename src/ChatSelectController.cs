/*
 * Shows a script selector's choices as tappable items in the chat dialog and reports which one was
 * picked. ShowSelector collects the ArticleChoice units, adds one spacer and one item per choice
 * to ChatDialog, and starts its scroll. A tapped ChatSelectItem calls SelectChoice, which destroys
 * the items and then invokes the handler. While the status is showing, new selectors are ignored.
 */
using System.Collections.Generic;
using ScriptEngine;
using UnityEngine;


public class ChatSelectController : MonoBehaviour
{
    private SelectChoiceHandler _OnSelectChoice;
    private List<ArticleChoice> _Choices = new List<ArticleChoice>();
    private List<GameObject> _ChoiceObject;
    /// <summary>
    /// A selection is passed straight to the handler and isn't stored here.
    /// </summary>
    private int _SelectedIndex = -1;
    private static ChatSelectController _Instance;
    private const string PATH_SELECTOR_ITEM = "Prefabs/Scene/ChatPlay/ChatSelectItem";

    private enum status
    {
        none,
        showing
    }
    private status _Status;

    public static ChatSelectController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<ChatSelectController>();
        }

        return _Instance;
    }

    /// <summary>
    /// 選択肢の表示
    /// </summary>
    public void ShowSelector(ArticleSelector selector, SelectChoiceHandler h)
    {
        // A second selector arriving while choices are on screen is dropped, not queued.
        if (_Status == status.showing)
        {
            return;
        }

        if (_Choices == null)
        {
            _Choices = new List<ArticleChoice>();
        }
        _OnSelectChoice = h;
        _Choices.Clear();

        // Only ArticleChoice units count, so indexes are positions among the choices. For units
        // [text, choice A, text, choice B], A gets 0 and B gets 1.
        foreach (Unit unit in selector.Units)
        {
            var choice = unit as ArticleChoice;
            if (choice != null)
            {
                _Choices.Add(choice);
            }
        }

        var choice_count = _Choices.Count;

        if (_ChoiceObject == null)
        {
            _ChoiceObject = new List<GameObject>();
        }
        _ChoiceObject.Clear();
        for(int i = 0;i < choice_count;i++)
        {
            // An empty entry goes before each item. HideSelectors destroys only the items tracked
            // in _ChoiceObject, not these entries.
            ChatDialog.Singleton().AddEmpty();
            var obj = Instantiate<GameObject>(Resources.Load<GameObject>(PATH_SELECTOR_ITEM));
            ChatDialog.Singleton().AddChild(obj, 50);
            var str = _Choices[i].Text;
            obj.GetComponent<ChatSelectItem>().Set(str, i);
            _ChoiceObject.Add(obj);
        }
        // The status is set even when no choices were found.
        _Status = status.showing;

        StartCoroutine(ChatDialog.Singleton().AddScroll());
    }

    /// <summary>
    /// 選択肢を選ぶ
    /// </summary>
    /// <param name="index">インデックス</param>
    public void SelectChoice(int index)
    {
        // Hiding first resets the status to none, so the handler can open a new selector straight
        // away.
        HideSelectors();
        _OnSelectChoice(index);
    }

    /// <summary>
    /// 選択肢の非表示
    /// </summary>
    private void HideSelectors()
    {
        _Status = status.none;
        foreach (GameObject obj in _ChoiceObject)
        {
            Destroy(obj);
        }
        _ChoiceObject.Clear();
    }
}
