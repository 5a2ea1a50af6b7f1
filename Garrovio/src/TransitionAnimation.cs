/*
 * Base for full-screen transitions. Initialize sets INACTIVE and hides the main animator object,
 * and Play fires its Play trigger. Subclasses set animationType and time the main animation
 * against the public callbacks, which drive backgrounds and speed lines and announce the end.
 */
using UnityEngine;

public class TransitionAnimation : MonoBehaviour {

	protected const string ANIM_MAINPLAY = "Play";

	public delegate void AnimationEvent(TransitionAnimation source);

	/// <summary>
	/// Subclasses invoke these delegates directly, so each one a subclass uses must be assigned
	/// before Play, or the call throws NullReferenceException.
	/// </summary>
	public AnimationEvent animationEndEvent;
	public AnimationEvent fadeInBG;
	public AnimationEvent fadeOutBG;
	public AnimationEvent startURSpeedLines;
	public AnimationEvent startULSpeedLines;
	public AnimationEvent endSpeedLines;

	[SerializeField] protected Animator mainAnimation;
	[SerializeField] protected TransitionBGType bgType;
	
	protected TransitionAnimationType animationType;

	protected enum State
	{
		INACTIVE,
		PLAYING,
		PLAYING_ALLOWEDQUEUE
	}
	protected State currentState;

	#region Getters

	public TransitionBGType BGType
	{
		get{ return bgType; }
	}

	public TransitionAnimationType AnimationType
	{
		get{ return animationType; }
	}

	#endregion

	#region Flow Controllers
	
	public virtual void Initialize() 
	{
		currentState = State.INACTIVE;
		mainAnimation.gameObject.SetActive(false);
	}
	
	#endregion

	public virtual void Play()
	{
		mainAnimation.SetTrigger(ANIM_MAINPLAY);
		currentState = State.PLAYING;
	}

}
