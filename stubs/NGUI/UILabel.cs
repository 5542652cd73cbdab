// Stands in for NGUI's UILabel: a widget that keeps its text, colour and text settings.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Outline
    }

    public enum Overflow
    {
        ShrinkContent,
        ResizeFreely
    }

    string mText = "";
    int mFontSize = 16;
    int mMaxLineCount;
    Effect mEffectStyle = Effect.None;
    Color mEffectColor = Color.black;
    Overflow mOverflow = Overflow.ShrinkContent;
    NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    UIFont mFont;

    // The label an input shows its value in (UIInput.value writes it): a label found beside an input starts with that value.
    void Awake()
    {
        UIInput input;
        if (TryGetComponent(out input))
        {
            mText = input.value;
        }
    }

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { mMaxLineCount = value; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }

    public NGUIText.Alignment alignment
    {
        get { return mAlignment; }
        set { mAlignment = value; }
    }

    public UIFont bitmapFont
    {
        get { return mFont; }
        set { mFont = value; }
    }
}
