/*
 * Hides a UISprite in Awake after saving its width and height. On the first Update where the
 * sprite exists, it reapplies that size and shows the sprite again. It then disables any
 * UILocalize on the same object.
 */
using UnityEngine;

/// <summary>
/// 埋込テキスト（UILocalize）を含む UISprite 用の初期化スクリプト
/// </summary>
/// <remarks>
/// ・サイズ設定が正しく行われないので、見えないようにして Resize する
/// </remarks>
public class ResizeLocalizeSprite : MonoBehaviour
{

	private bool isResizeDone;

	private int spriteWidth;
	private int spriteHeight;

    private UISprite mySprite;

    private UILocalize localize;

    void Awake()
	{

        localize = this.GetComponent<UILocalize>();
        mySprite = this.GetComponent<UISprite>();

		if (mySprite != null)
		{
            spriteWidth = mySprite.width;
			spriteHeight = mySprite.height;

			mySprite.enabled = false;
		}

	}

    void Update()
	{

		if (!isResizeDone && mySprite != null)
		{
			mySprite.width  = spriteWidth;
			mySprite.height = spriteHeight;

			isResizeDone = true;

			mySprite.enabled = true;

            if (localize != null)
            {
                localize.enabled = false;
            }
		}

	}

}
