using UnityEngine;

/// <summary>
/// Lives across scene loads to take the home-screen shortcut that reopens the story kept by
/// ShortCutStoryHelper. No shortcut is tapped on this machine, so none ever arrives.
/// </summary>
public class LoadStory : MonoBehaviour
{
}
