/*
 * Draws an immediate-mode test panel that drives a networking, account, sound, notification and
 * web-view library by hand. The page flags select which of six tabs OnGUI draws under the menu bar
 * each GUI pass. Form values live in private fields that the GUI code reads and writes back every
 * pass, and button presses hand those fields to the library calls. Start seeds the fields from
 * PlayerPrefs and the library, and API writes the request fields back to PlayerPrefs so they
 * reappear on the next run. Request results arrive later through coroutine callbacks, which fill
 * the response, error and retry fields that the API tab shows.
 */
using System;
using SolteDor;
using SolteDor.Core;
using System.Collections.Generic;
using UnityEngine;

public class Test:MonoBehaviour
{
 

	//API通信 フォーム部品入力箇所	/////////////////////////////////
	private string url = "";
	/// <summary>
	/// JSON object text used as the request's post parameters; it is edited directly in the PARAM
	/// area and rebuilt by the Add and Clear buttons.
	/// </summary>
	private string postStr = "";
	private string response = "";
	private string error = "";
	private string getParamKey = "";
	private string getParamValue = "";
	private Dictionary<string, object> getParam = new Dictionary<string, object>();

	/// <summary>
	/// Retry callback and its flag are set only by the failure branch of the non-plain request; the
	/// flag makes the retry button appear on the API tab.
	/// </summary>
	private Action OnRetry;
	private bool isRetryPop = false;
	private string dlapUid = "";
	private string installToken = "";
	private string appliVersion = "";
	private string platformId = "";

	private VCHttpWebRequest www;
	/// <summary>
	/// Chooses PlainConnectStartAsync over ConnectStartAsync in API, and is saved to PlayerPrefs
	/// with the URL and post text.
	/// </summary>
	private bool isPlain = false;
	private string privteCode = "privteCode";
	private string password = "password";
	private string contentOriginParam = "{\"content_origin_param\":123}";
	////////////////////////////////////////


	//サウンド   フォーム部品入力箇所	/////////////////////////////////
	private string soundFileName = "";
	private bool isBGM = true;
	private bool isSE = false;
	private float volumeBGM		  = 1.0f;
	private float volumeSE		  = 1.0f;

	private float fadeOutTime	  = 0.2f;
	private bool  isMuteBGM		  = false;
	private bool  isMuteSE		  = false;

	/// <summary>
	/// Loop, cross-fade and fade-time settings edited on the sound tab; StartSound passes them only
	/// when playing BGM.
	/// </summary>
	VCSoundUtility.BGMOption soundOpt;




	/// ////////////////////////////////////////////////////
	/// プッシュ通知コードテスト
	/// ////////////////////////////////////////////////////
	string pushToken = "";
	string localNotificationMessage = "";
	string localNotificationTag = "";
	string localNotificationTime = "5";

	private WebViewObject webViewObject;
	string webViewUrl = "";

	/// <summary>
	/// One flag per tab, indexed in the same order as the menu buttons; the menu leaves exactly one
	/// flag true.
	/// </summary>
	bool[] page = new bool[6];

	/// <summary>
	/// Both values are computed once, in Start, so they do not follow
	/// later screen size changes. Screen.width is an int, so the division truncates before the
	/// result becomes a float: a width of 1000 gives 166, not 166.67.
	/// </summary>
	float ButtonWidth;
	float HalfWidth;


	// Use this for initialization
	void Start()
	{
		ButtonWidth = Screen.width / 6;
		HalfWidth = Screen.width / 2;
		url = PlayerPrefs.GetString("API_STR", "/vcd/contents/webroot/test_api.php");
		postStr = PlayerPrefs.GetString("POST_STR", "");
		// API stores this with bool.ToString, which writes "True" or "False"; bool.Parse ignores
		// case, so both round-trip, as does the "false" default.
		isPlain = bool.Parse(PlayerPrefs.GetString("IS_PLANE", "false"));


		// Identity and version fields start from the stored values and the plugin, but the text
		// boxes can then override them for a request.
		dlapUid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		installToken = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
		appliVersion = VCPlugin.GetAppliVersion(false);
		platformId = VCPlugin.GetPlatformID().ToString();

		volumeBGM = VCSoundUtility.GetVolume(VCSoundUtility.SoundType.BGM);
		volumeSE = VCSoundUtility.GetVolume(VCSoundUtility.SoundType.SE);

		isMuteBGM = VCSoundUtility.GetMute(VCSoundUtility.SoundType.BGM);
		isMuteSE = VCSoundUtility.GetMute(VCSoundUtility.SoundType.SE);

		// Shows the API tab first; every other flag keeps its default of false.
		page [0] = true;
	}


	/// <summary>
	///  API通信テスト
	/// </summary>
	///
	void API()
	{
		response = "";
		error = "";

		// Saved before the request starts, so the entered values come back on the next launch even
		// if this request fails.
		PlayerPrefs.SetString("API_STR", url);
		PlayerPrefs.SetString("POST_STR", postStr);
		PlayerPrefs.SetString("IS_PLANE", isPlain.ToString());

		Dictionary<string, object>	post = new Dictionary<string, object>();
		// With empty post text the empty dictionary is sent; otherwise the text is parsed as a
		// JSON object.
		if ( 0 < postStr.Length)
		{
			post = MiniJson.Deserialize(postStr) as Dictionary<string, object>;
		}

		// Writes the UID and install token typed into the form to the permanent store before the
		// request is built.
		VCPermanentDataCore.SetData(VCPermanentData.KEY.UID,dlapUid);
		VCPermanentDataCore.SetData(VCPermanentData.KEY.INSTALL_TOKEN,installToken);

		www = new VCHttpWebRequest();
		www.SetURL(url);
		www.SetRequestParam(post,getParam);
		
		
		// Both branches start the request as a coroutine and return at once; the lambda runs
		// later, when the request finishes.
		if ( isPlain)
		{
			StartCoroutine(www.PlainConnectStartAsync((ApiResponseInfo resp)=>{
				if (resp.result)
				{
					Debug.Log("Result:" + resp.result.ToString() + " : 【data】->" + resp.data + " 【url】->" + resp.url);

					response = resp.data;
					// The request object is dropped only on success; after a failure it stays
					// referenced.
					www = null;

				}
				else 
				{
					VCHttpWebRequest.ErrorStatus status = resp.errorInfo.errorStatus;
					
					if (status == VCHttpWebRequest.ErrorStatus.Timeout)
					{
						//タイムアウトの場合
						Debug.Log("タイムアウトしました");
					}
					else
					{
						Debug.Log("不明なエラーが発生しました");
					}
					
					// The plain branch reports every failure through the exception message and
					// sets no retry callback.
					error = resp.errorInfo.exception.Message;
					
				}
			}));
		}
		else
		{
			StartCoroutine(www.ConnectStartAsync((ApiResponseInfo resp)=>{

				if (resp.result)
				{

					Debug.Log("Result:" + resp.result.ToString() + " : 【data】->" + resp.data + " 【url】->" + resp.url);

					response = resp.data;
					www = null;
				}
				else 
				{
					VCHttpWebRequest.ErrorStatus status = resp.errorInfo.errorStatus;
					
					// Exception failures show the exception text, server-side statuses show
					// "code:message", and timeouts and unknown statuses only log.
					switch(status)
					{
						case VCHttpWebRequest.ErrorStatus.Timeout:
							//タイムアウトの場合
							Debug.Log("タイムアウトしました");
							break;
						case VCHttpWebRequest.ErrorStatus.Exception:
							error = resp.errorInfo.exception.Message;
							break;
						case VCHttpWebRequest.ErrorStatus.Transferred:
						case VCHttpWebRequest.ErrorStatus.Maintenance:
						case VCHttpWebRequest.ErrorStatus.ForceUpdate:
						case VCHttpWebRequest.ErrorStatus.ApiError:
							error = resp.errorInfo.code + ":" + resp.errorInfo.message;
							break;
						default:
							Debug.Log("不明なエラーが発生しました");
							break;

					}

					// Whatever the status, the library's retry action is kept and the retry button
					// is shown.
					OnRetry = resp.errorInfo.OnRetry;
					isRetryPop = true;
				}

			}));
		}
		
	}


	/// ///////////////////////////////////////////////////////////////////
	/// 引き継ぎテスト
	/// ///////////////////////////////////////////////////////////////////
	private void StartTrans()
	{

		Dictionary<string, object>	post = new Dictionary<string, object>();

		// The origin parameter text box must hold a JSON object; the default text yields a single
		// key.
		post = MiniJson.Deserialize(contentOriginParam) as Dictionary<string, object>;
		
		// Complete is called back when the transfer finishes and refreshes the identity fields.
		StartCoroutine(VCTransferUtility.StartTransfer(privteCode, password, "",Complete,post,null));

	}

	private void Complete(bool result, string resp ,VCHttpWebRequest.ErrorStatus status)
	{
		// Ignores the result and status and re-reads both values, so the form shows what the store
		// holds after the call, whether or not it succeeded.
		dlapUid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		installToken = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
	}





	/// ///////////////////////////////////////////////////////////////////
	/// ユーザ作成テスト
	/// ///////////////////////////////////////////////////////////////////
	private void UserRegist()
	{
		// CompleteRegist runs when registration finishes and, like Complete, reloads the UID and
		// install token from the store.
		StartCoroutine(VCUserRegisterUtility.StartRegister(CompleteRegist, null, null));

	}

	private void CompleteRegist(bool result, string resp ,ApiErrorInfo info)
	{
		dlapUid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		installToken = VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
	}




	///	/// ////////////////////////////////////////////////////////////////////
	/// サウンドテスト
	/// ////////////////////////////////////////////////////////////////////
	void StartSound()
	{
		if (isBGM)
		{
			// BGM playback takes the current options from the sound tab; SE playback takes none.
			VCSoundUtility.Play(soundFileName , VCSoundUtility.SoundType.BGM , soundOpt);
		}
		else 
		{
			VCSoundUtility.Play(soundFileName , VCSoundUtility.SoundType.SE);
		}
		
	}


	void StopSound()
	{
		if (isBGM)
		{
			// BGM stops with the fade time from the slider, from 0 to 10; SE always uses a fixed
			// 0.2.
			VCSoundUtility.Stop(VCSoundUtility.SoundType.BGM , fadeOutTime);
		}
		else 
		{
			VCSoundUtility.Stop(VCSoundUtility.SoundType.SE , 0.2f);
		}

	}



	void UnloadSoundClips()
	{
		VCSoundUtility.UnloadSoundClips(false);
	}

	void VolumeSet()
	{
		VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM , volumeBGM);
		VCSoundUtility.SetVolume(VCSoundUtility.SoundType.SE , volumeSE);
	}

	void MuteSet()
	{
		VCSoundUtility.SetMute(VCSoundUtility.SoundType.BGM , isMuteBGM);
		VCSoundUtility.SetMute(VCSoundUtility.SoundType.SE , isMuteSE);
	}


	/// //////////////////////////////////////////////////////////////////
	/// プッシュ通知
	/// //////////////////////////////////////////////////////////////////

	void SetPushToken()
	{
		//既存コードで対応できないので保留
	}

	void GetPushToken()
	{

		pushToken = VCPlugin.GetPushToken(false);
		Debug.Log(pushToken);
	}

	void SetLocalNotification()
	{
		// The time and tag text are converted with Convert.ToInt32, so both boxes must hold
		// integers or a FormatException is thrown before the plugin is called.
		VCPlugin.ReserveLocalPush(localNotificationMessage,System.Convert.ToInt32(localNotificationTime),System.Convert.ToInt32(localNotificationTag), "通知上部文言", "通知タイトル");
	}

	void CancelLocalNotification()
	{
		// Uses the same tag number as SetLocalNotification, so the reservation made under that tag
		// is the one cancelled.
		VCPlugin.CancelLocalPush(System.Convert.ToInt32(localNotificationTag));
	}

	void WebViewOpen()
	{

		// Each open makes a new view object; the Init callback only logs the messages the page
		// sends.
		webViewObject = VCWebViewUtility.CreateObject(null);

		webViewObject.Init(mes => {
                Debug.Log(mes);
            },false,
            "",
            null,
            null,
            null,
            false,
            null
            );
		VCWebViewUtility.VCSetMargines(webViewObject, 9,16,0.122f,0.121f,0.0765f );
		webViewObject.LoadURL("http://test.example:10080/test.html");
        webViewObject.SetVisibility(true);

	}

	void WebViewClose()
	{
		// Destroys the GameObject of the view made by the most recent WebViewOpen.
		DestroyImmediate (webViewObject.gameObject);
	}

	void OnGUI()
	{

		// Unity may call OnGUI several times per frame; the menu is drawn every time, then only
		// the tab whose flag is true.
		GUI_MENU();

		if (page[0] == true)
		{
			GUI_API();
		}

		if (page[1] == true)
		{
			GUI_Transfer();
		}

		if (page[2] == true)
		{
			GUI_Sound();
		}



		if (page[3] == true)
		{
			GUI_Push();
		}

		if (page[4] == true)
		{
			GUI_DeviceInfo();
		}

		if (page[5] == true)
		{
			GUI_WebView();
		}
	}

	private void GUI_MENU()
	{
		// Button x positions are multiples of ButtonWidth: at a width of 1000, ButtonWidth is 166
		// and the six buttons start at 0, 166, 332, 498, 664 and 830.
		if (GUI.Button(new Rect(ButtonWidth*0, 0, ButtonWidth, 50), "API"))
		{
			// Clears every flag except this button's index, so switching tabs never leaves two
			// sections drawn.
			for(int i=0; i<page.Length; i++)
			{
				page[i] = (i == 0) ? true:false;
			}
		}

		if (GUI.Button(new Rect(ButtonWidth*1, 0, ButtonWidth, 50), "User"))
		{
			for(int i=0; i<page.Length; i++)
			{
				page[i] = (i == 1) ? true:false;
			}
		}

		if (GUI.Button(new Rect(ButtonWidth*2, 0, ButtonWidth, 50), "Sound"))
		{
			for(int i=0; i<page.Length; i++)
			{
				page[i] = (i == 2) ? true:false;
			}
		}

		if (GUI.Button(new Rect(ButtonWidth*3, 0, ButtonWidth, 50), "push"))
		{
			for(int i=0; i<page.Length; i++)
			{
				page[i] = (i == 3) ? true:false;
			}
		}

		if (GUI.Button(new Rect(ButtonWidth*4, 0, ButtonWidth, 50), "Device"))
		{
			for(int i=0; i<page.Length; i++)
			{
				page[i] = (i == 4) ? true:false;
			}
		}

		if (GUI.Button(new Rect(ButtonWidth*5, 0, ButtonWidth, 50), "WebView"))
		{
			for(int i=0; i<page.Length; i++)
			{
				page[i] = (i == 5) ? true:false;
			}
		}

	}



	private void GUI_API()
	{
		//API 通信チェック処理
		GUILayout.BeginArea(new Rect(20, 50, Screen.width, Screen.height));
		// The toggle's return value is written back; without that assignment a click would be lost
		// on the next pass.
		isPlain = GUILayout.Toggle(isPlain, " : isPlain");
		GUILayout.EndArea();


		if (GUI.Button(new Rect(20, 80, 100, 50), "通信開始"))
		{
			API ();
		}


		// The retry button appears only after a failed non-plain request has supplied OnRetry.
		if ( isRetryPop == true)
		{
			if ( GUI.Button(new Rect(140,80,100,50),"リトライ"))
			{
				error = "";
				response = "";
				// Clears the old output first so the retried result is not mixed with the previous
				// one.
				OnRetry();
			}
		}

		GUILayout.BeginArea(new Rect(20, 150, Screen.width, Screen.height));	//渡すパラメータ群
		GUILayout.BeginHorizontal();
		GUILayout.Label ("API", GUILayout.Width(50));
		// Dividing by 1.2f makes the boxes five sixths of the screen wide: 1000 pixels gives about
		// 833.
		url = GUILayout.TextField(url, GUILayout.Width((Screen.width / 1.2f)) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label ("PARAM", GUILayout.Width(50));
		postStr = GUILayout.TextArea(postStr, GUILayout.Width((Screen.width / 1.2f)) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label ("RES", GUILayout.Width(50));
		GUILayout.TextArea(response, GUILayout.Width((Screen.width / 1.2f)) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label ("ERROR", GUILayout.Width(50));
		GUILayout.TextArea(error, GUILayout.Width((Screen.width / 1.2f)) );
		GUILayout.EndHorizontal();

		GUILayout.EndArea();


		GUILayout.BeginArea(new Rect(20, 270, Screen.width, Screen.height));	//渡すパラメータ群
		GUILayout.BeginHorizontal();
		GUILayout.Label ("dlap_uid", GUILayout.Width(100));
		// Screen.width/2 is integer division, so an odd width such as 1001 gives 500 before the
		// cast to float.
		dlapUid = GUILayout.TextField(dlapUid, GUILayout.Width((float)(Screen.width/2)) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label ("install_token", GUILayout.Width(100));
		installToken = GUILayout.TextField(installToken,  GUILayout.Width((float)(Screen.width/2)) );
		GUILayout.EndHorizontal();


		GUILayout.BeginHorizontal();
		GUILayout.Label ("appl_version", GUILayout.Width(100));
		appliVersion = GUILayout.TextField(appliVersion,  GUILayout.Width((float)(Screen.width/2)) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label ("platfor_id", GUILayout.Width(100));
		platformId = GUILayout.TextField(platformId,  GUILayout.Width((float)(Screen.width/2)) );
		GUILayout.EndHorizontal();

		GUILayout.EndArea();	//渡すパラメータ群


		//postパラメータ追加
		GUILayout.BeginArea(new Rect(20, 390, Screen.width, Screen.height));	//渡すパラメータ群
		GUILayout.Label ("AddParam");
		GUILayout.BeginHorizontal();
		GUILayout.Label ("Key", GUILayout.Width(50));
		getParamKey = GUILayout.TextField(getParamKey, GUILayout.Width(Screen.width/2) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label ("Value", GUILayout.Width(50));
		getParamValue = GUILayout.TextField(getParamValue, GUILayout.Width(Screen.width/2) );
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Add",GUILayout.Width(Screen.width/3)))
		{
			// Does nothing unless both key and value are non-empty; the fields are cleared only
			// after a successful add.
			if ( 0 < getParamKey.Length &&  0 < getParamValue.Length)
			{
				Dictionary<string, object>	post = new Dictionary<string, object>();
				if ( 0 < postStr.Length )post = MiniJson.Deserialize(postStr) as Dictionary<string, object>;
				// The value is added as a string, so Key "b", Value "2" on {"a":1} gives "b" a
				// string value; a key already present makes Dictionary.Add throw
				// ArgumentException.
				post.Add(getParamKey,getParamValue);
				postStr = MiniJson.Serialize(post);
				getParamKey = "";
				getParamValue = "";
			}
		}

		if ( GUILayout.Button("Clear",GUILayout.Width(Screen.width/3)))
		{
			// Clears only the post text; getParam and the key and value boxes are left as they
			// are.
			postStr = "";
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();	//渡すパラメータ群

	}






	void GUI_Transfer()
	{

		GUI.Label(new Rect(20,50,Screen.width,20), "TRANSFER_API : /user_transfer_api.php");
		GUI.Label(new Rect(20,70,Screen.width,20), "USER_REGIST_API : /user_registration_api.php");
		if (GUI.Button(new Rect(20, 90, 100, 50), "ユーザ作成開始"))
		{
			UserRegist();
		}

		if (GUI.Button(new Rect(120, 90, 100, 50), "引き継ぎ開始"))
		{
			StartTrans();
		}


		// The private code, password and origin parameter text are read by StartTrans when its
		// button is pressed.
		privteCode = GUI.TextField(new Rect(20, 150, 250, 30),privteCode);
		password = GUI.TextField(new Rect(20, 190, 250, 30),password);
		contentOriginParam = GUI.TextField(new Rect(20, 230, 250, 30),contentOriginParam);

		if (GUI.Button(new Rect(20, 270, Screen.width/2, 20), "変更を現在のUIDへセット"))
		{
			// Pushes the UID typed below into the permanent store without starting any request.
			VCPermanentDataCore.SetData(VCPermanentData.KEY.UID,dlapUid);
		}	

		if (GUI.Button(new Rect(20, 300, Screen.width/2, 20), "最新のUIDを再取得"))
		{
		 	dlapUid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		}	

		GUI.Label(new Rect(20,330,Screen.width,20), "UID");
		dlapUid = GUI.TextField(new Rect(20, 350, 250, 30),dlapUid);

		GUI.Label(new Rect(20,390,Screen.width,20), "installToken");
		// The return value is discarded, so edits to this box are undone on the next GUI pass; it
		// only displays the token.
		GUI.TextField(new Rect(20, 410, 250, 30),installToken);


	}

	
	private void GUI_Sound()
	{

		GUILayout.BeginArea(new Rect(20, 50, Screen.width, Screen.height));	
		GUILayout.Label("再生ファイル名");
		soundFileName = GUILayout.TextField(soundFileName,  GUILayout.Width(HalfWidth ) );
		// Each value is forced to the opposite of the other, so the two toggles act as a pair:
		// clicking either one flips the selection between BGM and SE.
		isBGM = GUILayout.Toggle(isBGM, " : BGM");
		isSE = !isBGM;

		isSE = GUILayout.Toggle(isSE, " : SE");
		isBGM = !isSE;

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("再生",GUILayout.Width(HalfWidth/2)))
		{
			StartSound();
		}

		if (GUILayout.Button("停止",GUILayout.Width(HalfWidth/2)))
		{
			StopSound();
		}
		GUILayout.EndHorizontal();
		GUILayout.Label("fadeOutTime :" + fadeOutTime);
		// Only StopSound reads this value, and only for BGM.
		fadeOutTime = GUILayout.HorizontalSlider(fadeOutTime,0.0f,10.0f, GUILayout.Width(HalfWidth ));

		if (GUILayout.Button("リソース破棄",GUILayout.Width(HalfWidth)))
		{
			UnloadSoundClips();
		}

		GUILayout.Space(30);
		GUILayout.Label("BGM:" + volumeBGM);
		volumeBGM = GUILayout.HorizontalSlider(volumeBGM,0.0f,1.0f, GUILayout.Width(HalfWidth ));

		GUILayout.Label("SE :" + volumeSE);
		volumeSE = GUILayout.HorizontalSlider(volumeSE,0.0f,1.0f, GUILayout.Width(HalfWidth ));

		if (GUILayout.Button("音量セット",GUILayout.Width(HalfWidth)))
		{
			VolumeSet();
		}

		GUILayout.Space(30);
		// Changes here update the options held in this component; they take effect on the next BGM
		// play.
		soundOpt.isLoop = GUILayout.Toggle(soundOpt.isLoop, "ループ再生");
		soundOpt.isCrossFade = GUILayout.Toggle(soundOpt.isCrossFade, "クロスフェード");
		GUILayout.Label("fadeTime :" + soundOpt.fadeTime);
		soundOpt.fadeTime = GUILayout.HorizontalSlider(soundOpt.fadeTime,0.0f,10.0f, GUILayout.Width(HalfWidth ));

		GUILayout.Space(30);
		if (GUILayout.Button("BGM MUTE",GUILayout.Width(HalfWidth)))
		{
			// Each press flips the stored flag and then reapplies both the BGM and SE mute states.
			isMuteBGM = !isMuteBGM;
			MuteSet();
		}
		if (GUILayout.Button("SE  MUTE",GUILayout.Width(HalfWidth)))
		{
			isMuteSE = !isMuteSE;
			MuteSet();
		}
		GUILayout.EndArea();
	}	








	void GUI_Push()
	{
		GUILayout.BeginArea(new Rect(20, 50, Screen.width, Screen.height));	
		GUILayout.Label("リモート関連");
		GUILayout.Space(30);
		if (GUILayout.Button("set",GUILayout.Width(HalfWidth/2)))
		{
			SetPushToken();
		}

		GUILayout.Space(30);
		if (GUILayout.Button("get",GUILayout.Width(HalfWidth/2)))
		{
			GetPushToken();
		}
		GUILayout.Space(30);
		GUILayout.Label("PushToken:"+pushToken);

		GUILayout.Label("ローカル関連");
		GUILayout.Space(30);
		GUILayout.Label("message");
		localNotificationMessage =GUILayout.TextField(localNotificationMessage,GUILayout.Width(HalfWidth));
		GUILayout.Label("tag");
		localNotificationTag = GUILayout.TextField(localNotificationTag,GUILayout.Width(HalfWidth));
		GUILayout.Label("Time");
		localNotificationTime = GUILayout.TextField(localNotificationTime,GUILayout.Width(HalfWidth));

		if (GUILayout.Button("Set",GUILayout.Width(HalfWidth/2)))
		{
			SetLocalNotification();
		}

		if (GUILayout.Button("Cansel",GUILayout.Width(HalfWidth/2)))
		{
			CancelLocalNotification();
		}
		GUILayout.EndArea();
	}


	private void GUI_DeviceInfo()
	{
		GUI.Label(new Rect(20,50,Screen.width,20), "PHONE_IDENTIFER_KEY");
		GUI.Label(new Rect(20,70,Screen.width,20), "TODO");
	
		GUI.Label(new Rect(20,100,Screen.width,20), "DEVICE_NAME");
		GUI.Label(new Rect(20,120,Screen.width,20), "TODO");


		GUI.Label(new Rect(20,150,Screen.width,20), "OS_VERSION");
		GUI.Label(new Rect(20,170,Screen.width,20), "TODO");

	
		GUI.Label(new Rect(20,200,Screen.width,20), "CARRIER");
		GUI.Label(new Rect(20,220,Screen.width,20), "TODO");

		GUI.Label(new Rect(20,250,Screen.width,20), "deviceToken");
		// Shows the PlayerPrefs value under "device_token", which is not the token that
		// GetPushToken fills.
		GUI.Label(new Rect(20,270,Screen.width,20), PlayerPrefs.GetString("device_token", null));
		

		GUI.Label(new Rect(20,300,Screen.width,20), "注意：VCPermanentDataに保存されたデータ");

	}

	private void GUI_WebView()
	{
        GUILayout.BeginArea(new Rect(20, 150, Screen.width, Screen.height));
        // Opening and closing are separate actions; each press of open creates another view.
        if (GUILayout.Button("open", GUILayout.Width(HalfWidth / 4)))
        {
            WebViewOpen();
        }
        GUILayout.Space(30);
        if (GUILayout.Button("close", GUILayout.Width(HalfWidth / 4)))
        {
            WebViewClose();
        }
        GUILayout.EndArea();
        
	}


}
