// Stands in for NGUI's UITexture: a widget showing a texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    Texture mTexture;
    Shader mShader;
    Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    public Shader shader
    {
        get { return mShader; }
        set { mShader = value; }
    }

    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }

    // Sizes the widget to the texture's pixels.
    public void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
    }
}
