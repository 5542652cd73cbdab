using UnityEngine;
using System.Collections.Generic;
using ScriptEngine;

/// <summary>
/// The novel text box: speaker, text, the choices as buttons, and the urge to read on. A tap on
/// the text area goes to NovelController while scrolling is enabled.
/// </summary>
public class NovelDialog : MonoBehaviour
{
	private static NovelDialog _Instance;

	[SerializeField] private UILabel _StoryTitle;
	[SerializeField] private UILabel _NameLabel;
	[SerializeField] private UILabel _TextLabel;
	[SerializeField] private UIButton _TapArea;
	[SerializeField] private Transform _ChoiceRoot;
	[SerializeField] private GameObject _UrgeNext;

	bool _ScrollEnabled = true;
	List<GameObject> _ChoiceObjects = new List<GameObject>();
	SelectChoiceHandler _OnSelectChoice;

	public static NovelDialog Singleton()
	{
		if (_Instance == null) {
			_Instance = FindObjectOfType<NovelDialog>();
		}
		return _Instance;
	}

	void Awake()
	{
		EventDelegate.Add(_TapArea.onClick, OnTapTextArea);
		_UrgeNext.SetActive(false);
	}

	public void EnableScroll()
	{
		_ScrollEnabled = true;
	}

	public void DisableScroll()
	{
		_ScrollEnabled = false;
	}

	public void SetTitle(string title)
	{
		_StoryTitle.text = title;
	}

	public void SetText(string speaker, string message)
	{
		_NameLabel.text = speaker;
		_TextLabel.text = message;
	}

	public bool IsSelectorShown
	{
		get { return _ChoiceObjects.Count > 0; }
	}

	/// <summary>
	/// One button a choice, under _ChoiceRoot. The handler gets the index among the choices.
	/// </summary>
	public void ShowSelector(ArticleSelector selector, SelectChoiceHandler h)
	{
		HideSelector();
		_OnSelectChoice = h;
		int index = 0;
		foreach (Unit unit in selector.Units) {
			ArticleChoice choice = unit as ArticleChoice;
			if (choice == null) {
				continue;
			}
			GameObject obj = new GameObject("Choice" + index);
			obj.transform.parent = _ChoiceRoot;
			obj.AddComponent<UILabel>().text = choice.Text;
			int picked = index;
			EventDelegate.Add(obj.AddComponent<UIButton>().onClick, () => { SelectChoice(picked); });
			_ChoiceObjects.Add(obj);
			index++;
		}
	}

	void SelectChoice(int index)
	{
		// Hidden first, so the handler can show the next selector straight away.
		HideSelector();
		_OnSelectChoice(index);
	}

	void HideSelector()
	{
		foreach (GameObject obj in _ChoiceObjects) {
			Destroy(obj);
		}
		_ChoiceObjects.Clear();
	}

	public void ShowUrge()
	{
		_UrgeNext.SetActive(true);
	}

	void OnTapTextArea()
	{
		if (!_ScrollEnabled) {
			return;
		}
		NovelController.Singleton().OnTapAnyWhere();
	}
}
