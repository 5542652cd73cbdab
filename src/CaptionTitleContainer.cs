/*
 * Builds one home-screen section for a single title, taken from the first entry of the banner
 * list. It fills the header, an optional introduction badge, the title's introduction image and
 * logo, the caption, the prologue label and a main image. SetLayout stores titleId, which both tap
 * handlers read, so SetLayout must run first. ShowPopupTitleDetail puts the title id in session
 * data and loads the title scene. OnTapPrologue finds the title's first PROLOGUE page and loads
 * the story scene with that page's file as the story id.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaptionTitleContainer : IHomeBanner
{
	[SerializeField] private GameObject mTitleBannerBase;

	private int titleId;

	void Start()
	{

	}

	void Update()
	{

	}

	public void SetLayout( int layoutId, string displayLabel, string imageUrl, string IconImageUrl, IList<MHomeLayoutBannerDto> bannerList )
	{
		IList<MHomeLayoutBannerDto> homeLayoutBannerList = new List<MHomeLayoutBannerDto>();
		homeLayoutBannerList = bannerList;

        // A null or empty list hides the whole section.
        if (homeLayoutBannerList == null || homeLayoutBannerList.Count == 0) {
            Debug.LogError("homeLayoutBannerList is null");
            gameObject.SetActive(false);
            return;
        }
        
        // Only the first entry is used, and any further entries are ignored.
        MHomeLayoutBannerDto homeLayoutBannerDto = homeLayoutBannerList[0];
        titleId = homeLayoutBannerDto.TitleId;

		var titleDto = MasterDao.MTitleDao.GetDto( titleId );
        // If the title is missing, the method returns before anything is set, so the section stays
        // active with its prefab contents.
        if (titleDto == null) {
            return;
        }

		string titleIntroductionImageUrl = titleDto.IntroImgUrl;//登場作品
		string titleBadgeImageUrl        = titleDto.ImgUrl;

        if (displayLabel != "") {
            transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
        } else {
            transform.Find("ContentHeader").gameObject.SetActive(false);
        }

        // 1行目共通見出しアイコンを表示
        if (IconImageUrl != string.Empty) {
            // The header icon becomes a runtime UITexture of 22x22, filled asynchronously, and the
            // original UISprite is disabled.
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
            transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl, (Icon) => {
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
            });
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
            transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
        }

        var AdSprite = transform.Find("TitleBase/AdSprite").gameObject;

        // The badge text always uses the fixed dark colour, while its background colour comes from
        // the label data. A title without a label hides the badge.
        var IntroductionLabel = MasterDao.MTitleIntroductionLabelDao.GetDto(titleId);
        if (IntroductionLabel != null)
        {
            AdSprite.transform.Find("Label").GetComponent<UILabel>().text = IntroductionLabel.Label;
            AdSprite.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#0E143AFF"); //UI本体のハードコードを利用。ないと表示が崩れるため。
            AdSprite.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#0E143AFF");
            AdSprite.GetComponent<UISprite>().color = IntroductionLabel.BgColor;
        }
        else
        {
            AdSprite.SetActive(false);
        }

        var titleBaseSprite = transform.Find("TitleBase").gameObject;
		titleBaseSprite.AddComponent<LazyLoadTexture>().SetUrl(titleIntroductionImageUrl, (texture) => { 
		titleBaseSprite.transform.Find("Loading").gameObject.SetActive(false);
		titleBaseSprite.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
		titleBaseSprite.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
		});

		titleBaseSprite.AddComponent<LazyLoadTexture>().SetUrl(titleBadgeImageUrl, (texture) => {
			titleBaseSprite.transform.Find("TitleLogo").GetComponent<UITexture>().mainTexture = texture;
		});

		// Clearing tweenTarget stops the prologue button from tinting anything when pressed.
		transform.Find("PrologueSprite").GetComponent<UIButton>().tweenTarget = null;
		
		var textureObj = transform.Find ("Texture").gameObject;
		// With a header, the main image becomes 225 high, moves up 13 units and gets a 480x230
		// collider. For example, a y of 0 becomes 13.
		if (displayLabel != "") {
			textureObj.GetComponent<UITexture>().height = 225;
			float offsetY = textureObj.transform.localPosition.y;
			textureObj.transform.localPosition = new Vector3 (0, offsetY + 13f, 0);
			textureObj.GetComponent<BoxCollider> ().size = new Vector3 (480, 230, 0);
		}

        // This looks up the same title again. It is non-null here because the method returned
        // earlier otherwise.
        transform.Find("CaptionSprite/CaptionLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(titleId).Caption;
		transform.Find("PrologueSprite/PrologueLabel").GetComponent<UILabel>().text = Message.PrologueLabel;

		textureObj.GetComponent<UIButton>().tweenTarget = null;
		textureObj.gameObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl, (texture) => {
			textureObj.GetComponent<UITexture>().mainTexture = texture;
		});

		var uiWidget = transform.GetComponent<UIWidget>();
        uiWidget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.leftAnchor.relative = 0.5f;
        uiWidget.leftAnchor.absolute = 0;
        uiWidget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
        uiWidget.rightAnchor.relative = 0.5f;
        uiWidget.rightAnchor.absolute = 0;
        uiWidget.ResetAnchors();
        uiWidget.UpdateAnchors();

        // Both tappable parts carry a HomeLayoutBannerItem, which the handlers read through
        // UIButton.current.
        textureObj.gameObject.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.titleWithCaptionLayoutType);
        transform.Find("PrologueSprite").gameObject.AddComponent<HomeLayoutBannerItem>().Init(homeLayoutBannerDto, this, HomeSceneController.E_HomeLayoutType.titleWithCaptionLayoutType);
    }

	public void ShowPopupTitleDetail()
	{
		Debug.Log("CLICK.TITLEID:" + titleId);
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto ,UIButton.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
	}

    public void OnTapPrologue()
    {
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto ,UIButton.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        // titleIdに一致するtitlePageを取得、typePROLOGUEを探し遷移する
        var titlePage = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
        // The first PROLOGUE page wins. If there is none, the tap only reaches CallTapJoy.
        // Convert.ToInt32 throws a FormatException when File is not numeric.
        foreach (var dto in titlePage)
        {
            if (dto.Type == MTitleLayoutDto.TYPE.PROLOGUE) 
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, System.Convert.ToInt32(dto.File));
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
                return;
            }
        }
    }

	Color GetColor( string colorCode)
	{
		// The parse result flag is ignored, and the only caller passes a fixed #RRGGBBAA literal.
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
