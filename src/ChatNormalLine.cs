/*
 * Plain text chat line whose height is its label's height. Taps on it are passed to
 * ChatController.
 */
using UnityEngine;

public class ChatNormalLine : MonoBehaviour
{
    [SerializeField]
    UILabel _label_text;

    public float _Height
    {
        get
        {
            return _label_text.height;
        }
    }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="text">セリフ</param>
    public void Set(string text)
    {
        // The text is shown exactly as given, with no RemoveKakko step.
        _label_text.text = text;
    }

    public void OnTap()
    {
        ChatController.Singleton().OnTapAnyWhere();
    }
}
