using UnityEngine;

/// <summary>
/// The mask that covers the play screen before the scene changes.
/// </summary>
public class MaskingTransitionPlayer : MonoBehaviour
{
    private static MaskingTransitionPlayer _Instance;

    [SerializeField]
    GameObject _mask;

    public static MaskingTransitionPlayer Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<MaskingTransitionPlayer>();
        }
        return _Instance;
    }

    void Awake()
    {
        _mask.SetActive(false);
    }

    public void Close()
    {
        _mask.SetActive(true);
    }
}
