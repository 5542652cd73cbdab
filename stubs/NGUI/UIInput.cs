// Stands in for NGUI's UIInput: keeps the typed value (what its validation lets in, cut to characterLimit), shows it in
// its label and fires onChange and onSubmit.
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
        Integer,
        Alphanumeric
    }

    public KeyboardType keyboardType = KeyboardType.Default;
    public Validation validation = Validation.None;
    public int characterLimit;
    // The label the input shows its value in (the prefab sets it; else the label on the input's own object).
    public UILabel label;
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
            if (validation != Validation.None)
            {
                v = Validate(v);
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
            UILabel shown = label;
            if (shown != null || TryGetComponent(out shown))
            {
                shown.text = v;
            }
            EventDelegate.Execute(onChange);
        }
    }

    // The characters the validation lets in, as they are typed: digits (Integer: a minus sign first; Alphanumeric:
    // letters a-z, A-Z).
    string Validate(string text)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in text)
        {
            if ((c >= '0' && c <= '9') || (validation == Validation.Integer && c == '-' && sb.Length == 0)
                || (validation == Validation.Alphanumeric && ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))))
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
