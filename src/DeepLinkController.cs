using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives across scene loads and opens the scene a deep link names. A link names its scene by the
/// first part after the scheme or by a scene parameter, e.g. "app://TitleScene?title_id=3" or
/// "app://open?scene=TitleScene&amp;title_id=3"; a link naming no known scene opens the home.
/// </summary>
public class DeepLinkController : MonoBehaviour
{
    private const string PARAM_SCENE = "scene";
    private const string PARAM_TITLE_ID = "title_id";

    /// <summary>
    /// Takes the link out of the session and moves to its scene. An empty link does nothing.
    /// </summary>
    public void MoveScene(string uri)
    {
        SessionData.Delete(SessionDataKey.DEEP_LINK_START_FLAG);
        SessionData.Delete(SessionDataKey.DEEP_LINK_URI);
        if (string.IsNullOrEmpty(uri))
        {
            return;
        }

        string rest = uri;
        int scheme = rest.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0)
        {
            rest = rest.Substring(scheme + 3);
        }
        string query = "";
        int question = rest.IndexOf('?');
        if (question >= 0)
        {
            query = rest.Substring(question + 1);
            rest = rest.Substring(0, question);
        }
        Dictionary<string, string> param = StringUtility.ParseQueryString(query);
        string sceneText = param.ContainsKey(PARAM_SCENE) ? param[PARAM_SCENE] : rest.Split('/')[0];

        SceneName scene;
        if (!Enum.TryParse(sceneText, out scene) || !Enum.IsDefined(typeof(SceneName), scene) || scene == SceneName.TopScene)
        {
            scene = SceneName.HomeScene;
        }
        int titleId;
        if (scene == SceneName.TitleScene && param.ContainsKey(PARAM_TITLE_ID) && int.TryParse(param[PARAM_TITLE_ID], out titleId))
        {
            SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        }
        StartCoroutine(CommonSceneManager.LoadScene(scene));
    }
}
