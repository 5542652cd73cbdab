/*
 * Builds a scrollable popup that lists one card per character comment. Awake detaches the two card
 * templates from the grid and hides the table's children. ShowCharaCommentPop loads the comment
 * data, reads the event status, clones a card for each entry, then repositions the grid and the
 * table. StartTask must finish before any card is built, because voteActive and rankingActive
 * decide whether ranks show and whether the vote buttons get click handlers. A tapped button opens
 * the vote popup, loads its data with the stored voteId, and passes on the callback given to
 * SetVoteHomeGetTicket.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoteCharaCommentPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject[] containers = null;

    private Transform contentsTable;
    private Transform charaTransform;

    private GameObject charaButtonBase;
    private GameObject noCharaButtonBase;

    /// <summary>
    /// Raw status copied from VoteHomeDao.mVoteDto.ActiveStatusId in StartTask; only the values 1,
    /// 2 and 3 turn on the two flags below.
    /// </summary>
    private int activeType;
    private bool voteActive;
    private bool rankingActive;

    /// <summary>
    /// Prefix for clone names, so the entry at index 3 is named "003" and the one at index 12 is
    /// named "0012".
    /// </summary>
    private string InitialNum = "00";

    private int voteId;

    /// <summary>
    /// Set by SetVoteHomeGetTicket and run, when not null, from the callback handed to
    /// VotePopup.SetVoteHomeUseTicket.
    /// </summary>
    private System.Action getTicketCallBack;

    /// <summary>
    /// 起動処理(初期化)
    /// </summary>
    private void Awake()
    {
        // Clears the comment data before StartTask loads it again through
        // VoteCharaCommentDao.Using.
        VoteCharaCommentDao.Reset();
        contentsTable = this.transform.Find("ScrollPanel/VoteCharaTable").transform;
        // Hides every child of the table so nothing shows until ShowSeeMoreHistoryPopup activates
        // the grid after filling it.
        foreach (Transform item in contentsTable)
        {
            item.gameObject.SetActive(false);
        }

        charaTransform = contentsTable.transform.Find("VoteCharaGrid");
        charaButtonBase = charaTransform.Find("CharaBase").gameObject;
        noCharaButtonBase = charaTransform.Find("NoCharaBase").gameObject;

        // Moving the templates out of the grid leaves only the clones as its children for
        // UIGrid.Reposition, and keeps the templates as inactive sources for Instantiate.
        charaButtonBase.transform.parent = this.transform;
        noCharaButtonBase.transform.parent = this.transform;

        charaButtonBase.SetActive(false);
        noCharaButtonBase.SetActive(false);
    }

    private IEnumerator StartTask()
    {
        yield return StartCoroutine(VoteCharaCommentDao.Using());

        // Falls back to 0 when the session holds no vote id; showVotePopupDao later sends this
        // value as vote_id.
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);

        activeType = VoteHomeDao.mVoteDto.ActiveStatusId;

        voteActive = false;
        rankingActive = false;

        // Status 1 enables both voting and ranking, 2 enables voting only and 3 ranking only. Any
        // other value leaves both false, which greys out the vote buttons and shows "-" for every
        // rank.
        switch (activeType)
        {
            case 1:
                voteActive = true;
                rankingActive = true;
                break;
            case 2:
                voteActive = true;
                break;
            case 3:
                rankingActive = true;
                break;
            default:
                voteActive = false;
                rankingActive = false;
                break;
        }
    }

    /// <summary>
    /// 各キャラのプロフィール生成
    /// </summary>
    public void ShowCharaCommentPop()
    {
        StartCoroutine(this.ShowSeeMoreHistoryPopup());
    }

    private IEnumerator ShowSeeMoreHistoryPopup()
    {
        // The data load and the status flags must be ready before any card is created.
        yield return StartCoroutine(StartTask());

        transform.Find("TitleBackground/TitleLabel").GetComponent<UILabel>().text = Message.VoteCharaCommentPopupLabel;

        GameObject copyBase;

        var listCount = VoteCharaCommentDao.mVoteCharaCommentList.Count;
        var charaComments = VoteCharaCommentDao.mVoteCharaCommentList;

        // One card per list entry. An empty list still reaches the reposition calls and activates
        // an empty grid.
        for (int i = 0; i < listCount; i++)
        {
            copyBase = Object.Instantiate(charaButtonBase, charaTransform) as GameObject;
            CreateVoteChara(copyBase, charaComments[i], i);
        }

        // The grid is laid out first so its cards have their positions before the table
        // repositions around it.
        charaTransform.GetComponent<UIGrid>().Reposition();
        contentsTable.GetComponent<UITable>().Reposition();
        charaTransform.gameObject.SetActive(true);
    }

    private void CreateVoteChara(GameObject copyBase, MVoteCharaCommentDto charaCommentDto, int i)
    {
        copyBase = Object.Instantiate(charaButtonBase, charaTransform) as GameObject;
        copyBase.name = InitialNum + i.ToString();

        // 順位サムネイル設定
        UILabel rankLabel = copyBase.transform.Find("RankSprite/RankLabel").gameObject.GetComponent<UILabel>();

        // データがない場合（初回起動時）かイベント終了後
        if (charaCommentDto.CurrentRank == 0 || rankingActive == false)
        {
            // A rank of 0, or a status without ranking, shows "-" at the fixed local position (69,
            // -6). Otherwise the rank fills Message.VoteRankLabel, so rank 2 is formatted with
            // "2".
            rankLabel.text = "-";
            rankLabel.transform.localPosition = new Vector3(69, -6, 0);
        }
        else
        {
            rankLabel.text =
                string.Format(Message.VoteRankLabel, charaCommentDto.CurrentRank.ToString());
        }

        // キャラ名前入力
        GameObject buttonLabelObj = copyBase.transform.Find("RankSprite/CharaNameLabel").gameObject;
        buttonLabelObj.GetComponent<UILabel>().text = charaCommentDto.CharaName;

        // 画像表示
        copyBase.AddComponent<LazyLoadTexture>().SetUrl(charaCommentDto.ImgUrl, (texture) =>
        {
            // Runs when the texture arrives. Images with a ratio of 1 or more get a fixed 120×120;
            // taller ones keep width 100 and scale the height, so a 200×400 image has a ratio of
            // 0.5 and becomes 100×200.
            UITexture charaSp = copyBase.transform.Find("Texture").GetComponent<UITexture>();
            float imgRatio = (float)texture.width / texture.height;
            if (imgRatio >= 1.0f)
            {
                charaSp.width = 120;
                charaSp.height = 120;
            }
            else
            {
                charaSp.width = 100;
                charaSp.height = System.Convert.ToInt32(100 / imgRatio);
            }
            charaSp.mainTexture = texture;
            // Alpha is set to 0 before the TweenAlpha on the same Texture object is enabled, so
            // the tween starts from a hidden image.
            charaSp.alpha = 0;
            copyBase.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // コメント入力
        UILabel commentLabel = copyBase.transform.Find("CommentBlloon/CommentLabel").gameObject.GetComponent<UILabel>();

        // Message.VoteCharaCommentLabel is kept unless the user's first name is non-empty.
        string replaceName = Message.VoteCharaCommentLabel;
        if (UserDao.FirstName != "")
        {
            replaceName = UserDao.FirstName;
        }

        // Every occurrence of the fixed marker string in the comment is replaced with replaceName.
        string commentText = charaCommentDto.CharaComment.Replace("\u3010\u30d2\u30ed\u30a4\u30f3\u3011", replaceName);

        commentLabel.text = commentText;


        // 通常投票ButtonLabel設定
        GameObject multiButtonLabel = copyBase.transform.Find("VoteTotalButton/Label").gameObject;
        multiButtonLabel.GetComponent<UILabel>().text = Message.TotalVoteLabel;

        // グループ投票ButtonLabel設定
        GameObject groupButtonLabel = copyBase.transform.Find("VoteGroupButton/Label").gameObject;
        groupButtonLabel.GetComponent<UILabel>().text = Message.GroupVoteLabel;

        // 投票期間中でなければ
        if (!voteActive)
        {
            // Outside the voting period both buttons get their ButtonActionManager disabled and a
            // gray tint, and the group button is also hidden when the character has no last group.
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<ButtonActionManager>().enabled = false;
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<UISprite>().color = Color.gray;

            copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<ButtonActionManager>().enabled = false;
            copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<UISprite>().color = Color.gray;

            //所属なしなら非表示
            if (charaCommentDto.LastVoteGroupId == 0)
            {
                copyBase.transform.Find("VoteGroupButton").gameObject.SetActive(false);
            }
        }
        else
        {
            // 詳細ページへ遷移
            EventDelegate eventDelegateMulti = new EventDelegate(this, "OnTapVoteOpenPopup");
            // Parameters are filled by position to match OnTapVoteOpenPopup(charaId, groupId,
            // popupPath); the total-vote button sends groupId 0.
            eventDelegateMulti.parameters[0].value = charaCommentDto.CharaId;
            eventDelegateMulti.parameters[1].value = 0;
            eventDelegateMulti.parameters[2].value = "Prefabs/Popup/VoteEvent/VotePopup";
            copyBase.transform.Find("VoteTotalButton").gameObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegateMulti);

            //所属無しなら押せないので非表示
            if (charaCommentDto.LastVoteGroupId == 0)
            {
                copyBase.transform.Find("VoteGroupButton").gameObject.SetActive(false);
            }
            else
            {
                // 詳細ページへ遷移
                EventDelegate eventDelegateGroup = new EventDelegate(this, "OnTapVoteOpenPopup");
                eventDelegateGroup.parameters[0].value = charaCommentDto.CharaId;
                eventDelegateGroup.parameters[1].value = charaCommentDto.LastVoteGroupId;
                eventDelegateGroup.parameters[2].value = "Prefabs/Popup/VoteEvent/VotePopup";
                copyBase.transform.Find("VoteGroupButton").gameObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegateGroup);

            }
        }
        copyBase.SetActive(true);
    }

    public void OnTapVoteOpenPopup(int charaId, int groupId, string popupPath)
    {
        // Opens the vote popup from its prefab path, hands it a callback that forwards to
        // getTicketCallBack, and then starts loading the data that popup shows.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>(popupPath)).GetComponent<VotePopup>().SetVoteHomeUseTicket(()=> {
            if (getTicketCallBack != null)
            {
                getTicketCallBack();
            }
        });
        StartCoroutine(showVotePopupDao(charaId, groupId));
    }

    private IEnumerator showVotePopupDao(int charaId, int groupId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("vote_id", voteId);
        request.Add("vote_chara_id", charaId);
        request.Add("group_id", groupId);

        // Waits for the select-number data for this character and group before the status check
        // below.
        yield return StartCoroutine(VoteSelectNumberDao.Using(request));

        // 開催状態が開催中や終了時でないとき
        if (VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus == 0 || VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus == 3)
        {
            // ホーム画面へ戻る処理
            Object.FindObjectOfType<VoteHomeSceneController>().openGoHomePopup();
        }

        // 予定開催状態にあるかを調べ、画面遷移
        Object.FindObjectOfType<VotePopup>().ShowPopup(charaId, voteId);
    }


    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Stores the action run later from the vote popup's ticket callback; calling this again
    /// replaces the earlier action.
    /// </summary>
    public void SetVoteHomeGetTicket(System.Action callback) {
        this.getTicketCallBack = callback;
    }
}
