/*
 * Shows one popup button per notification action type in HomeDao.ActionTypeList, each cloned from
 * a template child, together with a count label. Pressing a button marks the notification opened
 * through HomeDao.OpenNotification. Its callback hides that button, refreshes the count and runs
 * the action chosen by the type: a news web view, a small message or the shop popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

// 通知（ポップアップボタン）クラス
public class NotificationContainer : MonoBehaviour
{
  // ポップアップボタン（新着お知らせ、ハピネス・ギフトエット!達成）
  Transform mPopupButtons;
  // ポップアップ件数表示ラベル
  GameObject mPopupCountLabel;
  // ポップアップボタンベース
  GameObject mPopupButtonBase;
  // ポップアップ用ラベルのDepth値
  int mCountLabelDepth;

  // Use this for initialization
  void Start()
  {
    // プレハブを動的に切り替えるための処理
    mPopupButtons = transform;
    // Both children are read by name, so the prefab must contain Label and PopupButtonBase.
    mPopupCountLabel = mPopupButtons.Find("Label").gameObject;
    mPopupButtonBase = mPopupButtons.Find("PopupButtonBase").gameObject;

    // プレハブの調整
    mCountLabelDepth = mPopupCountLabel.GetComponent<UIWidget>().depth;

    // popupの数を数える
    int count = 0;

    // A button is made for every key, whatever its bool value; only the count label looks at the
    // value.
    foreach (int actionType in HomeDao.ActionTypeList.Keys)
    {
      // popupのボタンを生成
      CreateButton(actionType);

      // 作ったポップアップ数を増やす
      count++;
    }

    ShowNoticeCount();

    // ポップアップベースはスクロールの対象外となるため、ここで非表示とする
    mPopupButtonBase.transform.parent = GameObject.Find("Controller").transform;
    // The template is moved and hidden only after the loop, because every button above is cloned
    // from it.
    mPopupButtonBase.SetActive(false);
  }

  // Update is called once per frame
  void Update()
  {
  }

  // 通知ボタンを生成する
  void CreateButton(int actionType)
  {
    // ポップアップのボタンを生成
    GameObject buttonObject = (GameObject)Instantiate(mPopupButtonBase, mPopupButtons);
    buttonObject.name = actionType.ToString();
    // Texture depth is the label depth minus the action type, which keeps each texture under the
    // count label. Example: label depth 10 gives type 1 depth 9 and type 4 depth 6.
    buttonObject.transform.Find("Texture").GetComponent<UIWidget>().depth = mCountLabelDepth - actionType;

    // The image loads later; the callback sets it at alpha 0 and enables TweenAlpha, so the
    // texture appears through that tween.
    buttonObject.AddComponent<LazyLoadTexture>().SetUrl(HomeDao.NotificationButtonImage, delegate (Texture2D texture)
      {
        UITexture uiTexture = buttonObject.transform.Find("Texture").GetComponent<UITexture>();

        uiTexture.mainTexture = texture;
        uiTexture.alpha = 0;
        buttonObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
      }
    );

    // ボタン押下時のイベントを登録
    EventDelegate onClickEventDelegate = new EventDelegate(this, "OnClickButton");
    // NGUI calls OnClickButton by name with this action type as its argument.
    onClickEventDelegate.parameters[0].value = actionType;
    buttonObject.GetComponent<UIButton>().onClick.Add(onClickEventDelegate);

    buttonObject.gameObject.SetActive(true);
  }

  // ボタンの横に表示するポップアップ件数
  public void ShowNoticeCount()
  {
    int count = 0;

    foreach (KeyValuePair<int, bool> kvp in HomeDao.ActionTypeList)
    {
      if (kvp.Value)
      {
        count++;
      }
    }

    // The label shows one less than the number of true entries and appears only from two entries
    // upward. Example: three true entries show 2, and one shows nothing.
    if (count >= 2)
    {
      mPopupCountLabel.transform.GetComponent<UILabel>().text = (count - 1).ToString();
      mPopupCountLabel.gameObject.SetActive(true);
    }
    else
    {
      mPopupCountLabel.gameObject.SetActive(false);
    }
  }

  // ポップアップボタンを押した時の処理
  public void OnClickButton(int actionType)
  {
    openSend(actionType);
  }

  // 通知を開封済みにする
  void openSend(int actionType)
  {
    // The button is hidden and the action runs only inside the callback passed to
    // OpenNotification.
    StartCoroutine(HomeDao.OpenNotification(actionType, () =>
    {
      // リストからアクションタイプを削除
      actionNotification(actionType);
      return;
    }
    ));
  }

  // 各通知のクリック時アクションを行う
  void actionNotification(int actionType)
  {
    mPopupButtons.Find(actionType.ToString()).gameObject.SetActive(false);

    ShowNoticeCount();


    switch (actionType)
    {
      case 1:
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"))
        .GetComponent<WebViewPopup>().SetUrl("/webview/news_topics.php");

        // 開けた日付を記録
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // HomeDao.NowTimeStamp is read as seconds since the Unix epoch in UTC, converted to local
        // time and saved under NEW_DISPLAY_NEWS as yyyy-MM-dd HH:mm:ss.
        dt = dt.AddSeconds(HomeDao.NowTimeStamp);

        DateTime localDt = dt.ToLocalTime();

        VCPermanentData.SetData("NEW_DISPLAY_NEWS", localDt.ToString("yyyy-MM-dd HH:mm:ss"));

        Debug.LogError(VCPermanentData.GetData("NEW_DISPLAY_NEWS"));

        break;
      case 2:
        CommonPopupManager.ShowSmallPopupMessage("ハート付与表示");
        break;

      case 3:
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"));

        break;

      case 4:
        CommonPopupManager.ShowSmallPopupMessage("特典付与表示");
        break;

    }
  }
}
