/*
 * Adds player-specific animation on top of Character. A normal AnimationController takes the
 * dribble, shoot, block and steal triggers, and a separate dunking Animator plays dunks.
 * SwitchToDunkingAnim and SwitchToNormalAnim swap which of the two objects is active and point the
 * shadow at the matching joint, so the two are shown one at a time. A dunk passes through
 * SwitchToDunkingAnim, which resets the dunking animator and enters the special-animation state,
 * then StartDunk and Dunk. Dunk playback can be slowed with SetDunkingAnimSpeed and restored with
 * ReleaseDunkAnimSlowMo.
 */
using UnityEngine;

namespace Garrovio.Environment
{
	public class Player : Character
	{
		//Dunking Anims
		private const string ANIM_DUNK_RESET = "Reset";
		private const string ANIM_DUNK_RUNINTRO = "StartIntro";
		private const string ANIM_DUNK_AIRTIME = "StartAirTime";
		private const string ANIM_DUNK_FAILED = "Failed";
		private const string ANIM_DUNK_SUCCESS = "Success";
		private const string ANIM_DUNK_SPEED = "AnimationSpeed";
		//Dribling Anims
		private const string ANIM_DRIBBLE_LEFT = "MoveLeft";
		private const string ANIM_DRIBBLE_RIGHT = "MoveRight";
		private const string ANIM_DRIBBLE_FORWARD = "MoveForward";
		private const string ANIM_SHOOT_TRIGGER = "Shoot";
		private const string ANIM_REARM = "Rearm";

		[SerializeField] private Transform blockHandPosition;
		[SerializeField] private Animator dunkingAnimator;
		[SerializeField] private Transform dunkingBallPosition;
		[SerializeField] private Transform shadowJoint;
		[SerializeField] private Transform dunkingShadowJoint;
		[SerializeField] private ParticleSystem performanceIncreaseVFX;

	// Use this for initialization
	public override void Initialize (Character enemy, Transform courtPosition) 
	{
		base.Initialize(enemy, courtPosition);
		// The null check lets a player without a dunking rig initialize. When the rig is present,
		// it starts hidden and the normal animator starts shown.
		if(dunkingAnimator != null)
		{
			dunkingAnimator.gameObject.SetActive(false);
			AnimationController.gameObject.SetActive(true);
		}
		shadow.SetTarget(shadowJoint);
	}
		#region Getters

		public Transform BlockHandPosition
		{
			get { return blockHandPosition; }
		}

		public Transform DunkingBallPosition
		{
			get{ return dunkingBallPosition; }
		}

		#endregion

		public override void OnEnemySidestepped ()
		{
		}

		public override void Shoot ()
		{
			AnimationController.SetTrigger(ANIM_SHOOT_TRIGGER);
		}

		public void PlayPerformanceIncreaseVFX()
		{
			performanceIncreaseVFX.Play();
		}	

		public void SetDunkingAnimPosition(Vector3 position)
		{
			dunkingAnimator.transform.position = position;
		}

		public void Block(bool sureBlock, int enemyOffset)
		{
			// A sure block overrides direction. Otherwise the sign of enemyOffset picks the
			// trigger: negative gives the right block, positive the left, and zero the straight
			// block. For example, enemyOffset -1 fires ANIM_BLOCK_RIGHT.
			if(sureBlock)
			{
				AnimationController.SetTrigger(ANIM_SURE_BLOCK);
			}
			else
			{
				if(enemyOffset < 0)
				{
					AnimationController.SetTrigger(ANIM_BLOCK_RIGHT);
				}
				else if(enemyOffset > 0)
				{
					AnimationController.SetTrigger(ANIM_BLOCK_LEFT);
				}
				else
				{
					AnimationController.SetTrigger(ANIM_BLOCK);
				}
			}
		}

		public override void Steal ()
		{
			AnimationController.SetTrigger(ANIM_STEAL);
		}

		protected override void TeleportToEnemy ()
		{
			base.TeleportToEnemy ();
			// Clears the sidestep offset after the base teleport, so later sidesteps count from
			// zero.
			sideStepPosition = 0;
		}

		#region Dunking

		/// <summary>
		/// Speed is the inverse of duration, which stretches playback by that factor. For example,
		/// duration 2 gives speed 0.5. Zero or negative durations become 10, giving speed 0.1 and
		/// avoiding a division by zero.
		/// </summary>
		public void SetDunkingAnimSpeed(float duration)
		{
			if(duration <= 0)
			{
				duration = 10;
			}

			dunkingAnimator.SetFloat(ANIM_DUNK_SPEED, 1f / duration);
		}

		/// <summary>
		/// Puts playback back to speed 1 after SetDunkingAnimSpeed changed it.
		/// </summary>
		public void ReleaseDunkAnimSlowMo()
		{
			dunkingAnimator.SetFloat(ANIM_DUNK_SPEED, 1);
		}

		public void SwitchToDunkingAnim()
		{
			// Hides the normal animator only if it is active, then shows the dunking rig and moves
			// the shadow to its joint before SetDunking sends the reset trigger.
			if(AnimationController.isActiveAndEnabled)
			{
				AnimationController.gameObject.SetActive(false);
			}

			dunkingAnimator.gameObject.SetActive(true);

			shadow.SetTarget(dunkingShadowJoint);
			SetDunking ();
		}
		
		public void SwitchToNormalAnim()
		{
			// Only an active dunking animator gets the reset trigger and is hidden. The normal
			// animator is shown in every case.
			if(dunkingAnimator.isActiveAndEnabled)
			{
				dunkingAnimator.SetTrigger(ANIM_DUNK_RESET);
				dunkingAnimator.gameObject.SetActive(false);
			}

			AnimationController.gameObject.SetActive(true);

			shadow.SetTarget(shadowJoint);

			// Returns the normal animator to the pose for currentState: OFFENCE gets the offensive
			// trigger, and any other state gets the defensive one.
			AnimationController.SetTrigger(currentState == State.OFFENCE ? ANIM_STATE_OFFENSIVE : ANIM_STATE_DEFENSIVE);
		}
		
		public void StartDunk(bool run)
		{
			// run chooses the running intro; false starts straight in the air-time phase.
			dunkingAnimator.SetTrigger(run ? ANIM_DUNK_RUNINTRO : ANIM_DUNK_AIRTIME);
		}
		
		public void Dunk(bool success)
		{
			dunkingAnimator.SetTrigger(success ? ANIM_DUNK_SUCCESS : ANIM_DUNK_FAILED);
		}
		
		public void SetDunking()
		{
			SetState(Player.State.SPECIAL_ANIMATION);
			dunkingAnimator.SetTrigger(ANIM_DUNK_RESET);
		}

		#endregion

		#region Dribbling

		public void DribbleLeft(OnMoveEnd movementEndDelegate, float speed)
		{
			AnimationController.SetTrigger(ANIM_DRIBBLE_LEFT);
			// Each dribble fires its animation trigger first, then hands the movement and the end
			// callback to the inherited sidestep or Move.
			SidestepLeft(false, movementEndDelegate, speed);
		}

		public void DribbleRight(OnMoveEnd movementEndDelegate, float speed)
		{	
			AnimationController.SetTrigger(ANIM_DRIBBLE_RIGHT);
			SidestepRight(false, movementEndDelegate, speed);
		}

		public void DribbleForward(Node node, OnMoveEnd movementEndDelegate = null)
		{
			AnimationController.SetTrigger(ANIM_DRIBBLE_FORWARD);
			Move(node, movementEndDelegate);
		}

		#endregion
	}
}
