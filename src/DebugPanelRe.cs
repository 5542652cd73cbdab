/// <summary>
/// A draggable debug panel that stays alive across scene loads. It builds button menus from label
/// dictionaries paired with lists of handler method names, and shows device, session and
/// stored-data read-outs. TapDebugButton is the entry point: before the panel first opens it sends
/// debug_type 0 to the debug endpoint, which sets isDebug and the server times, and then
/// SetDebugButton toggles the background. Each menu tap destroys the current button panel and calls
/// CreateMenu with a new panel type. Gated actions run only when the server reported a debug user.
/// While the panel is open, Update rewrites the info label every frame according to DebugType.
/// </summary>
public class DebugPanelRe : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Drag state machine driven from Update; NONE in stepNext means no transition is pending.
	/// </summary>
	private enum STEP
	{
		NONE = -1,
		IDLE,
		DRAGGING
	}

	/// <summary>
	/// CreateMenu names each button panel after one of these values and destroys any backGround
	/// child with one of these names. A new panel type therefore needs a value here, or its panel
	/// is never cleaned up.
	/// </summary>
	private enum DebugButtonType
	{
		MENULIST,
		RESET,
		ADDITEM,
		SWITCH,
		GACHAFULLOPEN,
		GACHAAUTOPLAY,
		GACHAAUTOPLAYRESULT,
		LOCALPUSH,
		TOP,
		DEVIVEINFO,
		SESSION,
		PREFS
	}

	/// <summary>
	/// Values match the debug_type numbers the tap handlers send as literals: points 1, hearts 2,
	/// subscribe 3, unsubscribe 4, gacha 5.
	/// </summary>
	private enum DebugConnectType
	{
		ADD_POINT = 1,
		ADD_HEART,
		SWITCH_SUBSCRIPTION,
		SWITCH_NOT_SUBSCRIPTION,
		GACHA
	}

	/// <summary>
	/// Values match the DebugType cases in Update: 1 device, 2 session, 3 stored data, 4 gacha
	/// result.
	/// </summary>
	private enum DebugOpenType
	{
		DEVIVEINFO = 1,
		SESSION,
		PREFS,
		GACHARESULT
	}

	/// <summary>
	/// Delays in seconds, equal to the literal delays used by the local push handlers.
	/// </summary>
	private enum LocalPushTestTime
	{
		One = 60,
		Three = 180,
		Five = 300
	}

	/// <summary>
	/// Root of the visible panel; it is hidden while closed. Templates are found under it by name:
	/// "ButtonScrollPanel", "ButtonScrollPanel/ButtonBase" and "LabelScrollPanel".
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject backGround;

	/// <summary>
	/// Shown on every sub-menu and hidden on the main list.
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject menuButton;

	/// <summary>
	/// Parent of the four header labels that SetDebugButton looks up by name on each open.
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject baseInfo;

	/// <summary>
	/// Rewritten every frame while the panel is open; it is cleared when DebugType is 0.
	/// </summary>
	[UnityEngine.SerializeField]
	private UILabel labelInfo;

	private STEP step;

	private STEP stepNext = STEP.NONE;

	/// <summary>
	/// Set by OnMouseDown and OnMouseUp; Update turns changes in it into step transitions.
	/// </summary>
	private bool isDrag;

	/// <summary>
	/// Only its z (depth from the main camera) is used after drag start, so the pointer is
	/// projected back at the panel's own depth.
	/// </summary>
	private UnityEngine.Vector3 screenPoint;

	/// <summary>
	/// World-space gap between the panel and the pointer at drag start, kept during the drag so the
	/// panel does not snap its centre to the cursor.
	/// </summary>
	private UnityEngine.Vector3 offset;

	/// <summary>
	/// Keys are 1-based and key k pairs with DebugButtonActionList[k - 1]; for example key 8 maps
	/// to "OnTapSceneTop". Iteration order sets the button order from top to bottom.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, string> debugButtonListDic = new System.Collections.Generic.Dictionary<int, string>
	{
		{ 1, "リセット" },
		{ 2, "付与" },
		{ 3, "切り替え" },
		{ 4, "ガチャアイテム勝手に全開放" },
		{ 5, "ガチャアイテム自動プレイ" },
		{ 6, "ガチャ自動プレイ結果" },
		{ 7, "ローカルPush" },
		{ 8, "TOPへ" },
		{ 9, "端末情報" },
		{ 10, "SESSION情報" },
		{ 11, "PrefsData情報" }
	};

	/// <summary>
	/// Each string must exactly match a method on this class that takes one Transform parameter,
	/// because EventDelegate is built from the name.
	/// </summary>
	private System.Collections.Generic.List<string> DebugButtonActionList = new System.Collections.Generic.List<string> { "OnTapResetList", "OnTapAddItem", "OnTapSwitch", "OnTapGachaOpen", "OnTapGachaAuto", "OnTapGachaResult", "OnTapLocalPush", "OnTapSceneTop", "OnTapDeviceinfo", "OnTapSession", "OnTapPrefs" };

	/// <summary>
	/// Running vertical offset for the next button, increased by 50 per button.
	/// </summary>
	private int heightsixe;

	private UILabel baseLabel;

	private UILabel baseLabel2;

	private UILabel baseLabel3;

	private UILabel baseLabel4;

	private UIScrollView labelScrollView;

	/// <summary>
	/// Sub-menu labels with the same 1-based key rule as the main list; index key - 1 of
	/// childItemButtonActionList holds the handler.
	/// </summary>
	private System.Collections.Generic.IDictionary<int, string> childItemDic;

	private System.Collections.Generic.List<string> childItemButtonActionList;

	/// <summary>
	/// Static map of gacha id to title. SetDebugTask clears it at the start of every call and fills
	/// it from the response's "gacha_list".
	/// </summary>
	private static System.Collections.Generic.IDictionary<int, string> gachaListDic;

	private bool isDebugOpen;

	/// <summary>
	/// Selects what Update prints: 0 nothing, 1 device info, 2 session, 3 stored data, 4 gacha
	/// result.
	/// </summary>
	private int DebugType;

	private static int gachaSereiseId;

	private static int gachaType;

	private static int gachaPlayNumber;

	private static bool isDebugGachaPlay;

	private static string gachaResult = "";

	/// <summary>
	/// The "real_datetime" from the server; it is compared with debugNowTime to choose the header
	/// wording.
	/// </summary>
	private string nowTime;

	/// <summary>
	/// The "now_datetime" from the server, shown in the header.
	/// </summary>
	private string debugNowTime;

	/// <summary>
	/// False until a SetDebugTask response carries "is_debug"; checkEnvAndDebug reads it.
	/// </summary>
	private bool isDebug;

	/// <summary>
	/// Public static accessors over the gacha fields; OnGachaPlayExecute writes the series, type,
	/// play number and play flag before it starts a play.
	/// </summary>
	public static int GachaSereiseId
	{
		get
		{
			return gachaSereiseId;
		}
		set
		{
			gachaSereiseId = value;
		}
	}

	public static int GachaType
	{
		get
		{
			return gachaType;
		}
		set
		{
			gachaType = value;
		}
	}

	public static int GachaPlayNumber
	{
		get
		{
			return gachaPlayNumber;
		}
		set
		{
			gachaPlayNumber = value;
		}
	}

	public static bool IsDebugGachaPlay
	{
		get
		{
			return isDebugGachaPlay;
		}
		set
		{
			isDebugGachaPlay = value;
		}
	}

	public static string GachaResult
	{
		get
		{
			return gachaResult;
		}
		set
		{
			gachaResult = value;
		}
	}

	private void Awake()
	{
		// Keeps the panel and its running coroutines alive through the scene loads that its own
		// handlers start.
		UnityEngine.Object.DontDestroyOnLoad(this);
		float num = 0.0025f;
		base.transform.localScale = new UnityEngine.Vector3(num, num, 1f);
	}

	private void Start()
	{
		// The panel starts closed, and the main menu is built in advance so the first open has
		// buttons.
		backGround.SetActive(false);
		labelScrollView = backGround.transform.Find("LabelScrollPanel").GetComponent<UIScrollView>();
		CreateMenu(DebugButtonType.MENULIST.ToString());
	}

	private void Update()
	{
		// First decides whether a transition is due from the current step and the drag flag.
		switch (step)
		{
		case STEP.IDLE:
			if (isDrag)
			{
				stepNext = STEP.DRAGGING;
			}
			break;
		case STEP.DRAGGING:
			if (!isDrag)
			{
				stepNext = STEP.IDLE;
			}
			break;
		}
		// Applies the pending transition and runs its entry action once. Entering DRAGGING calls
		// beginDragging before doDragging in the same frame, so the offset is set before it is
		// used.
		while (stepNext != STEP.NONE)
		{
			step = stepNext;
			stepNext = STEP.NONE;
			switch (step)
			{
			case STEP.IDLE:
				UnityEngine.Debug.Log("end drag" + base.name);
				break;
			case STEP.DRAGGING:
				UnityEngine.Debug.Log("start drag" + base.name);
				beginDragging();
				break;
			}
		}
		if (step == STEP.DRAGGING)
		{
			doDragging();
		}
		// The text is rebuilt each frame from live sources, so changes show without reopening the
		// panel.
		if (isDebugOpen)
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			switch (DebugType)
			{
			case 1:
				list.Add("UID : " + EncryptUtility.Decode(SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)) + "\n");
				list.Add("F-name : " + UserDao.FirstName + "\n");
				list.Add("L-name : " + UserDao.LastName + "\n");
				list.Add("Point : " + UserDao.TotalPoint + "\n");
				list.Add("AppliVer. : " + SolteDor.VCPlugin.GetAppliVersion() + "\n");
				list.Add("Model : " + SolteDor.VCPlugin.GetModel() + "\n");
				list.Add("OSVersion : " + SolteDor.VCPlugin.GetOSVersion() + "\n");
				list.Add("Carrier : " + SolteDor.VCPlugin.GetNetworkCarrier() + "\n");
				list.Add("PlatformID : " + SolteDor.VCPlugin.GetPlatformID() + "\n");
				list.Add("SaveFileSize : " + DeviceInfo.GetDeviceSaveMaterialSize(SolteDor.VCPlugin.GetPersistentDataPath()) + "\n");
				list.Add("Time : " + DeviceInfo.DeviceTime + "\n");
				list.Add("ConnectType : " + DeviceInfo.ConnectType + "\n");
				list.Add("DataPath : " + SolteDor.VCPlugin.GetPersistentDataPath() + "\n");
				list.Add("PushToken : " + SolteDor.VCPlugin.GetPushToken() + "\n");
				list.Add("TimeZone : " + SolteDor.VCPlugin.GetTimeZone() + "\n");
				list.Add("Country : " + DeviceInfo.Country + "\n");
				list.Add("Language : " + DeviceInfo.Language + "\n");
				list.Add("Push : " + DeviceInfo.PushNotificationSettings.ToString() + "\n");
				list.Add("VdaqVID : " + SolteDor.VCPlugin.GetVdaqVID() + "\n");
				list.Add("OldVID : " + SolteDor.VCPlugin.GetOldVID() + "\n");
				break;
			case 2:
				list.Add("TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "\n");
				list.Add("SCRIPT_ID : " + SessionData.Get<int>(SessionDataKey.SCRIPT_ID) + "\n");
				list.Add("SCORE : " + SessionData.Get<int>(SessionDataKey.SCORE) + "\n");
				list.Add("BRANCH_SCORE : " + SessionData.Get<int>(SessionDataKey.BRANCH_SCORE) + "\n");
				list.Add("GSTORY_ID : " + SessionData.Get<int>(SessionDataKey.GSTORY_ID) + "\n");
				list.Add("CHAPTER_ID : " + SessionData.Get<int>(SessionDataKey.CHAPTER_ID) + "\n");
				list.Add("TITLE_SCENE_TITLE_ID : " + SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID) + "\n");
				list.Add("SHOP_POPUP_TAB : " + SessionData.Get<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB) + "\n");
				list.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
				list.Add("REVIEW_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.REVIEW_POPUP_FLAG) + "\n");
				list.Add("RECOMMEND_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.RECOMMEND_POPUP_FLAG) + "\n");
				list.Add("NEXT_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.NEXT_POPUP_FLAG) + "\n");
				list.Add("GSTORY_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.GSTORY_POPUP_FLAG) + "\n");
				list.Add("NEXT_CHAPTER_PLAY_POPUP_FLAG : " + SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_PLAY_POPUP_FLAG) + "\n");
				list.Add("RETURN_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME) + "\n");
				list.Add("NEXT_SCENE_NAME : " + SessionData.Get<SceneName>(SessionDataKey.NEXT_SCENE_NAME) + "\n");
				list.Add("MOVIE_URL : " + SessionData.Get<string>(SessionDataKey.MOVIE_URL) + "\n");
				list.Add("MOVIE_RETURN_SCENE : " + SessionData.Get<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE) + "\n");
				list.Add("FOOTER_CHALLENGE_BADGE_FLAG : " + SessionData.Get<bool>(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG) + "\n");
				list.Add("FOOTER_CHALLENGE_CLEAR_COUNT : " + SessionData.Get<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT) + "\n");
				list.Add("FOOTER_GACHA_FREE_FLAG : " + SessionData.Get<bool>(SessionDataKey.FOOTER_GACHA_FREE_FLAG) + "\n");
				list.Add("APPLE_USER_ID : " + SessionData.Get<string>(SessionDataKey.APPLE_USER_ID) + "\n");
				list.Add("APPLE_EMAIL : " + SessionData.Get<string>(SessionDataKey.APPLE_EMAIL) + "\n");
				list.Add("APPLE_FULLNAME : " + SessionData.Get<string>(SessionDataKey.APPLE_FULLNAME) + "\n");
				list.Add("APPLE_IDENTITY_TOKEN : " + SessionData.Get<string>(SessionDataKey.APPLE_IDENTITY_TOKEN) + "\n");
				break;
			case 3:
				list.Add("UID : " + EncryptUtility.Decode(SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)) + "\n");
				list.Add("INSTALL_TOKEN : " + SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.INSTALL_TOKEN) + "\n");
				list.Add("PRIVATE_CODE : " + SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.PRIVATE_CODE) + "\n");
				list.Add("AES_KEY : " + SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.AES_KEY) + "\n");
				list.Add("BOOKSHELF_SELECT_TAB : " + SolteDor.VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
				list.Add("POLICY_VERSION : " + SolteDor.VCPermanentData.GetData("POLICY_VERSION") + "\n");
				list.Add("BIRTHDAY_CAUTION_POPUP_FLAG : " + SolteDor.VCPermanentData.GetData("BIRTHDAY_CAUTION_POPUP_FLAG") + "\n");
				list.Add("RECCOMEND_DATA : " + SolteDor.VCPermanentData.GetData("RECCOMEND_DATA") + "\n");
				list.Add("RECCOMEND_NOT_BUY_DATA : " + SolteDor.VCPermanentData.GetData("RECCOMEND_NOT_BUY_DATA") + "\n");
				list.Add("TITLE_SEARCH_WORD : " + SolteDor.VCPermanentData.GetData("TITLE_SEARCH_WORD") + "\n");
				list.Add("STORY_CLEAR_COUNT : " + SolteDor.VCPermanentData.GetData("STORY_CLEAR_COUNT") + "\n");
				list.Add("NEW_DISPLAY_NEWS : " + SolteDor.VCPermanentData.GetData("NEW_DISPLAY_NEWS") + "\n");
				list.Add("NEW_DISPLAY_ENQUETE : " + SolteDor.VCPermanentData.GetData("NEW_DISPLAY_ENQUETE") + "\n");
				list.Add("BULK_DOWNLOAD_DATA : " + SolteDor.VCPermanentData.GetData("BULK_DOWNLOAD_DATA") + "\n");
				list.Add("SUBSCRIPTION_MONTH_CHECK : " + SolteDor.VCPermanentData.GetData("SUBSCRIPTION_MONTH_CHECK") + "\n");
				list.Add("NEW_SUBSCRIPTION_MONTH_CHECK : " + SolteDor.VCPermanentData.GetData("NEW_SUBSCRIPTION_MONTH_CHECK") + "\n");
				list.Add("FIRST_PURCHASED_FLAG : " + SolteDor.VCPermanentData.GetData("FIRST_PURCHASED_FLAG") + "\n");
				list.Add("FIRST_PURCHASED_SUBSCRIBE_FLAG : " + SolteDor.VCPermanentData.GetData("FIRST_PURCHASED_SUBSCRIBE_FLAG") + "\n");
				list.Add("FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG : " + SolteDor.VCPermanentData.GetData("FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG") + "\n");
				list.Add("BOOKSHELF_SELECT_TAB : " + SolteDor.VCPermanentData.GetData("BOOKSHELF_SELECT_TAB") + "\n");
				// Startup popup entries are added only when the DAO and its list exist; a popup id
				// of 3 reads the key "STARTUP_POPUP_DATA_3".
				if (HomeDao.MStartupPopupDao != null)
				{
					System.Collections.Generic.IList<MStartupPopupDto> dtoList = HomeDao.MStartupPopupDao.GetDtoList();
					if (dtoList != null)
					{
						foreach (MStartupPopupDto item in dtoList)
						{
							list.Add(string.Format("STARTUP_POPUP_DATA_{0}", item.StartupPopupId) + " : " + SolteDor.VCPermanentData.GetData(string.Format("STARTUP_POPUP_DATA_{0}", item.StartupPopupId)) + "\n");
						}
					}
				}
				list.Add("CHALLENGE_START_DATE : " + SolteDor.VCPermanentData.GetData("CHALLENGE_START_DATE") + "\n");
				list.Add("FREE_GACHA_START_DATE : " + SolteDor.VCPermanentData.GetData("FREE_GACHA_START_DATE") + "\n");
				list.Add("PREFS_SAVE_JSON_FILE_REMAKE_FLAG : " + SolteDor.VCPermanentData.GetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG") + "\n");
				break;
			case 4:
				// Shows the gacha auto-play result held in session data under DEBUG_GCHA_RESULT.
				list.Add(SessionData.Get<string>(SessionDataKey.DEBUG_GCHA_RESULT) + "\n");
				break;
			// DebugType 0 (menus) produces an empty list, which clears the label below.
			default:
				list = new System.Collections.Generic.List<string>();
				break;
			}
			// Each entry already ends in a newline and the loop adds one more, so entries are
			// separated by blank lines.
			labelInfo.text = "";
			foreach (string item2 in list)
			{
				labelInfo.text += item2;
				labelInfo.text += "\n";
			}
		}
	}

	private void beginDragging()
	{
		// The panel's screen position gives the depth to use when the pointer is projected into
		// the world; Camera.main must exist.
		screenPoint = UnityEngine.Camera.main.WorldToScreenPoint(base.transform.position);
		float x = UnityEngine.Input.mousePosition.x;
		float y = UnityEngine.Input.mousePosition.y;
		offset = base.transform.position - UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(x, y, screenPoint.z));
	}

	private void doDragging()
	{
		float x = UnityEngine.Input.mousePosition.x;
		float y = UnityEngine.Input.mousePosition.y;
		// Projects the pointer at the captured depth and adds the offset. If the grab was 0.1 left
		// of centre, the panel keeps that 0.1 gap while it moves.
		UnityEngine.Vector3 position = UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(x, y, screenPoint.z)) + offset;
		base.transform.position = position;
	}

	/// <summary>
	/// Unity calls this when the pointer is pressed on this object's collider; Update starts the
	/// drag on the next frame.
	/// </summary>
	public void OnMouseDown()
	{
		isDrag = true;
	}

	public void OnMouseUp()
	{
		isDrag = false;
	}

	/// <summary>
	/// Replaces the current button panel. It clones the ButtonScrollPanel template, names the clone
	/// objectNam and fills it according to buttonPanelType: 0 uses the main list, 4 and 5 use
	/// gachaListDic with childButtonActionList[0] for every button, 6, 9, 10 and 11 add no buttons
	/// because they rely on labelInfo, and any other type uses childItemListDic.
	/// </summary>
	private void CreateMenu(string objectNam, int buttonPanelType = 0, System.Collections.Generic.IDictionary<int, string> childItemListDic = null, System.Collections.Generic.List<string> childButtonActionList = null)
	{
		// Removes the previous panel by name, since every panel clone is named after a
		// DebugButtonType value.
		foreach (DebugButtonType value in System.Enum.GetValues(typeof(DebugButtonType)))
		{
			if (backGround.transform.Find(value.ToString()) != null)
			{
				UnityEngine.Object.Destroy(backGround.transform.Find(value.ToString()).gameObject);
			}
		}
		menuButton.SetActive(false);
		string text = objectNam;
		if (text != DebugButtonType.MENULIST.ToString())
		{
			menuButton.SetActive(true);
		}
		heightsixe = 0;
		int num = 0;
		// The template stays inactive under backGround; only the clone is activated.
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(backGround.transform.Find("ButtonScrollPanel").gameObject, backGround.transform);
		gameObject.name = objectNam;
		gameObject.transform.localPosition = new UnityEngine.Vector3(86f, -12f, 0f);
		gameObject.SetActive(true);
		switch (buttonPanelType)
		{
		case 0:
			foreach (System.Collections.Generic.KeyValuePair<int, string> item2 in debugButtonListDic)
			{
				// The list index comes from the key, not from num, so dictionary keys must run
				// 1..n with no gaps.
				CreateMenuButton(num, DebugButtonActionList[item2.Key - 1], item2.Value, heightsixe, gameObject.transform);
				heightsixe += 50;
				num++;
			}
			break;
		case 4:
			// gachaListDic must be filled before this point; GachaListTask waits for SetDebugTask
			// before it calls CreateMenu.
			foreach (System.Collections.Generic.KeyValuePair<int, string> gachaListDic2 in gachaListDic)
			{
				CreateGachaButton(gachaListDic2.Key, gachaListDic2.Value, heightsixe, gameObject.transform, childButtonActionList[0]);
				heightsixe += 50;
				num++;
			}
			break;
		case 5:
			foreach (System.Collections.Generic.KeyValuePair<int, string> gachaListDic3 in gachaListDic)
			{
				CreateGachaButton(gachaListDic3.Key, gachaListDic3.Value, heightsixe, gameObject.transform, childButtonActionList[0]);
				heightsixe += 50;
				num++;
			}
			break;
		case 6:
		case 9:
		case 10:
		case 11:
			break;
		// Types 1, 2, 3 and 7 take this path and pass both child collections; their keys index the
		// action list from 1.
		default:
			foreach (System.Collections.Generic.KeyValuePair<int, string> childItemList in childItemListDic)
			{
				CreateMenuButton(num, childButtonActionList[childItemList.Key - 1], childItemList.Value, heightsixe, gameObject.transform);
				heightsixe += 50;
				num++;
			}
			break;
		}
	}

	private void CreateMenuButton(int index, string tapAction, string title, int height, UnityEngine.Transform parentObj)
	{
		// Clones the ButtonBase template into the given panel; the template keeps its inactive
		// state.
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(backGround.transform.Find("ButtonScrollPanel/ButtonBase").gameObject, parentObj);
		// The index is zero-padded to three digits, so 3 becomes "003".
		gameObject.name = index.ToString("000");
		gameObject.transform.Find("Label").GetComponent<UILabel>().text = title;
		// Buttons stack downward from y = 170: heights 0, 50 and 100 give y = 170, 120 and 70.
		gameObject.transform.localPosition = new UnityEngine.Vector3(-86f, 170 - height);
		gameObject.SetActive(true);
		EventDelegate eventDelegate = new EventDelegate(this, tapAction);
		// The handler receives the whole panel transform, which is why each handler destroys obj
		// before it builds the next menu.
		eventDelegate.parameters[0].value = parentObj;
		gameObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
	}

	/// <summary>
	/// Same layout as CreateMenuButton, but the button is named after the gacha id, so 12 becomes
	/// "012", and the handler's first argument is that id.
	/// </summary>
	private void CreateGachaButton(int id, string title, int height, UnityEngine.Transform parentObj, string tapAction)
	{
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(backGround.transform.Find("ButtonScrollPanel/ButtonBase").gameObject, parentObj);
		gameObject.name = id.ToString("000");
		gameObject.transform.Find("Label").GetComponent<UILabel>().text = title;
		gameObject.transform.localPosition = new UnityEngine.Vector3(-86f, 170 - height);
		gameObject.SetActive(true);
		EventDelegate eventDelegate = new EventDelegate(this, tapAction);
		eventDelegate.parameters[0].value = id;
		gameObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
	}

	private void CreateScene()
	{
		heightsixe = 0;
		foreach (SceneName value in System.Enum.GetValues(typeof(SceneName)))
		{
			if (value != SceneName.SceneConnectScene)
			{
				heightsixe += 50;
			}
		}
	}

	private void CreateSceneButton(SceneName sceneName, int height)
	{
	}

	/// <summary>
	/// Not gated by checkEnvAndDebug; it offers the three reset actions.
	/// </summary>
	private void OnTapResetList(UnityEngine.Transform obj)
	{
		UnityEngine.Object.Destroy(obj.gameObject);
		DebugType = 0;
		childItemDic = new System.Collections.Generic.Dictionary<int, string>
		{
			{ 1, "ALLリセット" },
			{ 2, "端末内素材リセット" },
			{ 3, "UIDリセット" }
		};
		childItemButtonActionList = new System.Collections.Generic.List<string> { "OnTapAllRest", "OnTapFileRest", "OnTapPrefsRest" };
		CreateMenu(DebugButtonType.RESET.ToString(), 1, childItemDic, childItemButtonActionList);
	}

	public void OnTapAddItem(UnityEngine.Transform obj)
	{
		// Runs only when the last server response set is_debug; otherwise it shows the debug-user
		// popup and keeps the current panel.
		if (checkEnvAndDebug())
		{
			UnityEngine.Object.Destroy(obj.gameObject);
			DebugType = 0;
			childItemDic = new System.Collections.Generic.Dictionary<int, string>
			{
				{ 1, "500ポイント付与" },
				{ 2, "500ハート付与" }
			};
			childItemButtonActionList = new System.Collections.Generic.List<string> { "OnTapAddPoint", "OnTapAddHeart" };
			CreateMenu(DebugButtonType.ADDITEM.ToString(), 2, childItemDic, childItemButtonActionList);
		}
		else
		{
			debugUserPopUp();
		}
	}

	public void OnTapSwitch(UnityEngine.Transform obj)
	{
		if (checkEnvAndDebug())
		{
			UnityEngine.Object.Destroy(obj.gameObject);
			DebugType = 0;
			childItemDic = new System.Collections.Generic.Dictionary<int, string>();
			childItemButtonActionList = new System.Collections.Generic.List<string>();
			// Offers the opposite of the current subscription state: a positive continued-month
			// count means the member option becomes "leave".
			if (UserDao.SubscriptionContinuedMonths > 0)
			{
				childItemDic.Add(1, "月額非会員になる");
				childItemButtonActionList.Add("OnTapSwitchNotSubscription");
			}
			else
			{
				childItemDic.Add(1, "月額会員になる");
				childItemButtonActionList.Add("OnTapSwitchSubscription");
			}
			// PlayerType 2 offers switching to 1 and any other value offers switching to 2,
			// matching the handlers OnTapSwitchNotVolko and OnTapSwitchVolko.
			if (UserDao.PlayerType == 2)
			{
				childItemDic.Add(2, "脈ありこになる");
				childItemButtonActionList.Add("OnTapSwitchNotVolko");
			}
			else
			{
				childItemDic.Add(2, "ぼるこになる");
				childItemButtonActionList.Add("OnTapSwitchVolko");
			}
			CreateMenu(DebugButtonType.SWITCH.ToString(), 3, childItemDic, childItemButtonActionList);
		}
		else
		{
			debugUserPopUp();
		}
	}

	public void OnTapGachaOpen(UnityEngine.Transform obj)
	{
		if (checkEnvAndDebug())
		{
			UnityEngine.Object.Destroy(obj.gameObject);
			DebugType = 0;
			// The gacha list arrives asynchronously, so the new panel appears only after the
			// server responds; until then no button panel is shown.
			StartCoroutine(GachaListTask("OnTapGachaRelease"));
		}
		else
		{
			debugUserPopUp();
		}
	}

	public void OnTapGachaAuto(UnityEngine.Transform obj)
	{
		if (checkEnvAndDebug())
		{
			UnityEngine.Object.Destroy(obj.gameObject);
			DebugType = 0;
			StartCoroutine(GachaListTask("OnTapGachaAutoPlay"));
		}
		else
		{
			debugUserPopUp();
		}
	}

	public void OnTapGachaResult(UnityEngine.Transform obj)
	{
		if (checkEnvAndDebug())
		{
			// The label scroll is reset so the result text starts at the top; panel type 6 adds no
			// buttons.
			labelScrollView.ResetPosition();
			UnityEngine.Object.Destroy(obj.gameObject);
			DebugType = 4;
			CreateMenu(DebugButtonType.GACHAAUTOPLAYRESULT.ToString(), 6);
		}
		else
		{
			debugUserPopUp();
		}
	}

	/// <summary>
	/// Not gated; offers four delayed test notifications and a cancel option.
	/// </summary>
	public void OnTapLocalPush(UnityEngine.Transform obj)
	{
		UnityEngine.Object.Destroy(obj.gameObject);
		DebugType = 0;
		childItemDic = new System.Collections.Generic.Dictionary<int, string>
		{
			{ 1, "10秒後飛ぶ" },
			{ 2, "1分後飛ぶ" },
			{ 3, "3分後飛ぶ" },
			{ 4, "5分後飛ぶ" },
			{ 5, "キャンセル" }
		};
		childItemButtonActionList = new System.Collections.Generic.List<string> { "OnTapLocalPushZyuu", "OnTapLocalPushOne", "OnTapLocalPushThree", "OnTapLocalPushFive", "OnTapCancelLocalPush" };
		CreateMenu(DebugButtonType.LOCALPUSH.ToString(), 7, childItemDic, childItemButtonActionList);
	}

	public void OnTapDeviceinfo(UnityEngine.Transform obj)
	{
		// The three info views reset the text scroll, set DebugType so Update fills the label, and
		// open a panel with no buttons.
		labelScrollView.ResetPosition();
		UnityEngine.Object.Destroy(obj.gameObject);
		DebugType = 1;
		CreateMenu(DebugButtonType.DEVIVEINFO.ToString(), 9);
	}

	public void OnTapSession(UnityEngine.Transform obj)
	{
		labelScrollView.ResetPosition();
		UnityEngine.Object.Destroy(obj.gameObject);
		DebugType = 2;
		CreateMenu(DebugButtonType.SESSION.ToString(), 10);
	}

	public void OnTapPrefs(UnityEngine.Transform obj)
	{
		labelScrollView.ResetPosition();
		UnityEngine.Object.Destroy(obj.gameObject);
		DebugType = 3;
		CreateMenu(DebugButtonType.PREFS.ToString(), 11);
	}

	/// <summary>
	/// The parameter is optional so code can call this directly. Because the panel is open,
	/// TapDebugButton skips the request and closes it, and then TopScene loads.
	/// </summary>
	public void OnTapSceneTop(UnityEngine.Transform obj = null)
	{
		TapDebugButton();
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
	}

	/// <summary>
	/// Toggles the panel. Opening waits for the debug request first; closing happens without a
	/// request.
	/// </summary>
	public void TapDebugButton()
	{
		StartCoroutine(DebugOpenTask());
	}

	/// <summary>
	/// Called only from DebugOpenTask, after any request has finished. When opening, it fills the
	/// header from current user and server data and resets to the main menu.
	/// </summary>
	public void SetDebugButton()
	{
		labelScrollView.ResetPosition();
		if (!isDebugOpen)
		{
			baseLabel = baseInfo.transform.Find("BaseInfoLabel").GetComponent<UILabel>();
			baseLabel2 = baseInfo.transform.Find("BaseInfoLabelMonth").GetComponent<UILabel>();
			baseLabel3 = baseInfo.transform.Find("BaseInfoLabelUserPlayType").GetComponent<UILabel>();
			baseLabel4 = baseInfo.transform.Find("BaseInfoLabelDebugUser").GetComponent<UILabel>();
			baseLabel.text = "UID : " + EncryptUtility.Decode(SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)) + "    AppliVer : " + SolteDor.VCPlugin.GetAppliVersion();
			baseLabel2.text = "「月額非会員」";
			if (UserDao.SubscriptionContinuedMonths > 0)
			{
				baseLabel2.text = "「月額会員」";
			}
			baseLabel3.text = "「脈ありこ」";
			if (UserDao.PlayerType == 2)
			{
				baseLabel3.text = "「ぼるこ」";
			}
			string text = "";
			if (isDebug)
			{
				text = "(デバッグ)";
			}
			// The second wording is chosen whenever the server's debug time differs from its real
			// time; both show debugNowTime.
			baseLabel4.text = text + "今を生きています\n⇨" + debugNowTime;
			if (debugNowTime != nowTime)
			{
				baseLabel4.text = text + "未来を生きています\n⇨" + debugNowTime;
			}
			// Every open starts on the main menu, whatever sub-menu was open before the panel
			// closed.
			OnTapMenuButton();
			backGround.SetActive(true);
			isDebugOpen = true;
		}
		else
		{
			backGround.SetActive(false);
			isDebugOpen = false;
		}
	}

	public void OnTapMenuButton()
	{
		DebugType = 0;
		CreateMenu(DebugButtonType.MENULIST.ToString());
	}

	/// <summary>
	/// Clears PlayerPrefs, device files, the persistent "/Data" directory and story shortcuts, then
	/// quits so the next launch starts from that empty state.
	/// </summary>
	public void OnTapAllRest(UnityEngine.Transform obj)
	{
		UnityEngine.PlayerPrefs.DeleteAll();
		FileUtility.AllDeleteDirectory();
		FileUtility.DeleteDirectory(SolteDor.VCPlugin.GetPersistentDataPath() + "/Data");
		ShortCutStoryHelper.RemoveStory();
		UnityEngine.Application.Quit();
	}

	public void OnTapPrefsRest(UnityEngine.Transform obj)
	{
		UnityEngine.PlayerPrefs.DeleteAll();
		ShortCutStoryHelper.RemoveStory();
		FileUtility.DeleteDirectory(SolteDor.VCPlugin.GetPersistentDataPath() + "/Data");
		UnityEngine.Application.Quit();
	}

	/// <summary>
	/// Deletes files only and keeps PlayerPrefs, then quits.
	/// </summary>
	public void OnTapFileRest(UnityEngine.Transform obj)
	{
		FileUtility.AllDeleteDirectory();
		FileUtility.DeleteDirectory(SolteDor.VCPlugin.GetPersistentDataPath() + "/Data");
		UnityEngine.Application.Quit();
	}

	/// <summary>
	/// The server applies the change; SetDebugTask only parses the response, so the display is not
	/// refreshed here.
	/// </summary>
	public void OnTapAddPoint(UnityEngine.Transform obj)
	{
		System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object> { 
		{
			"debug_type",
			1
		} };
		StartCoroutine(SetDebugTask(sendDic));
	}

	public void OnTapAddHeart(UnityEngine.Transform obj)
	{
		System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object> { 
		{
			"debug_type",
			2
		} };
		StartCoroutine(SetDebugTask(sendDic));
	}

	public void OnTapSwitchVolko(UnityEngine.Transform obj)
	{
		// Changes only the local player type, without a server call, then closes the panel and
		// reloads HomeScene so the new type takes effect.
		UserDao.playerType = 2;
		TapDebugButton();
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
	}

	public void OnTapSwitchNotVolko(UnityEngine.Transform obj)
	{
		UserDao.playerType = 1;
		TapDebugButton();
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
	}

	public void OnTapSwitchSubscription(UnityEngine.Transform obj)
	{
		System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object> { 
		{
			"debug_type",
			3
		} };
		// The request is started and, in the same call, the panel closes and TopScene loads; the
		// request coroutine keeps running on this persistent object.
		StartCoroutine(SetDebugTask(sendDic));
		OnTapSceneTop();
	}

	public void OnTapSwitchNotSubscription(UnityEngine.Transform obj)
	{
		System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object> { 
		{
			"debug_type",
			4
		} };
		StartCoroutine(SetDebugTask(sendDic));
		OnTapSceneTop();
	}

	public void OnTapSceneChange()
	{
	}

	/// <summary>
	/// Uses notification id 99 with a 10-second delay; ids 95 to 99 are the ones
	/// OnTapCancelLocalPush removes.
	/// </summary>
	public void OnTapLocalPushZyuu(UnityEngine.Transform obj)
	{
		LocalPushHelper.ReserveLocalPush(UserDao.FirstName + "さんへ\u300010秒ご：ローカルPUSHテストὉ6 Ὁ5 ✨", 10, 99);
	}

	public void OnTapLocalPushOne(UnityEngine.Transform obj)
	{
		LocalPushHelper.ReserveLocalPush(Message.LocalPushFiveDaysLeft, 60, 96);
	}

	public void OnTapLocalPushThree(UnityEngine.Transform obj)
	{
		LocalPushHelper.ReserveLocalPush(Message.LocalPushTenDaysLeft, 180, 97);
	}

	public void OnTapLocalPushFive(UnityEngine.Transform obj)
	{
		// Reserves two notifications with the same 300-second delay under separate ids, 98 and 95.
		LocalPushHelper.ReserveLocalPush(Message.LocalPushFifteenDaysLeft, 300, 98);
		LocalPushHelper.ReserveLocalPush(Message.LocalPushTwentyDaysLeft, 300, 95);
	}

	/// <summary>
	/// Cancels all five test ids, whichever of them were reserved.
	/// </summary>
	public void OnTapCancelLocalPush(UnityEngine.Transform obj)
	{
		LocalPushHelper.CancelLocalPush(99);
		LocalPushHelper.CancelLocalPush(98);
		LocalPushHelper.CancelLocalPush(97);
		LocalPushHelper.CancelLocalPush(96);
		LocalPushHelper.CancelLocalPush(95);
	}

	public void OnTapSceneButton(SceneName scene)
	{
		StartCoroutine(CommonSceneManager.LoadScene(scene));
	}

	/// <summary>
	/// Sends debug_type 5 together with the chosen gacha id; without an id, the same type is used
	/// by GachaListTask to fetch the list.
	/// </summary>
	public void OnTapGachaRelease(int gachaId)
	{
		System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object>
		{
			{ "debug_type", 5 },
			{ "gacha_id", gachaId }
		};
		StartCoroutine(SetDebugTask(sendDic));
	}

	/// <summary>
	/// Asks for confirmation first; only OK closes the popup and starts the play with the given
	/// values.
	/// </summary>
	public void OnTapGachaAutoPlay(int gachaId, int gachaType, int gachaPlayNumber)
	{
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.OK, delegate
		{
			CommonPopupManager.ClosePopup();
			OnGachaPlayExecute(gachaId, gachaType, gachaPlayNumber);
		}, Message.No, delegate
		{
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage("VIP入会してますか？\n対象のガチャは開放されてますか？\nハートはいっぱい所持してますか？", null, 18, format);
	}

	/// <summary>
	/// Clears the stored auto-play result only when the series changes. Repeated runs on the same
	/// series keep their earlier result, while a new series starts empty.
	/// </summary>
	public void OnGachaPlayExecute(int SendGachaSeriesId, int SendGachaType, int SendGachaPlayNumber)
	{
		GachaPlayDao.Reset();
		if (GachaSereiseId != SendGachaSeriesId)
		{
			SessionData.Delete(SessionDataKey.DEBUG_GCHA_RESULT);
		}
		GachaSereiseId = SendGachaSeriesId;
		GachaType = SendGachaType;
		GachaPlayNumber = SendGachaPlayNumber;
		IsDebugGachaPlay = true;
		StartCoroutine(StartPostGachaPlay(SendGachaSeriesId, SendGachaType, SendGachaPlayNumber));
	}

	private void debugUserPopUp()
	{
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.OK, delegate
		{
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage("本番はデバッグユーザー\nでないと使えません。", null, 18, format);
	}

	/// <summary>
	/// Reflects only the last is_debug value the server returned.
	/// </summary>
	private bool checkEnvAndDebug()
	{
		if (isDebug)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sends sendDic to the debug endpoint and applies the response to shared state. The request
	/// enumerator is stepped by hand, one frame per step, and its callback stores the text.
	/// Afterwards the parsed JSON sets the gacha list, the times and isDebug, each only when its
	/// key is present and not null.
	/// </summary>
	private System.Collections.IEnumerator SetDebugTask(System.Collections.Generic.Dictionary<string, object> sendDic)
	{
		gachaListDic = new System.Collections.Generic.Dictionary<int, string>();
		string responseData = "";
		System.Collections.IEnumerator process = CommonWebRequest.Api("/api/debug_button_api.php", sendDic, delegate(string response)
		{
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}
		// A response that does not parse to a dictionary ends the task with no state changed
		// except the cleared gacha list.
		System.Collections.Generic.IDictionary<string, object> dictionary = SolteDor.MiniJson.Deserialize(responseData) as System.Collections.Generic.Dictionary<string, object>;
		try
		{
			if (dictionary == null)
			{
				yield break;
			}
			if (dictionary.ContainsKey("gacha_list") && dictionary["gacha_list"] != null)
			{
				// Each "gacha_list" key is a numeric id string whose value is an object; only its
				// "title" is kept. For example {"12":{"title":"A"}} gives gachaListDic[12] = "A".
				foreach (System.Collections.Generic.KeyValuePair<string, object> item in (System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>)(dictionary["gacha_list"] as System.Collections.Generic.IDictionary<string, object>))
				{
					foreach (System.Collections.Generic.KeyValuePair<string, object> item2 in (System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>>)(item.Value as System.Collections.Generic.IDictionary<string, object>))
					{
						if (item2.Key == "title")
						{
							gachaListDic.Add(System.Convert.ToInt32(item.Key), (string)item2.Value);
						}
					}
				}
			}
			if (dictionary.ContainsKey("now_datetime") && dictionary["now_datetime"] != null)
			{
				debugNowTime = (string)dictionary["now_datetime"];
			}
			if (dictionary.ContainsKey("real_datetime") && dictionary["real_datetime"] != null)
			{
				nowTime = (string)dictionary["real_datetime"];
			}
			if (dictionary.ContainsKey("is_debug") && dictionary["is_debug"] != null)
			{
				isDebug = (bool)dictionary["is_debug"];
			}
		}
		catch (System.Collections.Generic.KeyNotFoundException ex)
		{
			UnityEngine.Debug.LogError("データ取得失敗（インターフェースが異なる）");
			UnityEngine.Debug.LogError(ex.StackTrace);
		}
	}

	/// <summary>
	/// Fetches server data only when opening, and waits for it so isDebug and the times are current
	/// before SetDebugButton builds the header.
	/// </summary>
	private System.Collections.IEnumerator DebugOpenTask()
	{
		if (!isDebugOpen)
		{
			System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object>
			{
				{ "debug_type", 0 }
			};
			yield return StartCoroutine(SetDebugTask(sendDic));
		}
		SetDebugButton();
	}

	private System.Collections.IEnumerator GachaListTask(string tapAction)
	{
		System.Collections.Generic.Dictionary<string, object> sendDic = new System.Collections.Generic.Dictionary<string, object>
		{
			{ "debug_type", 5 }
		};
		// Waits for the list to be filled, then builds panel type 4, where every button uses the
		// single action stored here.
		yield return StartCoroutine(SetDebugTask(sendDic));
		childItemButtonActionList = new System.Collections.Generic.List<string>();
		childItemButtonActionList.Add(tapAction);
		CreateMenu(DebugButtonType.GACHAFULLOPEN.ToString(), 4, null, childItemButtonActionList);
	}

	private System.Collections.IEnumerator StartPostGachaPlay(int SendGachaSeriesId, int SendGachaType, int SendGachaPlayNumber)
	{
		// Waits for the play request to finish; a PlayStatus of 0 means success.
		yield return StartCoroutine(GachaPlayDao.Using(SendGachaSeriesId, SendGachaType, SendGachaPlayNumber));
		if (GachaPlayDao.PlayStatus == 0)
		{
			gachaPlaySuccess();
		}
		else
		{
			gachaPlayFailure(GachaPlayDao.PlayStatus);
		}
	}

	private void gachaPlaySuccess()
	{
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventResultScene));
	}

	/// <summary>
	/// Maps status 1 to 4 to specific messages; any other non-zero value keeps the default message.
	/// Pressing OK always loads TopScene.
	/// </summary>
	private void gachaPlayFailure(int playStatus)
	{
		string msg = Message.GachaPlayExchangeImpossible;
		SceneName nextScene = SceneName.TopScene;
		switch (playStatus)
		{
		case 1:
			msg = Message.GachaPlayExchangeLackHeart;
			break;
		case 2:
			msg = Message.GachaPlayExchangeEventOver;
			break;
		case 3:
			msg = Message.GachaPlayExchangeAlreadyComplete;
			break;
		case 4:
			msg = Message.GachaPlayExchangeImpossible;
			break;
		}
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton(Message.OK, delegate
		{
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		});
		CommonPopupManager.ShowSmallPopupMessage(msg, null, 20, format);
	}
}
