/*
 * Scales, layers and tints a character image, and scales and fades a companion sprite, according
 * to how far this object sits horizontally from its parent's center. The values are recomputed in
 * Start and then only on frames where the local position has changed.
 */
using UnityEngine;

public class TitleMainChara : MonoBehaviour {
    private const float CHARA_CELL = 110;

    [SerializeField]
    private UITexture       texture;
    [SerializeField]
    private UILabel         comingSoonLabel;
    [SerializeField]
    private UISprite        spriteFreeAnnnounce;
    private Vector3 beforePosition;

    /// <summary>
    /// Captured once in Start; when set, the image isn't reset to white near the center.
    /// </summary>
    private bool isCommingSoon;

    private void Start() {
        if (comingSoonLabel.gameObject.activeSelf) {
            isCommingSoon = true;
        }

        ChangePosition();
    }

    private void Update() {
        if (this.beforePosition != this.transform.localPosition) {
            ChangePosition();
        }
    }

    private void ChangePosition() {
        this.beforePosition = this.transform.localPosition;
        float distanceFromCenter = Mathf.Abs(this.transform.localPosition.x);

        if (distanceFromCenter < CHARA_CELL) {
            float changeValue = 0.1f;
            // Grows linearly toward the center: distance 55 gives 0.1 × 55 / 110 = 0.05, scale
            // 0.95; the center gives 1.0.
            changeValue = changeValue * (CHARA_CELL - distanceFromCenter) / CHARA_CELL;
            texture.transform.localScale = new Vector3(
                0.9f + changeValue,
                0.9f + changeValue,
                1.0f);

            float anotherChangeValue = 0.3f;
            // Same ramp with a range of 0.3: the sprite reaches scale and alpha 1.0 at the center
            // and 0.85 at distance 55.
            anotherChangeValue = anotherChangeValue * (CHARA_CELL - distanceFromCenter) / CHARA_CELL;
            

            spriteFreeAnnnounce.transform.localScale = new Vector3(
                0.7f + anotherChangeValue,
                0.7f + anotherChangeValue,
                1.0f);

            spriteFreeAnnnounce.color = new Color(spriteFreeAnnnounce.color.r, spriteFreeAnnnounce.color.g, spriteFreeAnnnounce.color.b, 0.7f + anotherChangeValue);

        } else {
            texture.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            // Sprite alpha isn't set here and keeps its last value.
            spriteFreeAnnnounce.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }

        // Closer bands draw on top; the label is always one above the image.
        if (distanceFromCenter < 55) {
            this.texture.depth = 21;
            this.comingSoonLabel.depth = 22;
        } else if (distanceFromCenter < 165) {
            this.texture.depth = 11;
            this.comingSoonLabel.depth = 12;
        } else if (distanceFromCenter < 275) {
            this.texture.depth = 8;
            this.comingSoonLabel.depth = 9;
        } else {
            this.texture.depth = 6;
            this.comingSoonLabel.depth = 7;
        }

        if (distanceFromCenter < 55) {
            if (!isCommingSoon) {
                texture.color = Color.white;
            }
        } else {
            // Fades with distance: 55 gives about 0.69, 240 gives 0.3. Below 55, a coming-soon
            // image keeps its last tint.
            float changeValue = 0.8f - distanceFromCenter / 240 / 2;
            texture.color = new Color(changeValue, changeValue, changeValue);
        }
    }
}
