// Stands in for NGUI's UIInput: keeps the typed value (cut to characterLimit) and fires onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum KeyboardType
    {
        Default,
        NumberPad
    }

    public enum Validation
    {
        None,
        Alphanumeric
    }

    public KeyboardType keyboardType = KeyboardType.Default;
    public Validation validation = Validation.None;
    public int characterLimit;
    public Color activeTextColor = Color.white;
    public Color caretColor = Color.white;
    public Color selectionColor = Color.white;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (validation == Validation.Alphanumeric)
            {
                v = LettersAndDigits(v);
            }
            if (characterLimit > 0 && v.Length > characterLimit)
            {
                v = v.Substring(0, characterLimit);
            }
            if (v == mValue)
            {
                return;
            }
            mValue = v;
            // The input shows its value in the label it carries.
            UILabel shown;
            if (TryGetComponent(out shown))
            {
                shown.text = v;
            }
            EventDelegate.Execute(onChange);
        }
    }

    static string LettersAndDigits(string text)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in text)
        {
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public string text
    {
        get { return value; }
        set { this.value = value; }
    }

    // What the Return key does: hands the value to the onSubmit list.
    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
