/*
 * Animates one court node marker through normal, bonus and timed-death states. SetDeath arms a
 * countdown, and FixedUpdate then advances it each step unless Pause is set. UpdateTimer waits out
 * the delay, then over the duration fills a radial image, spins the white marker, shifts the fill
 * from orange to red and fades in an X mark. When the fill is full it dispatches OnDeathNodeBurst
 * with the node index, then returns the marker to normal. nodeType is rewritten with each view
 * change, so NodeType always reports the marker's current role.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio.Environment
{
	public class PositionIndicator : MonoBehaviour
	{
		/// <summary>
		/// Green channel of the starting fill colour; with full red this gives orange, and the
		/// countdown lowers it to 0 to reach pure red.
		/// </summary>
		private const float ORANGE_G_VALUE = 0.5f;

		private enum State
		{
			NORMAL
			,DEATH_TIMED
			,DEATH_FULL
			,BONUS
		}

		/// <summary>
		/// positionIndex before any SetDeath. PositionSet keys start at -2, so -3 never matches a
		/// key.
		/// </summary>
		public const int INVALID_INDEX = -3;

		[SerializeField] private NodePositionType nodeType;
		[SerializeField] private GameObject targetIndicator;
		[SerializeField] private Image fill;
		[SerializeField] private Image xMarkImage;
		[SerializeField] private Transform whiteMarker;
		[SerializeField] private GameObject star;
		[SerializeField] private ParticleSystem collectVFX;
	
		private State currentState;
		private Vector3 currentRotationValue;
		private Color currentColor;
		/// <summary>
		/// Only the alpha of this white colour changes, to fade the X mark in and out.
		/// </summary>
		private Color currentAlpha;

		private float startScaleTime;
		private float endScaleTime;
		private float rowTotalTime;

		private float currentTimer;
		private int positionIndex;

		/// <summary>
		/// Read by FixedUpdate; PositionSet sets it on every indicator to freeze or resume all
		/// countdowns.
		/// </summary>
		public bool Pause;

		#region Accesors

		public NodePositionType NodeType
		{
			get { return nodeType; }
		}

		#endregion

		#region Flow Controllers

		private void Start () 
		{
			startScaleTime = 0;
			currentRotationValue = Vector3.zero;
			currentColor = Color.red;
			currentAlpha = Color.white;
			positionIndex = INVALID_INDEX;
			currentState = State.NORMAL;
			targetIndicator.SetActive(false);
			star.SetActive(false);
			Pause = false;
		}

		private void FixedUpdate () 
		{
			if(Pause)
				return;
			
			UpdateTimer();
		}

		#endregion

		public bool HasLapsed
		{
			// Before any SetDeath both values are zero, so this reads true.
			get{ return currentTimer >= rowTotalTime; }
		}

		#region Timer updates

		private void UpdateTimer()
		{
			if(currentState == State.DEATH_TIMED || currentState == State.DEATH_FULL)
			{
				// Time.deltaTime inside FixedUpdate gives the fixed timestep, so the countdown
				// advances per physics step.
				currentTimer += Time.deltaTime;
				float elapsedTime = (currentTimer - startScaleTime);
				
				// Branches are tested from the latest phase to the earliest: past 110% of the
				// duration the look resets, at 100% it turns full red, at or before the delay it
				// stays reset, and otherwise it interpolates. For example, with delay 1 and
				// duration 2, timer 2 gives elapsed 1, which means half fill, -180 degrees, green
				// 0.25 and alpha 0.5.
				if(elapsedTime >= endScaleTime + (endScaleTime * 0.1f))
				{
					fill.fillAmount = 0;
					currentRotationValue.z = 0;
					whiteMarker.localEulerAngles = currentRotationValue;
					
					currentColor.g = ORANGE_G_VALUE;
					fill.color = currentColor;
					
					currentAlpha.a = 0;
					xMarkImage.color = currentAlpha;
					
					SetState(State.NORMAL);
				}
				else if(elapsedTime >= endScaleTime)
				{
					SetState(State.DEATH_FULL);
					
					fill.fillAmount = 1;
					currentRotationValue.z = -360;
					whiteMarker.localEulerAngles = currentRotationValue;
					
					currentColor.g = 0;
					fill.color = currentColor;
					
					currentAlpha.a = 1;
					xMarkImage.color = currentAlpha;

					Common.Signal.Signal onNodeBurst = GameSignals.OnDeathNodeBurst;
					onNodeBurst.ClearParameters();
					onNodeBurst.AddParameter("DribblingNodeIndex", positionIndex);
					onNodeBurst.Dispatch();

					// Sets the timer exactly at the 110% threshold, so the next step takes the
					// reset branch and the burst is dispatched once per SetDeath.
					currentTimer = startScaleTime + endScaleTime + (endScaleTime * 0.1f);
				}
				else if (currentTimer <= startScaleTime)
				{
					fill.fillAmount = 0;
					currentRotationValue.z = 0;
					whiteMarker.localEulerAngles = currentRotationValue;
					
					currentColor.g = ORANGE_G_VALUE;
					fill.color = currentColor;
					
					currentAlpha.a = 0;
					xMarkImage.color = currentAlpha;
					
					// Only the view goes to NORMAL. currentState stays DEATH_TIMED so the timer
					// keeps running through the delay.
					UpdateNodeView(State.NORMAL);
				}
				else
				{
					// The fill is rounded to hundredths and written only when it changes; for
					// example, a ratio of 0.333 gives 0.33.
					float newFill = Mathf.Round((elapsedTime / endScaleTime) * 100) / 100;
					if(fill.fillAmount != newFill)
						fill.fillAmount = newFill;
					
					currentRotationValue.z = (elapsedTime / endScaleTime) * -360;
					whiteMarker.localEulerAngles = currentRotationValue;
					
					// Green falls linearly from 0.5 to 0 across the duration while the X mark
					// alpha rises from 0 to 1.
					currentColor.g = ((endScaleTime - elapsedTime) / endScaleTime) * ORANGE_G_VALUE;
					fill.color = currentColor;
					
					currentAlpha.a = (elapsedTime / endScaleTime);
					xMarkImage.color = currentAlpha;

					UpdateNodeView(State.DEATH_TIMED);
				}
			}
		}

		#endregion

		#region StateControllers

		public void ShowAcquire()
		{
			star.SetActive(false);
			// Hides the star and plays the collect effect and sound. nodeType stays BONUS until
			// another state is set.
			collectVFX.Play ();
			Common.Utils.Factory.Get<AudioPlayer>().PlaySFX(SFX.DribblingStar, 1f);
		}

		private void ResetAcquire()
		{
			star.SetActive(false);
		}

		public void SetNormal()
		{
			SetState(State.NORMAL);
		}

		public void SetBonus()
		{
			SetState(State.BONUS);
		}

		/// <summary>
		/// Arms the countdown without touching the view; the first UpdateTimer step chooses it.
		/// With the default duration 0, the first branch is met as soon as the delay passes, so the
		/// node goes back to normal without filling or dispatching the burst.
		/// </summary>
		public void SetDeath(int index, float timer, float delay = 0f, float duration = 0f)
		{
			currentState = State.DEATH_TIMED;
			startScaleTime = delay;
			endScaleTime = duration;
			rowTotalTime = timer;
			currentTimer = 0f;
			positionIndex = index;

			// In case timing is messed up in Data Point, correct timing
			if(rowTotalTime < startScaleTime + endScaleTime)
			{
				float empiricalDifference = startScaleTime + endScaleTime - rowTotalTime;
				if(startScaleTime > endScaleTime)
				{
					startScaleTime -= empiricalDifference;
				}
				else
				{
					endScaleTime -= empiricalDifference;	
				}
			}
		}

		private void SetState(State newState)
		{
			UpdateNodeView(newState);
			currentState = newState;
		}

		private void UpdateNodeView(State newState)
		{
			switch (newState)
			{
			case State.NORMAL:
				targetIndicator.SetActive(false);
				star.SetActive(false);
				nodeType = NodePositionType.NORMAL;
				break;
			case State.DEATH_TIMED:
				targetIndicator.SetActive(true);
				star.SetActive(false);
				nodeType = NodePositionType.DEATH;
				break;
			case State.DEATH_FULL:
				// DEATH_FULL keeps the indicator and star visibility that DEATH_TIMED set and only
				// reapplies the rotation and role.
				whiteMarker.localEulerAngles = currentRotationValue;
				nodeType = NodePositionType.DEATH;
				break;
			case State.BONUS:
				ResetAcquire();
				targetIndicator.SetActive(false);
				star.SetActive(true);
				nodeType = NodePositionType.BONUS;
				break;
			default:
				break;
			}
		}

		#endregion
	}
}
