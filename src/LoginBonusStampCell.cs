/*
 * One day on the stamp card: Init picks the background and day label for the bonus type and shows
 * the stamp for past days, and the popup later stamps today's cell by animation or at once.
 */
using UnityEngine;

public class LoginBonusStampCell : MonoBehaviour
{
	[SerializeField]
	private GameObject[] backgroundObjList;

	[SerializeField]
	private UILabel[] dayLabelList;

	[SerializeField]
	private UISprite stampSprite;

	[SerializeField]
	private Animation thisAnimation;

	public void Init(int type, int day, bool stamped)
	{
		for (int i = 0; i < backgroundObjList.Length; i++)
		{
			backgroundObjList[i].gameObject.SetActive(i == type);
		}
		for (int j = 0; j < dayLabelList.Length; j++)
		{
			// Only the label at the type's index receives the day number.
			if (j == type)
			{
				dayLabelList[j].text = day.ToString();
			}
		}
		stampSprite.gameObject.SetActive(stamped);
	}

	public void PlayStampAnimation()
	{
		thisAnimation.Play();
	}

	public void ShowStampImmediate()
	{
		stampSprite.gameObject.SetActive(true);
	}
}
