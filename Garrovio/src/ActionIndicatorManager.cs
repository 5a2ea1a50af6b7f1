/*
 * Shows and hides a set of action gesture images plus a direction arrow. SetActionIndicator fills
 * the images only during the BLOCKING game phase, SetActionOrientation turns the arrow, and
 * ClearActionIndicator makes every image transparent again while leaving the arrow as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using Garrovio.Gameplay;

public class ActionIndicatorManager : MonoBehaviour
{
	//Action Gestures
	[SerializeField]
	private Sprite[] actionSprite;

	[SerializeField]
	private Image[] actionImage;

	/// <summary>
	/// Indexed in step with actionImage, so it must have at least as many entries.
	/// </summary>
	[SerializeField]
	private Image[] actionOutline;

	[SerializeField]
	private GameObject actionArrowIndicator;

	[SerializeField]
	private Animator indicatorAnim;

	public void SetActionIndicator(bool isReverse)
	{
		indicatorAnim.enabled = true;

		if (GameStateManager.Instance.CurrentPhase.Equals(GamePhase.BLOCKING))
		{
			for (int i = 0; i < actionImage.Length; ++i)
			{
				actionImage[i].color = Color.white;
				actionOutline[i].color = Color.white;

				// Sprite 0 is used for the normal direction and sprite 1 when isReverse is true.
				actionImage[i].sprite = actionSprite[isReverse == false ? 0 : 1];
			}

			actionArrowIndicator.SetActive(true);
		}
		else
		{
			actionArrowIndicator.SetActive(false);
		}
	}
	
	public void SetActionOrientation(Quaternion orientation)
	{
		actionArrowIndicator.transform.rotation = orientation;
	}

	public void ClearActionIndicator()
	{
		indicatorAnim.enabled = false;

		for (int i = 0; i < actionImage.Length; ++i)
		{
			actionImage[i].color = Color.clear;
			actionOutline[i].color = Color.clear;
		}
	}
}
