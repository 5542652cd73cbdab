/// <summary>
/// What a feature banner opens. 0 opens nothing.
/// </summary>
public enum E_FeatureType
{
    FeatureStory = 1,
    TitleStory,
    PoetStory,
    StoryDetail,
    Stroll,
    WebView,
    SceneOpen,
}
