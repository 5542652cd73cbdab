/*
 * Sets up an endless pulse when the object awakes: x and y scale swing between 0.8 and 1.2 with z
 * kept at 1, in a half-second ease-in-out ping-pong. Stop halts the pulse and puts the scale back
 * to 1.
 */
using UnityEngine;

public class TutorialPageTween : TweenScale
{
	void Awake ()
	{
		enabled = true;

		Vector3 scale = Vector3.one;

        var from = new Vector3(scale.x - .2f, scale.y - .2f, scale.z);
        this.from = from;

        var to =  new Vector3(scale.x + .2f, scale.y + .2f, scale.z);
        this.to = to;

        style = Style.PingPong;

        animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        duration = 0.5f;
	}

    // 待機用
	public void Stop ()
	{
        enabled = false;
        transform.localScale = Vector3.one;
    }
}
