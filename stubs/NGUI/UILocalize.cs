// Stands in for NGUI's UILocalize: would set its widget's text from a key; the game only switches it off.
public class UILocalize : UnityEngine.MonoBehaviour
{
}
