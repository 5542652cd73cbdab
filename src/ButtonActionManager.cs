using UnityEngine;

/// <summary>
/// Shrinks a button a little while it is pressed. Turned off (enabled = false), the button keeps its
/// size.
/// </summary>
public class ButtonActionManager : MonoBehaviour
{
    private const float PRESSED_SCALE = 0.95f;

    private Vector3 mDefaultScale;
    private bool mIsPressed = false;

    void OnPress(bool isPressed)
    {
        if (!enabled || isPressed == mIsPressed)
        {
            return;
        }
        mIsPressed = isPressed;
        if (isPressed)
        {
            mDefaultScale = transform.localScale;
            transform.localScale = mDefaultScale * PRESSED_SCALE;
        }
        else
        {
            transform.localScale = mDefaultScale;
        }
    }
}
