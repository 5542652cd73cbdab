/*
 * Builds the scrolling chat list by hand: each Add method instantiates a prefab under _ChildRoot,
 * places it at the static cursor _Y and moves _Y down by the item's height, so items stack
 * downward in call order. The static isSpace flag, set after plain text, adds an extra 70-unit gap
 * before the next cloud, stamp or speech. The _core coroutines add an item, wait a frame and
 * scroll to the bottom; ChatController uses them for tap-by-tap lines and the plain methods for
 * restoring. When scrolling stops, OnCenterChanged is raised for the controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;

public class ChatDialog : MonoBehaviour {

	private static ChatDialog _Instance;

	public delegate void CenterChangedHandler (GameObject center_child);
	
	public event CenterChangedHandler OnCenterChanged;
	ScriptEngine.SelectChoiceHandler _OnSelectChoice;
	List <GameObject> _ChoiceObjects;

	[SerializeField] private UIScrollView _ScrollView;
	[SerializeField] private Transform _ChildRoot;
	[SerializeField] private UIScrollBar _ScrollBar;
	[SerializeField] private GameObject _Indicator;
	[SerializeField] private GameObject _DisableMask;
	[SerializeField] private UICenterOnChild _CenterChildComp;
	[SerializeField] private UILabel _StoryTitle;

	string _FullText;

	public const int COMMENT_INIT_Y = -60;
	/// <summary>
	/// Layout cursor shared by all Add methods; it only decreases, and Clear_Core leaves it
	/// unchanged.
	/// </summary>
	public static float _Y = COMMENT_INIT_Y;				
	public int _ColumMax = 23;
	public static bool _isPreSpeech = false;		//! 直前の描画の状態保存
	public static bool _isPreCloud = false;		//! 直前の描画の状態保存

	public static bool isSpace = false;			//! 行感覚を開けるか否か
	public int _count;
	
	/// <summary>
	/// Same cached lookup as ChatController.Singleton.
	/// </summary>
	public static ChatDialog Singleton()
	{
		if (_Instance == null) {
			_Instance = FindObjectOfType<ChatDialog>();
		}
		return _Instance;
	}
	
	/// <summary>
	/// Center events come only from scroll stops hooked here; the reverse button is hidden if that
	/// path exists.
	/// </summary>
	void Awake()
	{
		_ScrollView.onStoppedMoving = onStoppedMoving;
		Transform reverseBtn = transform.Find("Panel(Title)/reverseButton");
		if ( reverseBtn != null) {
			reverseBtn.gameObject.SetActive(false);
		}
	}

	public UITexture _BackGroundImg;
	public GameObject _DefaultBackground;
	public UITexture _HeaderImg;
	public GameObject _DefaultHeaderImg;

	/// <summary>
	/// A missing or unreadable file leaves mainTexture null and turns on the default background; a
	/// loaded image does not turn the default off.
	/// </summary>
	public void SetBackgroundImg(string img_full_path)
	{
		_BackGroundImg.mainTexture = FileUtility.Texture2DFromFile( img_full_path, 0, 0);
		if (_BackGroundImg.mainTexture == null) {
			_DefaultBackground.SetActive(true);
		}
	}

	public void SetHeaderImg(string img_full_path)
	{
		_HeaderImg.mainTexture = FileUtility.Texture2DFromFile( img_full_path, 0, 0);
		if (_HeaderImg.mainTexture == null) {
			_DefaultHeaderImg.SetActive(true);
		}
	}

	public void DisableScroll()
	{
		_ScrollView.enabled = false;
	}

	public void EnableScroll()
	{
		_ScrollView.enabled = true;
	}

	/// <summary>
	/// Sends ChatController.mainChatObject, set by the resume loop, rather than the child under the
	/// center; nothing is sent until it is set.
	/// </summary>
	private void onStoppedMoving()
	{
		if (OnCenterChanged != null && ChatController.mainChatObject != null ) {
			OnCenterChanged(ChatController.mainChatObject);
		}
	}

	ScriptEngine.ArticleImage[] _Images;
	
	public void Clear(){
		StartCoroutine (Clear_Core());
	}

	/// <summary>
	/// Jumps the view so the newest item at the bottom is visible.
	/// </summary>
	public IEnumerator AddScroll(){
		_ScrollView.ResetPositionToBottom();
		yield return null;
	}
	
	/// <summary>
	/// Destroys all items, then over two frames sets the scroll bar to 1 and then 0 and resets the
	/// panel's clip offset and position to zero.
	/// </summary>
	private IEnumerator Clear_Core()
	{
		NGUITools.DestroyChildren(_ChildRoot);
		_count = 0;
		yield return null;

		_ScrollBar.value = 1.0f;
		yield return null;
		_ScrollBar.Set(0.0f, true);
		_ScrollView.gameObject.GetComponent< UIPanel >().clipOffset = new Vector2 (0, 0);
		_ScrollView.transform.localPosition =new Vector3 (0, 0, 0);
	}

	//! Text
	public GameObject AddText(ScriptEngine.Line line_data, string msg)
	{
		// Plain text gets no gap before it but sets isSpace, so the next cloud, stamp or speech
		// sits 70 lower. Example: _Y at -60 and a text 40 high leave _Y at -100; a following
		// speech is placed at -170.
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Scene/ChatPlay/ChatNormal"));
		obj.transform.parent = _ChildRoot;
		ChatNormalLine comp = obj.GetComponent<ChatNormalLine>();
		ChatScrollItem item = obj.GetComponent<ChatScrollItem>();

		comp.Set(msg);
		item.Set (line_data);

		obj.transform.localPosition = new Vector3(0, _Y, 0);
		obj.transform.localScale = Vector3.one;

		isSpace = true;

		_Y -= comp._Height;

		return obj;
	}

	/// <summary>
	/// Scrolls only if an item was created.
	/// </summary>
	public IEnumerator AddText_core(ScriptEngine.Line line_data, string msg)
	{
		GameObject ret = AddText (line_data, msg);
		if (ret != null) {
			yield return null;
			yield return StartCoroutine(AddScroll());
		}
		yield break;
	}
	
	//! Cloud
	public GameObject AddCloud(ScriptEngine.Line line_data, string msg)
	{
		if (isSpace) {
			_Y -= 70;
		}

		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Scene/ChatPlay/ChatCloud"));
		obj.transform.parent = _ChildRoot;
		ChatCloud cloud = obj.GetComponent<ChatCloud>();
		ChatScrollItem item = obj.GetComponent<ChatScrollItem>();

		cloud.Set(msg);
		item.Set (line_data);
		
		obj.transform.localPosition = new Vector3(0, _Y, 0);
		obj.transform.localScale = Vector3.one;
		
		isSpace = false;
		_Y -= cloud._Height;
		return obj;
	}

	public IEnumerator AddCloud_core(ScriptEngine.Line line_data, string msg)
	{
		GameObject ret = AddCloud(line_data, msg);
		if (ret != null) {
			yield return null;
			yield return StartCoroutine(AddScroll());
		}
		yield break;
	}

	//! Stamp
	public GameObject AddStamp(string speaker, string imageFileName)
	{
		if (isSpace) {
			_Y -= 70;
		}

		// No line data is set on a stamp item.
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Scene/ChatPlay/ChatStamp"));
		obj.transform.parent = _ChildRoot;
		ChatStamp stamp = obj.GetComponent<ChatStamp>();

		// Set receives true when the speaker equals UserDao.FirstName, false otherwise.
		if (speaker == UserDao.FirstName) {                                                                                                                        
			stamp.Set(speaker, imageFileName, true);
		}else {
			stamp.Set(speaker, imageFileName, false);
		}
		
		obj.transform.localPosition = new Vector3(0, _Y, 0);
		obj.transform.localScale = Vector3.one;
		
		isSpace = false;
		_Y -= stamp._Height;

		return obj;
	}

	/// <summary>
	/// Unlike the other _core methods it scrolls without checking the result.
	/// </summary>
	public IEnumerator AddStamp_core(string speaker, string imageFileName)
	{
		AddStamp (speaker, imageFileName);
		yield return null;
		yield return StartCoroutine(AddScroll());
	}

	//! Serifu　（台詞）
	public GameObject AddSpeech(ScriptEngine.Line line_data, string msg, List<string> images)
	{
		if (isSpace) {
			_Y -= 70;
		}

		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/Scene/ChatPlay/ChatSerifu"));
		obj.transform.parent = _ChildRoot;
		ChatFukidashi chat_fukidasi = obj.GetComponent<ChatFukidashi>();
		ChatScrollItem item = obj.GetComponent<ChatScrollItem>();
		
		obj.transform.localPosition = new Vector3(0, _Y, 0);
		obj.transform.localScale = Vector3.one;

		string iconFileName = "";
		string heroineFileName = "";
		string stampFileName = "";

		// Each name is tested against all three kinds and the last match of each kind wins; empty
		// or null names are skipped.
		foreach (var img in images) {
			if (string.IsNullOrEmpty(img) == false) {
				if ( ChatController.IsIconImageName(img) ) {
					iconFileName = img;
				}
				if ( ChatController.IsHeroineImageName(img) ) {
					heroineFileName = img;
				}
				if ( ChatController.IsStampImageName(img) ) {
					stampFileName = img;
				}
			}
		}

		// The player's own lines use the heroine image, others the icon image; both pass the stamp
		// image.
		if (line_data.articleText.Speaker == UserDao.FirstName) {
			chat_fukidasi.Set(line_data.articleText.Speaker, line_data.articleText.Message, heroineFileName, stampFileName, true);
		}else {
			chat_fukidasi.Set(line_data.articleText.Speaker, line_data.articleText.Message, iconFileName, stampFileName, false);
		}
		
		item.Set (line_data);

		isSpace = false;
		_Y -= chat_fukidasi._Height;


		return obj;
	}

	public IEnumerator AddSpeech_core(ScriptEngine.Line line_data, string msg, List<string> images)
	{
		GameObject ret = AddSpeech (line_data, msg, images);
		if (ret != null) {
			yield return null;
			yield return StartCoroutine(AddScroll());
		}
		yield break;
	}

	/// <summary>
	/// A 50-unit gap with no item; isSpace is left unchanged.
	/// </summary>
	public void AddEmpty() {
		_Y -= 50;
	}

	/// <summary>
	/// The caller supplies the height, since no component of the object is read.
	/// </summary>
	public void AddChild (GameObject obj, float height) {
		obj.transform.parent = _ChildRoot;
		obj.transform.localScale = Vector3.one;
		
		obj.transform.localPosition = new Vector3(0, _Y, 0);
		_Y -= height;
	}

	public void SetTitle(string title){
		_StoryTitle.text = title;
	}

	/// <summary>
	/// Last child in hierarchy order, or null on an empty list; ChatController compares it with the
	/// centered item to detect the end.
	/// </summary>
	public GameObject GetEndOfChild() {
		if (_ChildRoot.childCount == 0) {
			return null;
		} else {
			return _ChildRoot.GetChild(_ChildRoot.childCount - 1).gameObject;
		}
	}
}
