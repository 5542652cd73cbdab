using UnityEngine;

/// <summary>
/// HOMEバナー表示基底クラス
/// </summary>
public abstract class IHomeBanner : MonoBehaviour {
    /// <summary>
    /// 自身のDto
    /// </summary>
    public MHomeLayoutDto _homeLayoutDto;

    /// <summary>
    /// Dtoを受け取りコンポーネントにセットする
    /// </summary>
    /// <param name="homeLayoutDto"></param>
    public void SetLayoutData(MHomeLayoutDto homeLayoutDto) {
        // Subclasses read this later: HighlyRecommendContainer on a story tap,
        // HomeRecommendContainer when it opens its popup.
        _homeLayoutDto = homeLayoutDto;
    }
}
