/*
 * Fills a home layout with past release stories, adding one Story2Base row for each
 * PastReleaseStoryInfoDto in NewTabDao.PastReleaseStoryInfoList. Rows are built one after another,
 * each waiting for its own banner coroutine, and the Table is repositioned one frame after the
 * last row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PastReleaseStoryContainer : IHomeBanner
{

  [SerializeField]
  private GameObject mStoryBannerBase;

  public IEnumerator SetHomeBanner(MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, string displayLabel, string name
      , int popupId, string IconImageUrl)
  {
    if (NewTabDao.PastReleaseStoryInfoList != null && NewTabDao.PastReleaseStoryInfoList.Count > 0)
    {
      int indexBanner = 0;
      foreach (PastReleaseStoryInfoDto dto in NewTabDao.PastReleaseStoryInfoList)
      {
          // Each yield return waits for its row to finish, so the rows keep the order of the list.
          yield return StartCoroutine(CreateBanner(indexBanner, dto, homeLayoutDto, layoutId, layoutType, popupId));
          indexBanner++;
      }
    }

    // 取得した時点ではスクリーンセーバーが起動していない時がある
    yield return null;
    // This repositioning also runs when the list is empty or null.
    gameObject.transform.Find("Table").GetComponent<UITable>().Reposition();
  }

  private IEnumerator CreateBanner(int index, PastReleaseStoryInfoDto dto, MHomeLayoutDto homeLayoutDto, int layoutId, int layoutType, int popupId)
  {

    // Stories missing from the MGstory master are dropped; the rest become banner DTOs built from
    // the keys hlid, tid and gsid.
    IList<MHomeLayoutBannerDto> sectionList = new List<MHomeLayoutBannerDto>(dto.GstoryList.Count);
    foreach (StoryInfoDto storyDto in dto.GstoryList)
    {
      MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(storyDto.GstoryId);
      if (gstoryDto != null)
      {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("hlid", homeLayoutDto.HomeLayoutId.ToString());
        dictionary.Add("tid", gstoryDto.TitleId.ToString());
        dictionary.Add("gsid", storyDto.GstoryId.ToString());
        sectionList.Add(new MHomeLayoutBannerDto(dictionary));
      }
    }

    string releaseMonth = string.Format(Message.NewReleaseMonth, dto.ReleaseMonth.ToString());

    GameObject story2BaseLayout = (GameObject)Instantiate(Resources.Load("Prefabs/Scene/Home/Layout/Story2Base"));
    // Rows are named by one-based index padded to two digits: index 0 becomes 01 and index 11
    // becomes 12.
    story2BaseLayout.name = (index + 1).ToString("00");
    story2BaseLayout.transform.parent = this.gameObject.transform.Find("Table");
    story2BaseLayout.transform.localPosition = new Vector3(0, 0, 0);
    story2BaseLayout.transform.localScale = new Vector3(1, 1, 1);
    // The banner coroutine receives the month label and the section list; its other arguments are
    // fixed values.
    yield return StartCoroutine(story2BaseLayout.GetComponent<Story2BaseContainer>().SetHomeBanner(layoutId
     , 13
     , releaseMonth
     , ""
     , popupId
     , ""
     , sectionList));

    // 表示条件を保存
    // 別レイアウトでも「もっと見る」で移動して新着一覧か過去作一覧かを出し分ける設定を行うため登録
    story2BaseLayout.GetComponent<Story2BaseContainer>().SetLayoutData(homeLayoutDto);

  }
}
