/*
 * Gaze transition whose type is taken from the serialized gazeType, so it reports whatever type is
 * set on it.
 */
using UnityEngine;
using System.Collections;

public class TransitionGaze : TransitionAnimation {

	[SerializeField] private TransitionAnimationType gazeType;

	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = gazeType;
		base.Initialize();
	}
	
	public override void Play()
	{
		StartCoroutine(PlaySequence());
	}
	
	/// <summary>
	/// Timeline: fade-in at 0, animation shown at 0.1 s, hidden at 0.5 s, then end event and
	/// fade-out. No speed lines or sound.
	/// </summary>
	private IEnumerator PlaySequence()
	{
		currentState = State.PLAYING;
		
		fadeInBG(this);

		yield return new WaitForSeconds(0.1f);

		mainAnimation.gameObject.SetActive(true);
		mainAnimation.SetTrigger(ANIM_MAINPLAY);

		yield return new WaitForSeconds(0.4f);
		
		mainAnimation.gameObject.SetActive(false);

		animationEndEvent(this);
		fadeOutBG(this);
	}
	
	#endregion
}
