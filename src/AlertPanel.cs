/*
 * Shows a child object named AlertPanel with texts from Message, fades it in over half a second
 * and, when its close button is tapped, hides it and runs the callback given to OnAlertPanel.
 * OnAlertPanel must run first, because it looks up the child transforms and stores the callback
 * that OnTapCloseButton reads.
 */
using UnityEngine;
using System;

public class AlertPanel : MonoBehaviour {
	Transform mLabel;
    Transform mCloseButton;
    Transform mCloseLabel;

    GameObject alertpanel;

    Action _callback;

    void Awake ()
    {
	}

	// Use this for initialization
	void start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnAlertPanel(Action callback)
    {
        _callback = callback;
        alertpanel = transform.Find("AlertPanel").gameObject;
        mLabel = alertpanel.transform.Find("Label");
        mCloseButton = alertpanel.transform.Find("CloseButton");
        mCloseLabel = mCloseButton.transform.Find("Label");

        mLabel.GetComponent<UILabel>().text = Message.AlertMessage;
        mCloseLabel.GetComponent<UILabel>().text = Message.Close;

        // The handler is bound by method name as a string, so renaming OnTapCloseButton stops the
        // tap from reaching it without any compile error.
        EventDelegate onCloseButtonTouchAction = new EventDelegate(this, "OnTapCloseButton");
        mCloseButton.GetComponent<UIEventTrigger>().onClick.Add(onCloseButtonTouchAction);

        SetTweenVisible(alertpanel.gameObject);

        alertpanel.SetActive(true);
    }

    public void OnTapCloseButton() {

		alertpanel.SetActive(false);
		CommonWebRequest.GetLoadingPanel().Invisibul();
		if (_callback != null) {
            mCloseButton.GetComponent<UIEventTrigger>().onClick.Clear();
            _callback();
		}
	}

    private void SetTweenVisible (GameObject gameObject) {
        TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
        tween.style = UITweener.Style.Once;
        tween.from = 0.0f;
        tween.to = 1.0f;
        tween.duration = 0.5f;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

}
