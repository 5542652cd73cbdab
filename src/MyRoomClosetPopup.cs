/*
 * Runs a closet popup where the player picks a dress, comment packs, a background image and
 * background music for one character, and saves those choices to the server. ShowClosetPopup
 * stores the character id, wires the buttons, loads the closet lists through MyRoomClosetDao and
 * then opens a tab through ChangeTab. Each tab's grid is built once from its DTO list and cached
 * until the All/Own filter changes. Item clicks update the pending ids and names kept in fields.
 * The decide button turns those fields first into a confirmation message and then into parallel
 * type/id lists for the setting API.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class MyRoomClosetPopup : MonoBehaviour {
	/// <summary>
	/// Local position given to each cloned grid inside its cloned table.
	/// </summary>
	private readonly Vector3 GRID_POSITION = new Vector3(75, -90, 0);
	/// <summary>
	/// DEFAULT has two uses: StartCreateClosetContainer replaces it with the tab saved in
	/// SessionData, and ChangeTab treats it as the dress tab.
	/// </summary>
	public enum TAB {
		DEFAULT = 0, 
		DRESS_TAB = 1,
		COMMENT_PACK_TAB = 2,
		BACKGROUND_TAB = 3,
		BACKGROUNDMUSIC_TAB = 4
	};
	/// <summary>
	/// OWN hides items whose ReleaseFlag is 0 when a tab's grid is built; ALL shows every item.
	/// </summary>
	public enum FILTER {
		ALL = 0,
		OWN = 1,
	};
	/// <summary>
	/// Tab shown once the last transition finished; it is updated only at the end of ChangeTab, so
	/// it still names the old tab during the fade.
	/// </summary>
	private TAB nowSelectTab = TAB.DRESS_TAB;

	/// <summary>
	/// Tab bar positions under each of the four tabs; ChangeTab either snaps or tweens the bar to
	/// one of them.
	/// </summary>
	private readonly Vector3 tabTweenPositionDress = new Vector3(-162,-18,0);
	private readonly Vector3 tabTweenPositionCommentPack = new Vector3(-55,-18,0);
	private readonly Vector3 tabTweenPositionBackGround = new Vector3(55,-18,0);
	private readonly Vector3 tabTweenPositionBackGroundMusic = new Vector3(162,-18,0);
	/// <summary>
	/// True for the first ChangeTab and again after each filter change; it makes ChangeTab accept
	/// the current tab again and skip the fade-out of the old container.
	/// </summary>
	private bool isShowPopupFirst = true;
	private const int FLAG_ON = 1;
	private const int FLAG_OFF = 0;
	private Transform mClosetScroll = null;
	private UIPanel mClosetScrollPanel = null;
	private UIScrollView mClosetScrollView = null;
	private UILabel pointLabel = null;
	private UILabel heartLabel = null;
	private UILabel possessionNumberLabel = null;
	private GameObject mDressTab = null;
	private GameObject mCommentPackTab = null;
	private GameObject mBackGroundTab = null;
	private GameObject mBackGroundMusicTab = null;
	private UILabel mDressTabLabel = null;
	private UILabel mCommentPackTabLabel = null;
	private UILabel mBackGroundTabLabel = null;
	private UILabel mBackGroundMusicTabLabel = null;
	private GameObject mDressContainer = null;
	private GameObject mCommentPackContainer = null;
	private GameObject mBackGroundContainer = null;
	private GameObject mBackGroundMusicContainer = null;
	private TweenColor mDressTabTweenColor = null;
	private TweenColor mCommentPackTabTweenColor = null;
	private TweenColor mBackGroundTabTweenColor = null;
	private TweenColor mBackGroundMusicTabTweenColor = null;
	/// <summary>
	/// Per-tab build cache: CreateClosetTabContainer returns early while a flag is set.
	/// onDecideButton sends only tabs whose flag is set, and a filter change clears all four.
	/// </summary>
	private bool isCreatedDressTab = false;
	private bool isCreatedCommentPackTab = false;
	private bool isCreatedBackgroundTab = false;
	private bool isCreatedBackGroundMusicTab = false;

	/// <summary>
	/// Comment packs allow several picks, so their ids are kept in a list; the other three kinds
	/// hold a single id in the int fields below.
	/// </summary>
	private List<int> nowSelectItemCommentPack = new List<int>();
	/// <summary>
	/// Names collected for the confirmation message; each text ends in a newline, and removals
	/// carry the MyRoomClosetPopupRemoveItem suffix.
	/// </summary>
	private string nowSelectItemDressName = "";
	private List<string> nowSelectItemCommentPackName = new List<string>();
	private string nowSelectItemBgImageName = "";
	private string nowSelectItemBgmName = "";

	private Transform allButtonTransform = null;
	private Transform ownButtonTransform = null;
	private UIEventTrigger allButtonEvent = null;
	private UIEventTrigger ownButtonEvent = null;
	/// <summary>
	/// isFilterChanging blocks further filter clicks until ChangeTab has finished rebuilding the
	/// current tab.
	/// </summary>
	private FILTER nowFilterButton = FILTER.ALL;
	private bool isFilterChanging = false;

	private GameObject mDecideButton = null;
	private Transform tabBar = null;
	private TweenPosition tabBarTween = null;
	/// <summary>
	/// Tab whose items are being built; ChangeTab sets it before any item is created, and
	/// CreateClosetItem reads it to pick the selection field and the info/exchange tab argument.
	/// </summary>
	private TAB nowCreateTab = TAB.DEFAULT;
	private bool nowCreating = false;
	/// <summary>
	/// Set while ChangeTab runs its fades; tab clicks that arrive meanwhile are dropped.
	/// </summary>
	private bool isChanging = false;

	/// <summary>
	/// Item type codes sent to the setting API in setting_type and used as keys for the per-tab
	/// flags and counters.
	/// </summary>
	public const int CLOSET_ITEM_TYPE_DRESS = 1;
	public const int CLOSET_ITEM_TYPE_COMMENT = 2;
	public const int CLOSET_ITEM_TYPE_BG = 3;
	public const int CLOSET_ITEM_TYPE_BGM = 4;

	/// <summary>
	/// Selected ids for the single-choice kinds; 0 means no selection, and onDecideButton skips a 0
	/// for dress and background.
	/// </summary>
	private int nowSelectItemDress = 0;
	private int nowSelectItemBgImage = 0;
	private int nowSelectItemBgm = 0;

	private int closetCharaId = 0;

	/// <summary>
	/// Caches every child object by path. A missing path in the prefab makes Find return null and
	/// the chained call throws here.
	/// </summary>
	private void Awake() {
		mClosetScroll = this.transform.Find("ScrollPanel");
		mClosetScrollPanel = mClosetScroll.GetComponent<UIPanel>();
		mClosetScrollView = mClosetScroll.GetComponent<UIScrollView>();

		this.transform.Find("Header/Label").GetComponent<UILabel>().text = Message.ClosetPopupHeaderLabel;
		this.pointLabel = this.transform.Find("PointInfo/PointIcon/PointLabel").gameObject.GetComponent<UILabel>();
		this.heartLabel = this.transform.Find("PointInfo/HeartIcon/HeartLabel").gameObject.GetComponent<UILabel>();
		this.possessionNumberLabel = this.transform.Find("PossessionNumber").GetComponent<UILabel>();
		
		mDressTab = this.transform.Find("TabPanel/DressTab").gameObject;
		mCommentPackTab = this.transform.Find("TabPanel/CommentPackTab").gameObject;
		mBackGroundTab = this.transform.Find("TabPanel/BackGroundTab").gameObject;
		mBackGroundMusicTab = this.transform.Find("TabPanel/BackGroundMusicTab").gameObject;

		mDressTabLabel = mDressTab.GetComponent<UILabel>();
		mCommentPackTabLabel = mCommentPackTab.GetComponent<UILabel>();
		mBackGroundTabLabel = mBackGroundTab.GetComponent<UILabel>();
		mBackGroundMusicTabLabel = mBackGroundMusicTab.GetComponent<UILabel>();

		mDressContainer = this.transform.Find("ScrollPanel/DressContainer").gameObject;
		mCommentPackContainer = this.transform.Find("ScrollPanel/CommentPackContainer").gameObject;
		mBackGroundContainer = this.transform.Find("ScrollPanel/BackGroundContainer").gameObject;
		mBackGroundMusicContainer = this.transform.Find("ScrollPanel/BackGroundMusicContainer").gameObject;

		mDressTabTweenColor = this.transform.Find("TabPanel/DressTab").GetComponent<TweenColor>();
		mCommentPackTabTweenColor = this.transform.Find("TabPanel/CommentPackTab").GetComponent<TweenColor>();
		mBackGroundTabTweenColor = this.transform.Find("TabPanel/BackGroundTab").GetComponent<TweenColor>();
		mBackGroundMusicTabTweenColor = this.transform.Find("TabPanel/BackGroundMusicTab").GetComponent<TweenColor>();

		this.tabBar = this.transform.Find("TabPanel/TabBar");

		allButtonTransform = this.transform.Find("FilterButtonPanel/AllButton");
		ownButtonTransform = this.transform.Find("FilterButtonPanel/OwnButton");
		allButtonEvent = allButtonTransform.GetComponent<UIEventTrigger>();
		ownButtonEvent = ownButtonTransform.GetComponent<UIEventTrigger>();

		allButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.ClosetPopupItemAll;
		ownButtonTransform.Find("Label").GetComponent<UILabel>().text = Message.ClosetPopupItemGet;

		mDecideButton = this.transform.Find("SettingButton/Button").gameObject;
	}

	private void Start() {
	}

	/// <summary>
	/// A non-zero charaId is stored in SessionData. With 0, the id saved earlier is used, which
	/// OnCloseButton resets to 0.
	/// </summary>
	public void ShowClosetPopup(int charaId = 0, TAB closetTab = TAB.DEFAULT) {
		if (charaId != 0) {
			SessionData.Set<int>(SessionDataKey.MYROOM_CLOSET_CHARA_ID, charaId);
			closetCharaId = charaId;
		} else {
			closetCharaId = SessionData.Get<int>(SessionDataKey.MYROOM_CLOSET_CHARA_ID);
		}

		nowSelectTab = closetTab;

		StartCoroutine(StartTask());
	}

	/// <summary>
	/// Order matters: labels and click handlers come first, then the DAO is cleared and refilled
	/// for this character, and only after the request has finished are the tab containers built
	/// from its lists.
	/// </summary>
	private IEnumerator StartTask() {
		SetBasicInfomation();
		SetBasicAction();

		MyRoomClosetDao.Reset();

		Dictionary<string, object> requestCondition = new Dictionary<string, object>();

		requestCondition.Add("chara_id", closetCharaId);

		yield return StartCoroutine(MyRoomClosetDao.Using(requestCondition));

		StartCoroutine(StartCreateClosetContainer());
		yield break;
	}

	private void SetBasicInfomation() {
		pointLabel.text = string.Format(Message.LoveCharaClosetPopupPointText, UserDao.TotalPoint.ToString());
		heartLabel.text = string.Format(Message.LoveCharaClosetPopupHeartText, UserDao.Heart.ToString());
		mDressTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupDressTab;
		mCommentPackTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupCommentPackTab;
		mBackGroundTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupBackGroundTab;
		mBackGroundMusicTab.transform.GetComponent<UILabel>().text = Message.ClosetPopupBackGroundMusicTab;
		mDecideButton.transform.Find("Label").gameObject.GetComponent<UILabel>().text = Message.ClosetPopupDecideButton;
	}

	private void SetBasicAction() {
		EventDelegate eD = new EventDelegate(this, "OnDressTab");
		mDressTab.GetComponent<UIEventTrigger>().onClick.Add(eD);
		eD = new EventDelegate(this, "OnCommentPackTab");
		mCommentPackTab.GetComponent<UIEventTrigger>().onClick.Add(eD);
		eD = new EventDelegate(this, "OnBackGroundTab");
		mBackGroundTab.GetComponent<UIEventTrigger>().onClick.Add(eD);
		eD = new EventDelegate(this, "OnBackGroundMusicTab");
		mBackGroundMusicTab.GetComponent<UIEventTrigger>().onClick.Add(eD);

		SetFilterButtonEvent();

		EventDelegate eventDelegate = new EventDelegate(this, "onComfirmPopup");
		mDecideButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
	}

	private void SetFilterButtonEvent() {
		EventDelegate eventDelegate = new EventDelegate(this, "OnAllButton");
		allButtonEvent.onClick.Add(eventDelegate);
		eventDelegate = new EventDelegate(this, "OnOwnButton");
		ownButtonEvent.onClick.Add(eventDelegate);
	}
	/// <summary>
	/// Resolves DEFAULT to the tab saved in SessionData (dress if none is saved) and hands it to
	/// ChangeTab.
	/// </summary>
	private IEnumerator StartCreateClosetContainer() {
		this.nowCreating = false;

		if (nowCreating) {
			yield return null;
		}

		if(nowSelectTab == TAB.DEFAULT) {
			nowSelectTab = SessionData.Get<TAB>(SessionDataKey.MYROOM_CLOSET_SELECT_TAB, TAB.DRESS_TAB);
		}

		StartCoroutine(ChangeTab(nowSelectTab));

		this.nowCreating = true;

		yield return null;
	}

	/// <summary>
	/// Builds one tab's grid from its DTO list by cloning the TableBase, GridBase and ItemBase
	/// templates inside baseContainer. Any earlier "Table" clone is destroyed first, so a rebuild
	/// after a filter change does not stack grids.
	/// </summary>
	private void CreateClosetTabContainer(int closetType, IList<ClosetItemDto> mDtoList,GameObject baseContainer) {
		bool alreadyCreateFlag = false;
		switch (closetType) {
			case CLOSET_ITEM_TYPE_DRESS: alreadyCreateFlag = this.isCreatedDressTab; break;
			case CLOSET_ITEM_TYPE_COMMENT: alreadyCreateFlag = this.isCreatedCommentPackTab; break;
			case CLOSET_ITEM_TYPE_BG: alreadyCreateFlag = this.isCreatedBackgroundTab; break;
			case CLOSET_ITEM_TYPE_BGM: alreadyCreateFlag = this.isCreatedBackGroundMusicTab; break;
		}

		// A built tab is reused as it is: its container is only hidden when another tab is shown.
		if (alreadyCreateFlag)
			return;

		if(baseContainer.transform.Find("Table") != null) {
			Destroy(baseContainer.transform.Find("Table").gameObject);
		}

		var tableBase = baseContainer.transform.Find("TableBase");
		tableBase.gameObject.SetActive(true);
		var clone = Instantiate(tableBase, baseContainer.transform);
		clone.name = "Table";

		var gridBase = baseContainer.transform.Find("GridBase");
		gridBase.gameObject.SetActive(true);
		var grid = Instantiate(gridBase, clone);

		grid.localScale = new Vector3(1, 1, 1);
		grid.localPosition = GRID_POSITION;
		grid.name = "Grid";

		var singleItemContainer = baseContainer.transform.Find("ItemBase").gameObject;
		singleItemContainer.transform.Find("NoLabel/Label").GetComponent<UILabel>().text = Message.MyRoomClosetPopupNoAcquired;
		// The template is activated only while it is being cloned, so the copies come out active;
		// it is hidden again after the loop.
		singleItemContainer.SetActive(true);

		// itemindex counts every DTO, skipped ones included, so each cell's name stays the item's
		// position in the full list, which OnSelectItem uses as its index. itemAllIndex counts
		// only the cells created.
		int itemindex = 0;

		int itemAllIndex = 0;

		foreach (ClosetItemDto x in mDtoList) {
			if (this.nowFilterButton == FILTER.OWN && x.ReleaseFlag == 0) {
				itemindex++;
				continue;
			}

			var tmp = Instantiate(singleItemContainer, grid);

			CreateClosetItem(tmp, x, itemindex);

			itemindex++;

			itemAllIndex++;
		}
		singleItemContainer.SetActive(false);

		var dummySprite = mClosetScroll.Find("DummySprite").gameObject;

		// Pads the last row with blank cells to a multiple of three. For example, 7 items give 7 %
		// 3 = 1, so 3 - 1 = 2 blanks are added, making 9 cells.
		if(itemAllIndex % 3 != 0) {
			for(var i = 0; i < (3 - itemAllIndex % 3); i++) {
				var tmp = Instantiate(dummySprite, grid);
				tmp.SetActive(true);
			}
		}

		// The grid is laid out before the table so that the table measures the grid at its final
		// size.
		grid.GetComponent<UIGrid>().Reposition();
		clone.GetComponent<UITable>().Reposition();

		switch (closetType) {
			case CLOSET_ITEM_TYPE_DRESS: this.isCreatedDressTab = true; break;
			case CLOSET_ITEM_TYPE_COMMENT: this.isCreatedCommentPackTab = true; break;
			case CLOSET_ITEM_TYPE_BG: this.isCreatedBackgroundTab = true; break;
			case CLOSET_ITEM_TYPE_BGM: this.isCreatedBackGroundMusicTab = true; break;
		}
	}

	/// <summary>
	/// Sets up one cell. A released item becomes selectable. A locked item either opens the
	/// exchange popup or shows a greyed "no price" label. The thumbnail, badges, score and name are
	/// then filled in, and an item whose ActiveFlag is 1 starts out selected.
	/// </summary>
	private void CreateClosetItem(GameObject createObject, ClosetItemDto createItemData, int index) {
		string thumbnail = "";
			
			thumbnail = createItemData.ImageFilePath;
		
		// Zero-padded index as the cell name; for example, 12 becomes "00012", and Convert.ToInt32
		// turns it back into 12 in OnSelectItem.
		createObject.name = index.ToString("00000");

		if (createItemData.ReleaseFlag == 1) {
			createObject.transform.Find("NoLabel").gameObject.SetActive(false);
			EventDelegate eventDelegate = new EventDelegate(this, "OnSelectItem");
			eventDelegate.parameters[0].value = createObject;

			createObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		} else {
			createObject.transform.Find("NoLabel").gameObject.SetActive(true);

			if(createItemData.ExchangeFlag == 1) {
				createObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text = createItemData.Point.ToString();
				// Parameter values are assigned by position, so their order must match
				// OpenExchangePopup's signature: point, item id, name, thumbnail, tab, bundle.
				EventDelegate eventDelegate = new EventDelegate(this, "OpenExchangePopup");
				eventDelegate.parameters[0].value = createItemData.Point;
				eventDelegate.parameters[1].value = createItemData.ExchangeGetItemId;
				eventDelegate.parameters[2].value = createItemData.Name;
				eventDelegate.parameters[3].value = thumbnail;
				eventDelegate.parameters[4].value = this.nowCreateTab;
				eventDelegate.parameters[5].value = createItemData.BundleId;
				createObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
			} else {
				createObject.transform.Find("NoLabel/Price/Label").gameObject.GetComponent<UILabel>().text = Message.ShopPriceNo;
				createObject.transform.Find("NoLabel/Price").gameObject.GetComponent<UISprite>().color = Color.gray;
			}
		}

		// The image loads lazily. When it arrives, the loading marker is hidden and the texture
		// starts at alpha 0 so that its TweenAlpha fades it in.
		if (thumbnail != "") {
			var lazyLoadTexture = createObject.AddComponent<LazyLoadTexture>();

			lazyLoadTexture.SetUrl(thumbnail, (Texture2D texture) => {
				createObject.transform.Find("Loading").gameObject.SetActive(false);
				var texture1 = createObject.transform.Find("Texture").GetComponent<UITexture>();
				texture1.mainTexture = texture;
				texture1.alpha = 0.0f;
				var tweenA = createObject.transform.Find("Texture").GetComponent<TweenAlpha>();
				tweenA.enabled = true;
			});
		}

		var newIcon = createObject.transform.Find("NewIcon").gameObject;
		if (createItemData.NewFlag == 1) {
			newIcon.SetActive(true);
		}
		else {
			// Items not flagged as new lose the NewIcon object instead of only hiding it.
			Destroy(newIcon);
		}

		var infoIcon = createObject.transform.Find("InfoIcon").gameObject;
		if (createItemData.InfoFlag == 1) {
			EventDelegate infoEventDelegate = new EventDelegate(this, "OnItemInfoIcon");
			infoEventDelegate.parameters[0].value = this.nowCreateTab;
			infoEventDelegate.parameters[1].value = createItemData;
			infoIcon.GetComponent<UIEventTrigger>().onClick.Add(infoEventDelegate);
			infoIcon.SetActive(true);
		} else {
			infoIcon.SetActive(false);
		}

		createObject.transform.Find("Score/Label").gameObject.GetComponent<UILabel>().text = string.Format(Message.MyRoomClosetPopupScoreNum, createItemData.Score.ToString());
		// A score of 0 hides the score badge even though its text was already set.
		if (createItemData.Score == 0) {
			createObject.transform.Find("Score").gameObject.SetActive(false);
		}
		else {
			createObject.transform.Find("Score").gameObject.SetActive(true);
		}

		createObject.transform.Find("ItemName").gameObject.GetComponent<UILabel>().text = createItemData.Name;

		if (nowCreateTab == TAB.COMMENT_PACK_TAB) {
			if (createItemData.VoicePackFlag == 1)
				createObject.transform.Find("VoiceIcon").gameObject.SetActive(true);
		}

		// The item already equipped is framed and its id seeds the selection field for this tab.
		// This is why a filter change clears the comment pack list before the rebuild adds the ids
		// back.
		if (createItemData.ActiveFlag == 1) {
			SwitchSelectIcon(createObject, true);
			if (newIcon != null) {
				newIcon.SetActive(false);
			}

			switch (nowCreateTab) {
				case TAB.DRESS_TAB: nowSelectItemDress = createItemData.Id; break;
				case TAB.COMMENT_PACK_TAB: nowSelectItemCommentPack.Add(createItemData.Id); break;
				case TAB.BACKGROUND_TAB: nowSelectItemBgImage = createItemData.Id; break;
				case TAB.BACKGROUNDMUSIC_TAB: nowSelectItemBgm = createItemData.Id; break;
			}
		}
	}

	/// <summary>
	/// On the background music tab, the detail popup always gets releaseFlag 1, with exchangeFlag
	/// true when the item is still locked. Other tabs pass the DTO's own ReleaseFlag with
	/// exchangeFlag false.
	/// </summary>
	public void OnItemInfoIcon(TAB closetType, ClosetItemDto createItemData) {
		int itemId = createItemData.GetItemId;
		bool exchangeFlag = false;
		int releaseFlag = createItemData.ReleaseFlag;
		if (closetType == TAB.BACKGROUNDMUSIC_TAB) {
			exchangeFlag = createItemData.ReleaseFlag == 0 ? true : false;
			releaseFlag = 1;
		}
		var popupObject = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"), null);
		var script = popupObject.GetComponent<GachaItemDetailPopup>();
		script.ShowItemDetailPopupTask(itemId, releaseFlag, exchangeFlag, MyRoomDao.Bgm);
	}

	/// <summary>
	/// Updates the pending selection for the clicked cell and then its frames. Every branch reads
	/// the Frame state before SwitchSelectIcon flips it, so an active Frame means "selected before
	/// this click".
	/// </summary>
	public void OnSelectItem(GameObject onItem) {
		int index = Convert.ToInt32(onItem.name);
		ClosetItemDto clothDto;

		switch (nowSelectTab) {
			case TAB.DRESS_TAB:
				clothDto = MyRoomClosetDao.DressList[index];
				this.nowSelectItemDress = clothDto.Id;
				// A name is recorded only when the pick differs from the equipped item; choosing
				// the equipped one again clears the name, so nothing about it is listed in the
				// confirmation.
				this.nowSelectItemDressName = clothDto.ActiveFlag == 0 ? clothDto.Name + "\n" : "";
				break;
			case TAB.COMMENT_PACK_TAB:
				clothDto = MyRoomClosetDao.CommentPackList[index];
				// Comment packs toggle. Deselecting an equipped pack adds a "name + remove suffix"
				// note, while deselecting an unequipped pack withdraws its earlier name. Selecting
				// works the other way round, so clicking twice leaves both lists as they were.
				if (onItem.transform.Find("Frame").gameObject.activeSelf) {
					this.nowSelectItemCommentPack.Remove(clothDto.Id);
					if (clothDto.ActiveFlag == 1) {
						this.nowSelectItemCommentPackName.Add(clothDto.Name + Message.MyRoomClosetPopupRemoveItem);
					}
					else {
						this.nowSelectItemCommentPackName.Remove(clothDto.Name);
					}
				}
				else {
					this.nowSelectItemCommentPack.Add(clothDto.Id);
					if (clothDto.ActiveFlag == 1) {
						this.nowSelectItemCommentPackName.Remove(clothDto.Name + Message.MyRoomClosetPopupRemoveItem);
					}
					else {
						this.nowSelectItemCommentPackName.Add(clothDto.Name);
					}
				}
				break;
			case TAB.BACKGROUND_TAB:
				clothDto = MyRoomClosetDao.BgImageList[index];
				this.nowSelectItemBgImage = clothDto.Id;
				this.nowSelectItemBgImageName = clothDto.ActiveFlag == 0 ? clothDto.Name + "\n" : "";
				break;
			case TAB.BACKGROUNDMUSIC_TAB:
				clothDto = MyRoomClosetDao.BgmList[index];
				// Music can be cleared: deselecting sets the id to 0, and the removal note appears
				// only when the cleared track is the one equipped.
				if (onItem.transform.Find("Frame").gameObject.activeSelf) {
					this.nowSelectItemBgm = 0;
					this.nowSelectItemBgmName = clothDto.ActiveFlag == 0 ? "" : clothDto.Name + Message.MyRoomClosetPopupRemoveItem + "\n";
				}
				else {
					this.nowSelectItemBgm = clothDto.Id;
					this.nowSelectItemBgmName = clothDto.ActiveFlag == 0 ? clothDto.Name + "\n" : "";
				}
				break;
		}

		// Comment packs flip only the clicked cell's frame, leaving other picks alone.
		if (nowSelectTab == TAB.COMMENT_PACK_TAB) {
			if (onItem.transform.Find("Frame").gameObject.activeSelf) {
				SwitchSelectIcon(onItem, false);
			}
			else {
				SwitchSelectIcon(onItem, true);
			}
			return;
		}

		if (nowSelectTab != TAB.COMMENT_PACK_TAB) {
			// Single-choice tabs walk every cell in the grid, skip children that have no Frame,
			// frame the clicked cell and unframe the rest. On the music tab the clicked cell
			// toggles instead, so a second click leaves nothing framed.
			foreach (Transform container in onItem.transform.parent) {
				if (container.Find("Frame") == null) {
					continue;
				}
				if (container.name == onItem.name) {
					if(nowSelectTab != TAB.BACKGROUNDMUSIC_TAB) {
						SwitchSelectIcon(container.gameObject, true);
					} else {
						SwitchSelectIcon(container.gameObject, !container.Find("Frame").gameObject.activeSelf);
					}
				}
				else {
					SwitchSelectIcon(container.gameObject, false);
				}
			}
		}
	}

	/// <summary>
	/// Frame and NewIcon are kept opposite, so a selected item never shows the new badge.
	/// </summary>
	private void SwitchSelectIcon(GameObject item, bool selectFlag) {
		item.transform.Find("Frame").gameObject.SetActive(selectFlag);
		if(item.transform.Find("NewIcon") != null) {
			item.transform.Find("NewIcon").gameObject.SetActive(!selectFlag);
		}
	}

	public void OpenExchangePopup(int point, int exchangeGetItemId, string itemName, string thumbnail, TAB tab, int bundle) {
		// Sets a session flag before the exchange popup opens; the flag is not read in this class.
		SessionData.Set<bool>(SessionDataKey.MYROOM_CLOSET_OPEN_FLAG, true);
		var popup = Resources.Load<GameObject>("Prefabs/Popup/MyRoom/MyRoomExchangePopup");
		var popupObject = CommonPopupManager.ShowPopup(popup, null);
		var script = popupObject.GetComponent<MyRoomExchangePopup>();
		script.ShowMyRoomClosetExchangePopup(point, exchangeGetItemId, itemName, thumbnail, tab, bundle);
	}

	public void OnDressTab() {
		StartCoroutine(ChangeTab(TAB.DRESS_TAB));
	}
	public void OnCommentPackTab() {
		StartCoroutine(ChangeTab(TAB.COMMENT_PACK_TAB));
	}
	public void OnBackGroundTab() {
		StartCoroutine(ChangeTab(TAB.BACKGROUND_TAB));
	}
	public void OnBackGroundMusicTab() {
		StartCoroutine(ChangeTab(TAB.BACKGROUNDMUSIC_TAB));
	}

	/// <summary>
	/// Switches the visible tab, building its grid first if the cache flag is unset. On the first
	/// show, or right after a filter change, the tab bar snaps into place and only the new
	/// container fades in. Otherwise the bar tweens, the old tab's colour reverses and its
	/// container fades out and is hidden. The scroll view is reset to the top, and then the new
	/// container fades in.
	/// </summary>
	private IEnumerator ChangeTab(TAB nextTab) {
		if (this.isChanging) {
			yield break;
		}

		// Reopening the current tab is ignored except on a first show, which lets
		// OnFilterTabContents rebuild the tab already shown.
		if (!isShowPopupFirst && this.nowSelectTab == nextTab) {
			yield break;
		}

		this.nowCreateTab = nextTab;

		this.isChanging = true;

		GameObject nextContainer = null;
		UILabel nextLabel = null;
		Vector3 tweenPos = Vector3.zero;
		int nextItemType = CLOSET_ITEM_TYPE_DRESS;

		if (nextTab == TAB.DRESS_TAB || nextTab == TAB.DEFAULT) {
			nextContainer = mDressContainer;
			nextLabel = mDressTabLabel;
			tweenPos = tabTweenPositionDress;
			var dtoList = MyRoomClosetDao.DressList;
			CreateClosetTabContainer(CLOSET_ITEM_TYPE_DRESS, dtoList, mDressContainer);
			mDressTabTweenColor.PlayForward();
			nextItemType = CLOSET_ITEM_TYPE_DRESS;
		}
		else if (nextTab == TAB.COMMENT_PACK_TAB) {
			nextContainer = mCommentPackContainer;
			nextLabel = mCommentPackTabLabel;
			tweenPos = tabTweenPositionCommentPack;
			var dtoList = MyRoomClosetDao.CommentPackList;
			CreateClosetTabContainer(CLOSET_ITEM_TYPE_COMMENT, dtoList, mCommentPackContainer);
			mCommentPackTabTweenColor.PlayForward();
			nextItemType = CLOSET_ITEM_TYPE_COMMENT;
		}
		else if (nextTab == TAB.BACKGROUND_TAB) {
			nextContainer = mBackGroundContainer;
			nextLabel = mBackGroundTabLabel;
			tweenPos = tabTweenPositionBackGround;
			var dtoList = MyRoomClosetDao.BgImageList;
			CreateClosetTabContainer(CLOSET_ITEM_TYPE_BG, dtoList, mBackGroundContainer);
			mBackGroundTabTweenColor.PlayForward();
			nextItemType = CLOSET_ITEM_TYPE_BG;
		}
		else if (nextTab == TAB.BACKGROUNDMUSIC_TAB) {
			nextContainer = mBackGroundMusicContainer;
			nextLabel = mBackGroundMusicTabLabel;
			tweenPos = tabTweenPositionBackGroundMusic;
			var dtoList = MyRoomClosetDao.BgmList;
			CreateClosetTabContainer(CLOSET_ITEM_TYPE_BGM, dtoList, mBackGroundMusicContainer);
			mBackGroundMusicTabTweenColor.PlayForward();
			nextItemType = CLOSET_ITEM_TYPE_BGM;
		}

		// The previous tab's container is not faded here; on a filter change it is the same
		// container, rebuilt in place.
		if (this.isShowPopupFirst) {
			tabBar.localPosition = tweenPos;
			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			TweenAlpha tweenC_n = nextContainer.GetComponent<TweenAlpha>();
			tweenC_n.from = 0;
			tweenC_n.to = 1;
			tweenC_n.ResetToBeginning();
			tweenC_n.PlayForward();
			yield return new WaitForSeconds(tweenC_n.duration);
		} else {

			tabBar.GetComponent<TweenPosition>().from = tabBar.localPosition;
			tabBar.GetComponent<TweenPosition>().to = tweenPos;
			tabBar.GetComponent<TweenPosition>().ResetToBeginning();
			tabBar.GetComponent<TweenPosition>().PlayForward();

			GameObject nowContainer = null;
			if (nowSelectTab == TAB.DRESS_TAB) {
				nowContainer = mDressContainer;
				mDressTabTweenColor.PlayReverse();
			}
			else if (nowSelectTab == TAB.COMMENT_PACK_TAB) {
				nowContainer = mCommentPackContainer;
				mCommentPackTabTweenColor.PlayReverse();
			}
			else if (nowSelectTab == TAB.BACKGROUND_TAB) {
				nowContainer = mBackGroundContainer;
				mBackGroundTabTweenColor.PlayReverse();
			}
			else if (nowSelectTab == TAB.BACKGROUNDMUSIC_TAB) {
				nowContainer = mBackGroundMusicContainer;
				mBackGroundMusicTabTweenColor.PlayReverse();
			}

			TweenAlpha tweenC_n = nowContainer.GetComponent<TweenAlpha>();
			tweenC_n.from = 1;
			tweenC_n.to = 0;
			tweenC_n.ResetToBeginning();
			tweenC_n.PlayForward();
			yield return new WaitForSeconds(tweenC_n.duration);

			//Removeしない
			nowContainer.SetActive(false);

			// Stops any spring motion and moves the scroll back to y = 0 with a zero clip offset,
			// so the new list starts at its top.
			mClosetScrollView.DisableSpring();
			mClosetScroll.localPosition = new Vector3(mClosetScroll.localPosition.x, 0, mClosetScroll.localPosition.z);
			mClosetScrollPanel.clipOffset = Vector2.zero;

			nextContainer.GetComponent<UIWidget>().alpha = 0f;
			nextContainer.SetActive(true);
			TweenAlpha tweenC_next = nextContainer.GetComponent<TweenAlpha>();
			tweenC_next.from = 0;
			tweenC_next.to = 1;
			tweenC_next.ResetToBeginning();
			tweenC_next.PlayForward();
			yield return new WaitForSeconds(tweenC_next.duration);
		}

		// The new tab is committed and saved to SessionData only after the fades. Both busy flags
		// are cleared here, which ends the filter-change guard as well.
		this.nowSelectTab = nextTab;
		SessionData.Set<TAB>(SessionDataKey.MYROOM_CLOSET_SELECT_TAB, nowSelectTab);

		this.isChanging = false;

		this.isFilterChanging = false;

		this.isShowPopupFirst = false;

		setItemCounter(nextItemType);
	}

	/// <summary>
	/// Writes "released of total" for the given item type using the DAO counters; an unknown type
	/// leaves both counts at 0.
	/// </summary>
	private void setItemCounter(int itemType) {
		int allCount = 0;
		int releaseCount = 0;
		switch (itemType) {
			case CLOSET_ITEM_TYPE_DRESS:
				allCount = MyRoomClosetDao.DressAllCount;
				releaseCount = MyRoomClosetDao.DressReleaseCount;
				break;
			case CLOSET_ITEM_TYPE_COMMENT:
				allCount = MyRoomClosetDao.CommentPackAllCount;
				releaseCount = MyRoomClosetDao.CommentPackReleaseCount;
				break;
			case CLOSET_ITEM_TYPE_BG:
				allCount = MyRoomClosetDao.BgImageAllCount;
				releaseCount = MyRoomClosetDao.BgImageReleaseCount;
				break;
			case CLOSET_ITEM_TYPE_BGM:
				allCount = MyRoomClosetDao.BgmAllCount;
				releaseCount = MyRoomClosetDao.BgmReleaseCount;
				break;
		}

		possessionNumberLabel.text = string.Format(Message.ClosetPopupItemCounter, releaseCount, allCount);
	}

	/// <summary>
	/// Both buttons first get the base colour; the chosen filter then gets the "on" sprite and
	/// white label text, and the other gets the "off" sprite and the base colour.
	/// </summary>
	private void SetFilterButton(FILTER filterButton) {
		var baceButtonColor = GetColor("#CE5296FF");
		var selectButtonColor = GetColor("#FFFFFF");
		allButtonTransform.GetComponent<UISprite>().color = baceButtonColor;
		ownButtonTransform.GetComponent<UISprite>().color = baceButtonColor;
		switch (filterButton) {
			case FILTER.ALL:
				allButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
				ownButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_off2";
				allButtonTransform.Find("Label").GetComponent<UILabel>().color = selectButtonColor;
				allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = selectButtonColor;
				ownButtonTransform.Find("Label").GetComponent<UILabel>().color = baceButtonColor;
				ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = baceButtonColor;
				break;
			case FILTER.OWN:
				allButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_off1";
				ownButtonTransform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
				allButtonTransform.Find("Label").GetComponent<UILabel>().color = baceButtonColor;
				allButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = baceButtonColor;
				ownButtonTransform.Find("Label").GetComponent<UILabel>().color = selectButtonColor;
				ownButtonTransform.Find("Label").GetComponent<UILabel>().effectColor = selectButtonColor;
				break;
		}
	}

	public void OnAllButton() {
		OnFilterTabContents(FILTER.ALL);
	}

	public void OnOwnButton() {
		OnFilterTabContents(FILTER.OWN);
	}
	/// <summary>
	/// Ignores a click on the filter already active and clicks during a rebuild. Otherwise it
	/// resets the scroll, marks every tab unbuilt, clears all pending picks and rebuilds the
	/// current tab with the new filter. The other tabs rebuild when they are next opened.
	/// </summary>
	private void OnFilterTabContents(FILTER filterType) {
		if(nowFilterButton == filterType) {
			return;
		}

		if (isFilterChanging) {
			return;
		}

		this.isFilterChanging = true;

		mClosetScrollView.DisableSpring();
		mClosetScroll.localPosition = new Vector3(mClosetScroll.localPosition.x, 0, mClosetScroll.localPosition.z);
		mClosetScrollPanel.clipOffset = Vector2.zero;

		this.nowFilterButton = filterType;
		SetFilterButton(filterType);

		this.isCreatedDressTab = false;
		this.isCreatedCommentPackTab = false;
		this.isCreatedBackgroundTab = false;
		this.isCreatedBackGroundMusicTab = false;
		this.isShowPopupFirst = true;
		// Resets the names listed in the confirmation message and the picked comment packs, which
		// the rebuild adds back from ActiveFlag.
		nowSelectItemDressName = "";
		nowSelectItemCommentPackName = new List<string>();
		nowSelectItemBgImageName = "";
		nowSelectItemBgmName = "";
		nowSelectItemCommentPack = new List<int>();

		StartCoroutine(ChangeTab(nowSelectTab));
	}

	/// <summary>
	/// Joins the pending names, each ending in a newline, into the confirmation text. An empty
	/// result shows the "no change" message instead of asking to confirm.
	/// </summary>
	private void onComfirmPopup() {
		var modelName = "";
		if(nowSelectItemDressName != "") {
			modelName += nowSelectItemDressName;
		}
		if(nowSelectItemCommentPackName.Count > 0) {
			foreach(string itemName in nowSelectItemCommentPackName) {
				modelName += itemName + "\n";
			}
		}
		if(nowSelectItemBgImageName != "") {
			modelName += nowSelectItemBgImageName;
		}
		if(nowSelectItemBgmName != "") {
			modelName += nowSelectItemBgmName;
		}

		if (modelName != "") {
			MessagePopup.Format messageFormat = new MessagePopup.Format();
			// Yes sends the settings and then closes the confirmation popup.
			messageFormat.SetButton(Message.Yes, () => { onDecideButton(); CommonPopupManager.ClosePopup(); });
			CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.MyRoomClosetPopupChangeItem, modelName),null, 20, messageFormat, true, false, "[0e1438]");
		} else {
			CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomClosetPopupNoChangeItem, null, 20, null, false, false, "[0e1438]");
		}
	}

	/// <summary>
	/// Builds parallel type and id lists from tabs built since the last filter change. Dress and
	/// background are sent only with a non-zero id. Comment packs send one entry per pick, or a
	/// single 0 when none are picked. Music is always sent, with 0 when cleared. For example, dress
	/// 5, packs 2 and 7 and cleared music give types [1,2,2,4] and ids [5,2,7,0].
	/// </summary>
	private void onDecideButton() {
		var typeList = new List<int>();
		var idList = new List<int>();

		if (this.isCreatedDressTab && nowSelectItemDress != 0) {
			typeList.Add(CLOSET_ITEM_TYPE_DRESS);
			idList.Add(nowSelectItemDress);
		}
		if (this.isCreatedCommentPackTab) {
			if (nowSelectItemCommentPack.Count > 0) {
				foreach (int itemId in nowSelectItemCommentPack) {
					typeList.Add(CLOSET_ITEM_TYPE_COMMENT);
					idList.Add(itemId);
				}
			} else {
				typeList.Add(CLOSET_ITEM_TYPE_COMMENT);
				idList.Add(0);
			}
		}
		if (this.isCreatedBackgroundTab && nowSelectItemBgImage != 0) {
			typeList.Add(CLOSET_ITEM_TYPE_BG);
			idList.Add(nowSelectItemBgImage);
		}
		if (this.isCreatedBackGroundMusicTab) {
			typeList.Add(CLOSET_ITEM_TYPE_BGM);
			idList.Add(nowSelectItemBgm);
		}

		if (typeList.Count > 0 && idList.Count > 0 && typeList.Count == idList.Count) {
			var param = new Dictionary<string, object>();
			param.Add("chara_id", closetCharaId);
			param.Add("setting_type", typeList);
			param.Add("setting_id", idList);
			StartCoroutine(SetTask(param));
		}
		else {
			CommonPopupManager.ShowSmallPopupMessage(Message.MyRoomClosetPopupNoChangeItem, null, 20, null, false, false, "[0e1438]");
		}
	}

	/// <summary>
	/// Only a SettingResult of 1 closes the popup and reloads the room scene; any other result
	/// leaves the popup open with its selections.
	/// </summary>
	private IEnumerator SetTask(Dictionary<string, object> sendDic) {
		yield return StartCoroutine(MyRoomSettingDao.Using("/api/myroom_setting_api.php", sendDic));
		if (MyRoomSettingDao.SettingResult == 1) {
			OnCloseButton();
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
		}
	}

	/// <summary>
	/// Turns an HTML colour code into a Color with ColorUtility.TryParseHtmlString; its return
	/// value is not checked.
	/// </summary>
	private Color GetColor(string colorCode) {
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

	/// <summary>
	/// Resets the saved tab to dress and the saved character id to 0 before closing, so the next
	/// ShowClosetPopup starts from the dress tab and needs a charaId again.
	/// </summary>
	public void OnCloseButton() {
		SessionData.Set<TAB>(SessionDataKey.MYROOM_CLOSET_SELECT_TAB, TAB.DRESS_TAB);
		SessionData.Set<int>(SessionDataKey.MYROOM_CLOSET_CHARA_ID, 0);
		CommonPopupManager.ClosePopup();
	}
}
