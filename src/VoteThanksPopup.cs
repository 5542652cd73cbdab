/*
 * Shows a thank-you popup in the multi style when groupId is 0, and otherwise in the group style
 * titled with groupName. Its close button also closes a VotePopup that is still in the scene.
 */
using UnityEngine;

public class VoteThanksPopup : MonoBehaviour
{
    [Header("Title")]
    [SerializeField] private UISprite titleBackgroud;
    [SerializeField] private UILabel titleLabel;
    [Header("Button")]
    [SerializeField] private UISprite buttonSprite;
    private Color colorPink;
    private Color colorPurple;

	void Start () {
	
	}
	
	void Update () {
	
	}

    private void Initialize()
    {
        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
    }


    /// <summary>
    /// Initialize must run first because the colors it parses are applied here; groupName is read
    /// only for a non-zero groupId.
    /// </summary>
    public void ShowPopup(int groupId,string groupName = null)
    {
        Initialize();

        if (groupId == 0)
        {
            titleBackgroud.color = colorPink;
            titleLabel.text = Message.VoteCommonMultiRanking;
            buttonSprite.color = colorPink;
        }
        else
        {
            titleBackgroud.color = colorPurple;
            titleLabel.text = groupName;
            buttonSprite.color = colorPurple;
        }
        transform.Find("Heart").GetComponent<UISprite>().spriteName = "vote_pop_bg_h_03";

        var button = new EventDelegate(this, "OnClose");
        buttonSprite.GetComponent<UIEventTrigger>().onClick.Add(button);
    }

    public void OnClose()
    {
        CommonPopupManager.ClosePopup();

        // A second ClosePopup runs only while a VotePopup object can still be found.
        if (FindObjectOfType<VotePopup>() != null)
        {
            CommonPopupManager.ClosePopup();
        }
    }

}
