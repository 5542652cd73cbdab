using UnityEngine;

/// <summary>
/// Shows the favourite (cart) state on the favourite button: its label and pin mark, with a small
/// pop of the mark when asked.
/// </summary>
public class FavoriteButtonController : MonoBehaviour
{
    /// <summary>
    /// お気に入り解除表示
    /// </summary>
    /// <param name="playAnimation">アニメーションを再生するか</param>
    public void SetFavoriteOff(bool playAnimation)
    {
        SetFavorite(Message.AddToCart, "story_detail_icon_pin_1", playAnimation);
    }

    /// <summary>
    /// お気に入り登録表示
    /// </summary>
    /// <param name="playAnimation">アニメーションを再生するか</param>
    public void SetFavoriteOn(bool playAnimation)
    {
        SetFavorite(Message.RemoveFromCart, "story_detail_icon_pin_2", playAnimation);
    }

    private void SetFavorite(string text, string spriteName, bool playAnimation)
    {
        transform.Find("Label").GetComponent<UILabel>().text = text;
        Transform mark = transform.Find("MarkSprite");
        mark.GetComponent<UISprite>().spriteName = spriteName;
        if (playAnimation)
        {
            TweenScale tween = mark.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }
}
