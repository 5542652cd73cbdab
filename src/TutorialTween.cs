using UnityEngine;

/// <summary>
/// Score Displayの矢印を上下に動かすだけのクラス
/// </summary>
public class TutorialTween : TweenPosition
{
	void Awake ()
	{
		Vector3 pos = transform.localPosition;

        // Starts from the current position and moves 10 units down and back every half second.
        from = transform.localPosition;
        
        var toPos = new Vector3(pos.x, pos.y - 10, pos.z);
        to = toPos;

        style = Style.PingPong;

        animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        duration = 0.5f;
	}

	public void Reposition ()
	{
        // Call after layout moves the arrow, so the bounce is re-based on the new position.
        Vector3 pos = transform.localPosition;

        from = transform.localPosition;
        
        var toPos = new Vector3(pos.x, pos.y - 10, pos.z);
        to = toPos;
    }
}
