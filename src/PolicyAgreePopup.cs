/*
 * Shows a terms and privacy-policy consent popup whose Agree button is usable only while both
 * checkboxes are ticked. Each check handler flips its own bool and sprite, and Update re-applies
 * the Agree button's enabled state, colour and collider from those bools every frame. The two
 * policy buttons open a PolicyPopup and pick the initial API variant when no UID is stored. Agree
 * saves the policy version, closes the popup and logs an event. Not Agree only shows a message.
 */
using UnityEngine;
using SolteDor;

/// <summary>
/// 規約同意の確認
/// </summary>
public class PolicyAgreePopup : MonoBehaviour
{
    /// <summary>
    /// Both start false, so Agree starts disabled. Only the two check handlers change them.
    /// </summary>
    private bool IsCheckPolicy;
    private bool IsCheckPrivacyPolicy;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        transform.Find("TopLabel").GetComponent<UILabel>().text = Message.TitlePolicy;
        transform.Find("ExplainText").GetComponent<UILabel>().text = Message.PolicyAgreePopupText;
        transform.Find("ButtonPolicy/Label").GetComponent<UILabel>().text = Message.LabelPolicyAgree;
        transform.Find("ButtonPrivacyPolicy/Label").GetComponent<UILabel>().text = Message.LabelPrivacyPolicyAgree;

        transform.Find("ButtonPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
        transform.Find("ButtonPrivacyPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";

        // Awake disables and greys Agree. Update also turns off its collider so it cannot receive
        // taps.
        transform.Find("ButtonAgree").GetComponent<UIButton>().isEnabled = false;
        transform.Find("ButtonAgree").GetComponent<UISprite>().color = Color.gray;
    }

    private void Update()
    {
        // Runs every frame, so the Agree button follows the checkboxes without the handlers having
        // to update it.
        if (!(IsCheckPolicy && IsCheckPrivacyPolicy))
        {
            transform.Find("ButtonAgree").GetComponent<UIButton>().isEnabled = false;
            transform.Find("ButtonAgree").GetComponent<UISprite>().color = Color.gray;
            transform.Find("ButtonAgree").GetComponent<BoxCollider>().enabled = false;
        } else
        {
            transform.Find("ButtonAgree").GetComponent<UIButton>().isEnabled = true;
            // The enabled colour is parsed from an HTML hex code that includes alpha.
            transform.Find("ButtonAgree").GetComponent<UISprite>().color = GetColor("#CE5296FF");
            transform.Find("ButtonAgree").GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Policy checkbox button
    /// </summary>
    public void OnPolicyCheckButton()
    {
        if (IsCheckPolicy)
        {
            IsCheckPolicy = false;
            transform.Find("ButtonPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
        }
        else
        {
            IsCheckPolicy = true;
            transform.Find("ButtonPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
        }
    }

    /// <summary>
    /// Privacy Policy checkbox button
    /// </summary>
    public void OnPrivacyPolicyCheckButton()
    {
        if (IsCheckPrivacyPolicy)
        {
            IsCheckPrivacyPolicy = false;
            transform.Find("ButtonPrivacyPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_off";
        }
        else
        {
            IsCheckPrivacyPolicy = true;
            transform.Find("ButtonPrivacyPolicyCheck").GetComponent<UISprite>().spriteName = "btn_check_on";
        }
    }

    /// <summary>
    /// Policyボタン
    /// </summary>
    public void OnPolicyButton()
    {
        string apiUrl = "/api/get_policy_api.php";

        // When no non-empty UID is stored, the initial variant of the endpoint is used.
        // OnPrivacyPolicyButton makes the same choice.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID))
        {
            apiUrl = "/api/get_initial_policy_api.php";
        }

        var popupParent = Resources.Load<GameObject>("Prefabs/Popup/PolicyPopup");

        string title = Message.TitlePolicyAgree;

        GameObject popupObject = CommonPopupManager.ShowPopup(popupParent);
        PolicyPopup PolicyPopup = popupObject.GetComponent<PolicyPopup>();

        PolicyPopup.ShowPopup(apiUrl, title);


    }

    /// <summary>
    /// Privacy Policyボタン
    /// </summary>
    public void OnPrivacyPolicyButton()
    {
        string apiUrl = "/api/get_privacy_policy_api.php";

        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(VCPermanentData.KEY.UID))
        {
            apiUrl = "/api/get_initial_privacy_policy_api.php";
        }

        var popupParent = Resources.Load<GameObject>("Prefabs/Popup/PolicyPopup");

        string title = Message.TitlePrivacyPolicyAgree;

        GameObject popupObject = CommonPopupManager.ShowPopup(popupParent);
        PolicyPopup PolicyPopup = popupObject.GetComponent<PolicyPopup>();

        PolicyPopup.ShowPopup(apiUrl, title);


    }


    /// <summary>
    /// Agreeボタン
    /// </summary>
    public void OnAgreeButton()
    {
        // Saves the current master policy version locally before closing. It then logs the
        // agreement, with the scene name taken from SessionData.
        VCPermanentData.SetData("POLICY_VERSION", MasterDao.MPolicyVersion);
        CommonPopupManager.ClosePopup();
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "PolicyAgreePopup", "", "|status=規約同意した|"));
    }

    /// <summary>
    /// PolicyPopup の NotAgreeボタン
    /// </summary>
    public void OnNotAgreeButton()
    {
        MessagePopup.Format systemMessageFormat = new MessagePopup.Format();
        // Only informs the user. The consent popup stays open and nothing is saved.
        CommonPopupManager.ShowSmallPopupMessage(
            Message.PolicyNotAgree,
            () => { },
            20,
            systemMessageFormat,
            false,
            false,
            "[0e1438]"
        );
    }

    private Color GetColor(string colorCode)
    {
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }


}
