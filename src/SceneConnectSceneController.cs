using UnityEngine;

/// <summary>
/// The start of SceneConnectScene, the empty scene CommonSceneManager passes through: it goes on
/// at once to the scene chosen before.
/// </summary>
public class SceneConnectSceneController : MonoBehaviour
{
    void Start()
    {
        CommonSceneManager.Connect();
    }
}
