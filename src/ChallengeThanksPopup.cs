/*
 * Fills the thanks message and close label on Awake, and the close handler closes the popup
 * through the shared manager.
 */
using UnityEngine;

public class ChallengeThanksPopup : MonoBehaviour
{
  void Awake()
  {
    transform.Find("Label").GetComponent<UILabel>().text = Message.ChallengeThanksPopupLabel;
    transform.Find("Button/Label").GetComponent<UILabel>().text = Message.Close;
  }

  public void OnClose()
  {
    CommonPopupManager.ClosePopup();
  }
}
