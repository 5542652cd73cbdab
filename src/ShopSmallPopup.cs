using UnityEngine;

/// <summary>
/// Shop small popup.
/// </summary>
public class ShopSmallPopup : MonoBehaviour
{
}
