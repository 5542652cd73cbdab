/*
 * Builds one tappable button per title from master data and lets the user toggle titles on and off
 * as a filter. Awake caches the button grid and the two colours. Start creates an empty selection
 * list and then clones the template button once per title, naming each clone with its title id. A
 * tap flips that button's colours and adds or removes its id in selectedTitleIdList. The decide
 * button hands the list to the ProfileEditPopup in the scene, or closes the title list when
 * nothing is selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProfileIconTitleFilterController : MonoBehaviour
{
    public GameObject mScrollPanel; //タイトルスクロールビュー
    public GameObject TitleButtonBase; //タイトルボタン
    public GameObject okButton; //決定ボタン

    private Transform titleGrid;
    private UIGrid titleUiGrid;
    private ProfileEditPopup profileEditPopup;

    private List<int> selectedTitleIdList; //選択タイトルID一覧

    //色
    private const string ColorCodeWhite = "#FFFFFF";
    private Color colorWhite;
    private const string ColorCodeBlue = "#212C7C";
    private Color colorBlue;

    // Use this for initialization
    void Awake()
    {
        // The scroll panel must have a direct child named "Grid"; the clones are parented to it,
        // and taps later walk its UIGrid children.
        this.titleGrid = this.mScrollPanel.transform.Find("Grid");
        this.titleUiGrid = this.titleGrid.GetComponent<UIGrid>();

        // Selected buttons get a blue background with white text, and unselected ones get the
        // reverse.
        ColorUtility.TryParseHtmlString(ColorCodeWhite, out this.colorWhite);
        ColorUtility.TryParseHtmlString(ColorCodeBlue, out this.colorBlue);
    }

    public void Start()
    {
        // StartTask must run first, because CreateTitleButton reads selectedTitleIdList and it is
        // null until this creates it. Since the new list is empty, every button starts unselected.
        this.StartTask();
        this.SetTitleButtonList();
    }

    public void StartTask()
    {
        this.selectedTitleIdList = new List<int>();
    }

    public void SetTitleButtonList()
    {
        IList<MTitleDto> mTitleDtoList = MasterDao.MTitleDao.GetDtoList();
        int i = 0;
        foreach (MTitleDto mTitleDto in mTitleDtoList)
        {
            this.CreateTitleButton(i, mTitleDto);
            i = i + 1;
        }
        // The template is hidden only after the loop, so each clone copies it while it is still
        // active and stays visible.
        this.TitleButtonBase.SetActive(false);
    }

    public void CreateTitleButton(int index, MTitleDto titleDto)
    {
        int titleId = titleDto.TitleId; //タイトルID
        string titleName = titleDto.Name; //タイトル名
        GameObject titleButton = Instantiate(this.TitleButtonBase, this.titleGrid); //タイトルボタンインスタンス生成
        // OnTapTitleButton finds the button by comparing this name with the tapped id; for
        // example, id 12 gives a child named "12".
        titleButton.name = titleId.ToString(); //IDを名前にセット
        titleButton.transform.localScale = new Vector3(1, 1, 1); //元のサイズ100%にセット
        titleButton.transform.Find("Label").GetComponent<UILabel>().text = titleName;
        if (this.selectedTitleIdList.Contains(titleId))
        {
            titleButton.GetComponent<UISprite>().color = this.colorBlue;
            titleButton.transform.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
        }
        else
        {
            titleButton.GetComponent<UISprite>().color = this.colorWhite;
            titleButton.transform.Find("Label").GetComponent<UILabel>().color = this.colorBlue;
        }
        //ボタンにイベントを紐付ける
        EventDelegate delegates = new EventDelegate(this, "OnTapTitleButton");
        // The click passes this button's own id to OnTapTitleButton, which is bound by its method
        // name.
        delegates.parameters[0].value = titleId;
        titleButton.GetComponent<UIEventTrigger>().onClick.Add(delegates);
    }

    public void OnTapTitleButton(int titleId)
    {
        // Example: tapping id 3 while the list is empty takes the else branch for every child.
        // Only the child named "3" turns blue with white text and adds 3. A second tap turns it
        // white again and removes 3.
        foreach (Transform transform in this.titleUiGrid.GetChildList())
        {
            if (this.selectedTitleIdList.Contains(titleId))
            {
                //選択中だった場合はリストから削除、非選択状態に変更
                if (transform.gameObject.name == titleId.ToString())
                {
                    transform.GetComponent<UISprite>().color = this.colorWhite;
                    transform.Find("Label").GetComponent<UILabel>().color = this.colorBlue;
                    this.selectedTitleIdList.Remove(titleId);
                }
            }
            else
            {
                //非選択状態だった場合はリストに追加、選択状態に変更
                if (transform.gameObject.name == titleId.ToString())
                {
                    transform.GetComponent<UISprite>().color = this.colorBlue;
                    transform.Find("Label").GetComponent<UILabel>().color = this.colorWhite;
                    this.selectedTitleIdList.Add(titleId);
                }
            }
        }
    }

    public void OnDecideButton()
    {
        // The popup is looked up on each press, so a ProfileEditPopup must exist in the scene at
        // that moment.
        this.profileEditPopup = FindObjectOfType<ProfileEditPopup>();
        if (this.selectedTitleIdList != null && this.selectedTitleIdList.Count > 0)
        {
            // A non-empty selection goes to SortTitleIcon; an empty or null list closes the title
            // list and resets the icon.
            this.profileEditPopup.SortTitleIcon(this.selectedTitleIdList);
        }else{
            this.profileEditPopup.onCloseTitleList();
            this.profileEditPopup.SetIcon();
        }
    }
}
