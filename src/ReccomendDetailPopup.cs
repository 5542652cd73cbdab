/*
 * Shows a recommended story with its name, caption, cover image and a read button, all coloured
 * from the story's title, and starts that story when the button is pressed. Show looks up the
 * story by id and fills the panel. OnStoryButton then writes the session values and loads the
 * story scene, so Show must have run first.
 */
using UnityEngine;

public class ReccomendDetailPopup : MonoBehaviour
{
    [SerializeField]
    private Transform ReccomendDetailPanel;
    private MTitleDto mTitleDto;
    /// <summary>
    /// Set by Show; NextGstoryInfoSet and OnStoryButton both read it.
    /// </summary>
    private MGstoryDto Gstorydto;

    public void Show(int gstoryId, string caption)
    {
        this.Gstorydto = MasterDao.MGstoryDao.GetDto(gstoryId);
        this.NextGstoryInfoSet(caption);
    }

    public void NextGstoryInfoSet(string caption)
    {
        // The colours below come from the title record matching the story's TitleId.
        mTitleDto = MasterDao.MTitleDao.GetDto(Gstorydto.TitleId);

        ReccomendDetailPanel.Find("DetailLabel").GetComponent<UILabel>().text = Message.RecommendTitleMessage;
        ReccomendDetailPanel.Find("TitleLabel").GetComponent<UILabel>().text = Gstorydto.Name;
        ReccomendDetailPanel.Find("MessageLabel").GetComponent<UILabel>().text = caption;
        ReccomendDetailPanel.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.ReadButtonMessage;

        //色
        ReccomendDetailPanel.Find("DetailBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;
        ReccomendDetailPanel.Find("DetailLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
        ReccomendDetailPanel.Find("MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
        ReccomendDetailPanel.Find("TitleLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
        ReccomendDetailPanel.Find("MessageLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
        ReccomendDetailPanel.Find("ReadButton/Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
        ReccomendDetailPanel.Find("ReadButton").GetComponent<UISprite>().color = mTitleDto.BgColor4;

        //イメージテクスチャ設定
        StartCoroutine(CommonWebRequest.Texture(Gstorydto.ImgUrl, (Texture2D texture) =>
        {
            //イメージ画像生成
            ReccomendDetailPanel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
            ReccomendDetailPanel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
        }));
    }

    public void OnStoryButton()
    {
        int gstoryId = Gstorydto.GstoryId;

        //ストーリー情報取得
        int storyType = UserDao.GetGstoryContinueChapterStoryType(gstoryId);

        //セッション情報にセット
        SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);

        //ストーリー生成に必要なセッション情報セット
        StoryHelper.SetSpecialStorySession(Gstorydto.StoryType, storyType);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
