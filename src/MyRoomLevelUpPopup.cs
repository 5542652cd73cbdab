/*
 * Shows the my-room level-up popup, choosing between two layouts from a permanent-data flag when
 * the popup starts. In the full path SetLayout fills the character name, the new level and the
 * released categories, then the level-up effect plays and its callback starts the contents
 * animation. In the other path SetLayoutFirst shows an alternate message-only layout and deletes
 * the flag, so the next popup takes the full path. Closing the popup also asks the scene
 * controller to show the story tutorial.
 */
using UnityEngine;
using SolteDor;

/// <summary>
/// マイルーム レベルアップポップアップ
/// </summary>
public class MyRoomLevelUpPopup : MonoBehaviour
{

    [SerializeField]
    private Transform mItemGrid;

    [SerializeField]
    private GameObject mItemBase;

    [SerializeField]
    private MyRoomLevelUpEffectController _effectController;

    [SerializeField]
    private MyRoomLevelUpEffectController _effectControllerEn;

    [SerializeField]
    private Animation _contntsAnimation;

    /// <summary>
    /// Looked up in Awake so that SetLayout and SetLayoutFirst, which Start calls, can use it.
    /// </summary>
    private Transform scrollPanel = null;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        scrollPanel = transform.Find("Panel");
    }

    /// <summary>
    /// 初期処理
    /// </summary>
	void Start ()
    {

        // 最初のレベルアップの場合
        if(!VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_FIRST_FLAG") ||
            VCPermanentData.GetData("MYROOM_FIRST_FLAG") != "1")
        {
            // Taken when the flag check fails or the stored value is anything other than "1"; the
            // contents animation is started only from the effect's completion callback.
            SetLayout();
            _effectController.PlayLevelUpEffect(() => { 
                _contntsAnimation.Play("MyRoomLevelUpEffect_Contents"); 
            });
        }
        else
        {
            // アニメーションメッセージのみ
            SetLayoutFirst();

            // 再生はマイルームのイベントで再生済み
        }
	}

    /// <summary>
    /// レイアウトを更新する
    /// </summary>
    public void SetLayout()
    {
        // キャラ情報
        int charaId = MyRoomDao.CharaId;
        // Returns before any labels are written when the character is not in master data, leaving
        // the prefab's default text.
        MCharaDto mCharaDto = MasterDao.MCharaDao.GetDto(charaId);
        if (mCharaDto == null)
        {
            return;
        }

        // キャラ名
        scrollPanel.Find("LevelUpInfo/CharaLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomLevelUpCharaLabel, mCharaDto.Name);
        // レベル番号
        scrollPanel.Find("LevelUpInfo/LevelLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomBoldLabel, MyRoomDao.Level.ToString());
        // 解放のテキスト
        scrollPanel.Find("LevelUpInfo/Label").GetComponent<UILabel>().text = Message.MyRoomLevelUpLabel;

        // 入手アイテム表示
        if (MyRoomDao.ReleaseCategoryList.Count > 0)
        {
            // レイアウト作成
            int index = 0;
            foreach (var data in MyRoomDao.ReleaseCategoryList)
            {
                // Each released category becomes one copy of the item template under the grid.
                CreateItem(index, data);
                index++;
            }

            // 使用したベースは非表示
            mItemBase.transform.parent = this.transform;
            // The template is moved out of the grid and hidden so Reposition lays out only the
            // copies.
            mItemBase.SetActive(false);

            mItemGrid.GetComponent<UIGrid>().Reposition();

            // 日記ボタンは入手されたときのみ有効化
            GameObject historyPopIcon = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform.Find("HistoryPopIcon").gameObject;
            historyPopIcon.SetActive(false);
            if (MyRoomDao.ReleaseGstoryId != 0)
            {
                // Re-enabled only when a story id was released; 0 means none.
                historyPopIcon.SetActive(true);
            }

            // 入手メッセージ
            scrollPanel.Find("Item/GetLabel").GetComponent<UILabel>().text = Message.MyRoomLevelUpItemLabel;
            scrollPanel.Find("Item/NoLabel").gameObject.SetActive(false);
            scrollPanel.Find("Item/GetLabel").gameObject.SetActive(true);
            mItemGrid.gameObject.SetActive(true);
        }
        else
        {
            // なしを表示してスペースを広げる
            scrollPanel.Find("Item/NoLabel").GetComponent<UILabel>().text = Message.MyRoomLevelUpNoItemLabel;
            // With an empty list the "none" label replaces the get label and the grid is hidden.
            scrollPanel.Find("Item/NoLabel").gameObject.SetActive(true);
            scrollPanel.Find("Item/GetLabel").gameObject.SetActive(false);
            mItemGrid.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 項目を作成する
    /// </summary>
    private void CreateItem(int index, string data)
    {
        var createObject = GameObject.Instantiate(mItemBase, mItemGrid);
        // Zero-padded names, for example index 3 becomes "03", keep name order matching list order
        // for up to 100 items.
        createObject.name = index.ToString("D2");

        // 実データの設定
        createObject.transform.Find("Label").GetComponent<UILabel>().text = data;
    }

    /// <summary>
    /// レイアウトを更新する - アニメーション再生のみの場合
    /// </summary>
    public void SetLayoutFirst()
    {
        // 再度ポップアップが呼ばれた時、初回ログインかを判定するキーを削除
        VCPermanentData.Delete("MYROOM_FIRST_FLAG");

        // Turns on the LevelUpFirst object before the character check, so it is shown even when
        // the character lookup fails.
        transform.Find("LevelUpFirst").gameObject.SetActive(true);

        // キャラ情報
        int charaId = MyRoomDao.CharaId;
        MCharaDto mCharaDto = MasterDao.MCharaDao.GetDto(charaId);
        if (mCharaDto == null)
        {
            return;
        }

        // キャラ名
        scrollPanel.Find("LevelUpInfo/CharaLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomLevelUpFirstCharaLabel, MasterDao.MCharaDao.GetDto(charaId).Name);

        // レベル番号
        scrollPanel.Find("LevelUpInfo/LevelLabel").transform.localPosition = new Vector3(100.0f, 6.0f, 0.0f);
        // The level label is moved to a fixed local position for this layout before its text is
        // set.
        scrollPanel.Find("LevelUpInfo/LevelLabel").GetComponent<UILabel>().text = string.Format(Message.MyRoomBoldLabel, MyRoomDao.Level.ToString());

        // 説明
        scrollPanel.Find("LevelUpInfo/Label").GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
        // Resize-freely overflow lets the label grow to fit this text.
        scrollPanel.Find("LevelUpInfo/Label").GetComponent<UILabel>().text = Message.MyRoomLevelUpFirstLabel;

        scrollPanel.Find("FirstTexture").gameObject.SetActive(true);
        scrollPanel.Find("Item").gameObject.SetActive(false);
        mItemGrid.gameObject.SetActive(false);
        // Shows the first texture and the panel while hiding the item section and grid.
        scrollPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 「閉じる」ボタンタップ時処理
    /// </summary>
    public void OnCloseButton()
    {
        // ポップアップを消す
        CommonPopupManager.ClosePopup();
        // Runs after the popup is closed and uses the first MyRoomSceneController found in the
        // scene.
        FindObjectOfType<MyRoomSceneController>().ShowStoryTutorial();
    }
}
