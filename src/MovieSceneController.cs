/*
 * Logs a screen view, then plays the movie at the session-stored URL full screen with a black
 * background, skippable by input. It then loads the session-stored return scene, or HomeScene when
 * none is stored.
 */
using UnityEngine;

public class MovieSceneController : MonoBehaviour
{
    void Awake()
    {
        CommonSceneManager.AwakeScene();

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "MovieScene"));
    }

    void Start()
    {
        SetResolution.SettingFirstLeftOrientation();
        string movieUrl = SessionData.Get<string>(SessionDataKey.MOVIE_URL);

        SceneName returnScene = SessionData.Get<SceneName>(SessionDataKey.MOVIE_RETURN_SCENE, SceneName.HomeScene);

        SetResolution.ResetFirstLeftOrientation();

        // 動画再生
        Handheld.PlayFullScreenMovie(movieUrl, Color.black, FullScreenMovieControlMode.CancelOnInput);

        StartCoroutine(CommonSceneManager.LoadScene(returnScene));
    }
}
