/*
 * Holds the data behind one tappable banner, namely its layout type and one DTO, so a click
 * handler can read them from the clicked object. Init<T> stores the DTO in the single field that
 * matches its runtime type, and the other DTO fields stay null.
 */
using UnityEngine;

/// 各バナーで小さく作った
/// 基本的に必要なDto以外Nullが入る
public class HomeLayoutBannerItem : MonoBehaviour {
    /// <summary>
    /// 自身のレイアウトタイプ
    /// </summary>
    public HomeSceneController.E_HomeLayoutType _layoutType;
    #region バナーごとに使うDto
    public MHomeLayoutBannerDto _homeLayoutBannerDto;
    public MAnnounceBannerDto _announceBannerDto;
    public MBundleDto _bundleDto;
    public MFeatureGroupDto _featureDto;
    public RankingDto _rankingDto;
    public DailyFreeListDto _dailyFreeDto;
    #endregion バナーごとに使うDto

    /// <summary>
    /// Dtoをセットする
    /// </summary>
    /// <param name="dto">受け取ったDto</param>
    /// <param name="banner">自身のIHomeBanner</param>
    /// <param name="layoutType">自身のレイアウトタイプ</param>
    /// <typeparam name="T"></typeparam>
    public void Init<T>(T dto, IHomeBanner banner, HomeSceneController.E_HomeLayoutType layoutType) {
        // Types are checked in order and only the first match is stored. A DTO of any other type
        // leaves every DTO field unchanged, and a later Init call does not clear a field set by an
        // earlier one.
        _layoutType = layoutType;
        if (dto is MHomeLayoutBannerDto) {
            _homeLayoutBannerDto = dto as MHomeLayoutBannerDto;
        }else if (dto is MAnnounceBannerDto) {
            _announceBannerDto = dto as MAnnounceBannerDto;
        }else if (dto is MBundleDto) {
            _bundleDto = dto as MBundleDto;
        }else if (dto is MFeatureGroupDto) {
            _featureDto = dto as MFeatureGroupDto;
        }else if (dto is RankingDto) {
            _rankingDto = dto as RankingDto;
        }else if (dto is DailyFreeListDto) {
            _dailyFreeDto = dto as DailyFreeListDto;
        }
    }
}
