/*
 * Loads one or two images from URLs into a card that can be flipped. SetUrl starts a coroutine
 * that fetches the first image, and fetches the second only if the first arrived and a second URL
 * exists. Each image is scaled to a fixed width and faded in. The flip is enabled only when both
 * images load. After that, OnAction tweens the container's Y rotation between 0 and 180 degrees,
 * and Update swaps the two images' depths so the one facing the viewer draws on top.
 */
using System.Collections;
using UnityEngine;

public class CharaIntroductionPopup : MonoBehaviour
{
  // 手前と奥の表示順の差
  private const int frontDepth = 2;
  private const int backDepth = 1;

  // 画像の表示幅
  private const int IMG_WIDTH = 392;

  // クローズフラグ
  private bool isClose;

  // 画像コンテナコンポーネント
  private Transform mImgContainer;

  // 画像コンテナコンポーネントの回転コンポーネント
  private TweenRotation mImgContainerTween;

  // 画像1
  private UITexture mImg1;

  // 画像2
  private UITexture mImg2;

  // 回転可能なフラグ
  private bool isRotationEnable;

  // 回転フラグ
  private bool isRotationFront = true;

  public void Awake()
  {
    mImgContainer = transform.Find("ImgContainer");
    mImgContainerTween = mImgContainer.GetComponent<TweenRotation>();
    mImgContainerTween.duration = 0.75f;
    mImg1 = mImgContainer.Find("Img1").GetComponent<UITexture>();
    mImg2 = mImgContainer.Find("Img2").GetComponent<UITexture>();
  }

  /** 初期化 */
  public void SetUrl(string url1, string url2)
  {
    // A second URL containing "UNKNOWN" is treated as absent, and the resulting empty string makes
    // the task stop after the first image.
    url2 = !url2.Contains("UNKNOWN") ? url2 : "";

    StartCoroutine(CreateImgTask(url1, url2));
  }

  /** 画像生成タスク */
  private IEnumerator CreateImgTask(string url1, string url2)
  {
    var isSuccess = false;
    yield return StartCoroutine(CommonWebRequest.Texture(url1, (texture) =>
    {
      if (texture != null)
      {
        mImgContainer.Find("Loading").gameObject.SetActive(false);
        mImg1.mainTexture = texture;
        // Images keep their aspect ratio at 392 wide: a 784×1000 texture gives k1 = 2, so it is
        // shown at 392×500.
        if (IMG_WIDTH != texture.width)
        {
          var k1 = texture.width / ((float) IMG_WIDTH);
          mImg1.width = IMG_WIDTH;
          mImg1.height = (int) (texture.height / k1);
        }
        else
        {
          mImg1.width = texture.width;
          mImg1.height = texture.height;
        }
        mImg1.alpha = 0f;
        mImgContainer.Find("Img1").GetComponent<TweenAlpha>().enabled = true;
        isSuccess = true;
      }
    }));

    // If the first load fails or there is no second URL, rotation stays disabled, so OnAction and
    // Update do nothing.
    if (!isSuccess || url2.Length <= 0)
    {
      yield break;
    }

    isSuccess = false;
    yield return StartCoroutine(CommonWebRequest.Texture(url2, (texture) =>
    {
      if (texture != null)
      {
        var img2 = mImgContainer.Find("Img2").GetComponent<UITexture>();
        img2.mainTexture = texture;
        if (IMG_WIDTH != texture.width)
        {
          var k1 = texture.width / ((float) IMG_WIDTH);
          img2.width = IMG_WIDTH;
          img2.height = (int) (texture.height / k1);
        }
        else
        {
          img2.width = texture.width;
          img2.height = texture.height;
        }
        img2.alpha = 0f;
        mImgContainer.Find("Img2").GetComponent<TweenAlpha>().enabled = true;
        isSuccess = true;
      }
    }));

    if (!isSuccess)
    {
      yield break;
    }

    isRotationEnable = true;
  }

  /** 閉じるボタン押下コールバック */
  public void OnCloseButton()
  {
    if (isClose)
    {
      return;
    }

    isClose = true;
    CommonPopupManager.ClosePopup();
  }

  /** アクション */
  public void OnAction()
  {
    if (!isRotationEnable)
    {
      return;
    }

    // Starting from the current angle lets a tap during a running flip turn back from where it is
    // instead of jumping.
    mImgContainerTween.from = mImgContainer.transform.localRotation.eulerAngles;
    if (isRotationFront)
    {
      mImgContainerTween.to = new Vector3(0f, 180f, 0f);
      isRotationFront = false;
    }
    else
    {
      mImgContainerTween.to = Vector3.zero;
      isRotationFront = true;
    }
    mImgContainerTween.ResetToBeginning();
    mImgContainerTween.PlayForward();
  }

  private void Update()
  {
    if (!isRotationEnable)
    {
      return;
    }

    var k = mImgContainer.localRotation.eulerAngles.y;
    // Euler y lies in 0–360. From 0 to 90 or at 270 and above, Img1 faces front, so at 120 degrees
    // Img2 is drawn over it.
    if ((0f <= k && k <= 90f) || (270f <= k))
    {
      mImg1.depth = frontDepth;
      mImg2.depth = backDepth;
    }
    else
    {
      mImg1.depth = backDepth;
      mImg2.depth = frontDepth;
    }

  }
}
