/*
 * Shows a text bubble sized to its label: Set strips bracket characters and makes the sprite half
 * the label height plus 50, and a tap advances the chat.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatCloud : MonoBehaviour {
	public float _Height {
		get {
			return _fukidashiSprite.height + 50;
		}
	}

	public void Set(string text)
	{
		_label_text.text = ChatController.RemoveKakko (text);
		_fukidashiSprite.height = (_label_text.height / 2) + 50;
	}

	public void OnTap()
	{
		ChatController.Singleton().OnTapAnyWhere();
	}

	[SerializeField] private UIWidget _fukidashiSprite;
	[SerializeField] private UILabel _label_text;
}
