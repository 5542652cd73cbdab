/*
 * Builds in Awake a cover panel under the main camera, or under a UIRoot if there is no main
 * camera. The panel has a white texture, a tiled grey dot layer, a loading image on the top scene,
 * a TweenAlpha and a BoxCollider that blocks input. Texture sizes and the clip region depend on
 * the screen orientation and on the current and next scene. FadeOut tweens the screen's alpha to 1
 * in 0.15 s and enables the collider. FadeIn tweens the alpha to 0 over 0.5 s and disables the
 * collider once half that time has passed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// 見えないパネル（白背景含む）
/// </summary>
public class ScreenPanel : MonoBehaviour
{
    private TweenAlpha mTweenAlpha;
    private UITexture mScreenTexture;
    private UITexture mScreenTextureDot;
    private UITexture mLoadTexture;
    private BoxCollider mScreenCollider;

    void Awake()
    {

        // The clipping setup below relies on this name when it looks the panel up with
        // GameObject.Find("ScreenPanel").
        gameObject.name = "ScreenPanel";
        gameObject.layer = LayerMask.NameToLayer("UI");

        if (null != Camera.main)
        {
            transform.parent = Camera.main.transform;
        }
        else
        {
            transform.parent = FindObjectOfType<UIRoot>().transform;
        }

        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        UIPanel panel;
        panel = gameObject.AddComponent<UIPanel>();
        // NGUI draws panels with a higher depth above those with a lower one; the widget depths 2
        // and 3 set the order of the layers within this panel.
        panel.depth = 405;

        GameObject mScreen = new GameObject("Screen");

        mScreen.transform.parent = transform;
        mScreen.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);
        mScreen.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        Texture texture = Resources.Load("Common/common_plain_slice") as Texture;
        mScreenTexture = mScreen.AddComponent<UITexture>();
        mScreenTexture.width = 1000;
        mScreenTexture.height = 1000;
        mScreenTexture.mainTexture = texture;
        mScreenTexture.color = Color.white;
        mScreenTexture.depth = 2;

        // The loading image appears only on the top scene, offset 170, -390 from the screen and
        // drawn above the white texture.
        if (SceneManager.GetActiveScene().name == SceneName.TopScene.ToString())
        {
            GameObject mLoad = new GameObject("LoadTexture");
            mLoad.transform.parent = mScreen.transform;
            mLoad.transform.localPosition = new Vector3(170.0f, -390.0f, 0.0f);
            mLoad.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            Texture texture3 = Resources.Load("Common/loading_img") as Texture;
            mLoadTexture = mLoad.AddComponent<UITexture>();
            mLoadTexture.width = 110;
            mLoadTexture.height = 23;
            mLoadTexture.mainTexture = texture3;
            mLoadTexture.depth = 3;
        }

        GameObject mScreenDot = new GameObject("Dot");

        mScreenDot.transform.parent = mScreen.transform;
        mScreenDot.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);
        mScreenDot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        Texture texture2 = Resources.Load("Common/dot_tile") as Texture;
        mScreenTextureDot = mScreenDot.AddComponent<UITexture>();
        mScreenTextureDot.width = 1000;
        mScreenTextureDot.height = 1000;
        mScreenTextureDot.mainTexture = texture2;
        mScreenTextureDot.type = UIBasicSprite.Type.Tiled;
        // Tiled mode repeats the dot texture over the area instead of stretching it, and the grey
        // tint is applied on top.
        mScreenTextureDot.color = ColorsUtility.GetColor("#A0A0A0FF");
        mScreenTextureDot.depth = 3;

        if (SetResolution.IsScreenPortrait())
        {
            // In portrait, going from the story scene to home uses 480x865, staying on the story
            // scene keeps 1000x1000, and any other case uses 480x721; the panel clips softly to
            // 650x870 in all three.
            if (SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME) == SceneName.HomeScene && SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME) == SceneName.StoryScene)
            {
                mScreenTexture.height = 865;
                mScreenTexture.width = 480;
                mScreenTextureDot.height = 865;
                mScreenTextureDot.width = 480;
            }
            else if (SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME) == SceneName.StoryScene)
            {
                mScreenTexture.width = 1000;
                mScreenTexture.height = 1000;
                mScreenTextureDot.width = 1000;
                mScreenTextureDot.height = 1000;
            }
            else
            {
                mScreenTexture.height = 721;
                mScreenTexture.width = 480;
                mScreenTextureDot.height = 721;
                mScreenTextureDot.width = 480;
            }

            UIPanel screenPanel = GameObject.Find("ScreenPanel").GetComponent<UIPanel>();
            screenPanel.clipping = UIDrawCall.Clipping.SoftClip;
            screenPanel.baseClipRegion = new Vector4(0f, 0f, 650f, 870f);

        }

        else
        {
            // Landscape removes the 6-unit vertical offset and clips to 860x650 without resizing
            // the textures.
            mScreen.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            UIPanel screenPanel = GameObject.Find("ScreenPanel").GetComponent<UIPanel>();
            screenPanel.clipping = UIDrawCall.Clipping.SoftClip;
            screenPanel.baseClipRegion = new Vector4(0f, 0f, 860f, 650f);
        }

        mTweenAlpha = mScreen.AddComponent<TweenAlpha>();
        mTweenAlpha.style = UITweener.Style.Once;
        mTweenAlpha.animationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

        mScreenCollider = mScreen.AddComponent<BoxCollider>();
        // The collider covers 1000x1000 in either orientation, so input is blocked across the
        // panel while it is enabled.
        mScreenCollider.size = new Vector3(1000, 1000);

        // GetComponentInChildren<Transform> returns this object's own transform, so the recursion
        // sets the UI layer on every descendant created above.
        Transform tranform = GetComponentInChildren<Transform>(true);
        ChangeLayersRecursively(tranform, "UI");
    }

    public IEnumerator FadeIn()
    {
        float fadeTime = 0.5f;

        // Starting from the current alpha lets a fade begin wherever an earlier tween left off.
        mTweenAlpha.from = mScreenTexture.alpha;
        mTweenAlpha.to = 0f;
        mTweenAlpha.duration = fadeTime;

        mTweenAlpha.ResetToBeginning();
        mTweenAlpha.PlayForward();

        float time = Time.time;
        float finTime = time + fadeTime;
        // The collider turns off at the halfway point, 0.25 s into the 0.5 s fade, so taps pass
        // through before the cover has fully cleared.
        float colliderOffTime = time + fadeTime / 2;

        // The wait is measured with Time.time, so it follows Time.timeScale.
        while (time < finTime)
        {
            yield return null;
            time = Time.time;

            if (colliderOffTime < time)
            {
                mScreenCollider.enabled = false;
            }
        }
    }

    public IEnumerator FadeOut()
    {
        float fadeTime = 0.15f;

        mTweenAlpha.from = mScreenTexture.alpha;
        mTweenAlpha.to = 1f;
        mTweenAlpha.duration = fadeTime;

        mTweenAlpha.ResetToBeginning();
        mTweenAlpha.PlayForward();

        // Input is blocked at once when fading out, whereas FadeIn waits before releasing it.
        mScreenCollider.enabled = true;

        float time = Time.time;
        float finTime = time + fadeTime;

        while (time < finTime)
        {
            yield return null;
            time = Time.time;
        }
    }

    /// <summary>
    /// Visits every descendant depth-first; the transform passed in is not changed itself.
    /// </summary>
    private void ChangeLayersRecursively(Transform t, string name)
    {
        foreach (Transform child in t)
        {
            child.gameObject.layer = LayerMask.NameToLayer(name);
            ChangeLayersRecursively(child, name);
        }
    }
}
