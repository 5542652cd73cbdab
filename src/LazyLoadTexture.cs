/*
 * Defers downloading an image until the object is about to be rendered, then passes the texture to
 * the callback given to SetUrl and removes itself.
 */
using UnityEngine;
using System;

public class LazyLoadTexture : MonoBehaviour {

    SpriteRenderer mRenderer;
    string mImageUrl;
    Action<Texture2D> mCallBack;

    /// <summary>
    /// isRequest allows one download per enable, and OnEnable clears it until a texture has
    /// arrived, so re-enabling the object retries.
    /// </summary>
    bool isRequest, isSuccess;

    void Awake () {
        if (gameObject.GetComponent<SpriteRenderer>() == null) {
            mRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
    }

    public void SetUrl(string url, Action<Texture2D> callback) {
        mImageUrl = url;

        mCallBack = callback;
    }

    void OnEnable () {
        if (!isSuccess) {
            isRequest = false;
        }
    }

    // 画像が描画される直前に呼ばれる
    void OnWillRenderObject () {
        if (!isRequest) {
            isRequest = true;
            if (!isSuccess) {
                GetTexture();
            }
        }

    }


    void GetTexture () {
        if (mImageUrl != null && mImageUrl != "") {
            StartCoroutine(CommonWebRequest.Texture(mImageUrl, (Texture2D texture) => {

                // A null texture leaves the component waiting for the next enable.
                if (texture != null) {
                    isSuccess = true;

                    if (mRenderer != null) {
                        Destroy(mRenderer);
                    }

                    mCallBack(texture);
                    Destroy(this);
                }
            }, 0, 0));
        }
    }

}
