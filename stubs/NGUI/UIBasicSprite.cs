// Stands in for NGUI's UIBasicSprite: the draw type and fill amount shared by sprites and textures.
public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Tiled
    }

    Type mType = Type.Simple;
    float mFillAmount = 1f;

    public Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = UnityEngine.Mathf.Clamp01(value); }
    }
}
