/*
 * Judges one shot at the hoop with a small state machine fed by three triggers that Initialize
 * registers for the ball. Shooting arms it. Entering the entry trigger marks a shot to confirm,
 * and leaving through the exit trigger afterwards scores with sound, net animation, success effect
 * and OnBallShoot. Reaching the exit while still SHOOTING, or the floor while SHOOTING, counts as
 * a miss. A floor hit always ends in DEAD and dispatches OnBallBounce, and Reset returns the
 * machine to IDLE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Garrovio.Environment
{
	public class Ring : MonoBehaviour
	{
		private const string NET_ANIM_SHOT = "Shot";
		private const string NET_ANIM_MISS = "Miss";

		private const float CALLBACK_TIMEOUT = 5.0f;

		[SerializeField] private Transform shotTarget;
		[SerializeField] private Transform missTarget;

		[SerializeField] private EnvironmentTrigger shotEntryTrigger;
		[SerializeField] private EnvironmentTrigger shotExitTrigger;
		[SerializeField] private EnvironmentTrigger floorTirgger;

		[SerializeField] private Animator netAnimation;

		private Ball ball;

		private enum State
		{
			IDLE
			,SHOOTING
			,SHOT_TO_CONFIRM
			,SHOT_CONFIRMED
			,DEAD
		}
		private State currentState;

		/// <summary>
		/// World-space offsets added to the shot target's position by DunkingPosition and
		/// DunkingPosition2.
		/// </summary>
		private static readonly Vector3 DUNK_OFFSET = new Vector3(-3.2649999f, -2.7935f, -5.4260001f);
		private static readonly Vector3 DUNK_OFFSET2 = new Vector3(-2.9650002f, -2.9825001f, -6.0189996f);

		private List<Vector3> missTargetList;

		#region Getters

		public Transform Target
		{
			get { return shotTarget; }
		}

		public Vector3 MissTarget
		{
			get 
			{ 
				// Picks a stored miss position uniformly; the integer Range excludes its upper
				// bound, so every list entry can be returned.
				int randomized = UnityEngine.Random.Range(0, missTargetList.Count);
				return missTargetList[randomized]; 
			}
		}

		public Animator NetAnimation
		{
			get { return netAnimation; }
		}

		public Vector3 DunkingPosition
		{
			get { return shotTarget.position + DUNK_OFFSET; }
		}

		public Vector3 DunkingPosition2
		{
			get { return shotTarget.position + DUNK_OFFSET2; }
		}

		public void Initialize(Ball ballObject, GameObject additionalMissTargets, GameObject vfxObjects)
		{
			ball = ballObject;

			// Each trigger is set up to watch the ball object and call its handler.
			shotEntryTrigger.Setup(ball.gameObject, OnBallEntry);
			shotExitTrigger.Setup(ball.gameObject, OnBallExit);
			floorTirgger.Setup(ball.gameObject, OnBallFell);

			// Additional miss targets become children of the default miss target
			additionalMissTargets.transform.SetParent(missTarget);

			// Set additional miss targets to localposition 0 (just in case)
			additionalMissTargets.transform.localPosition = Vector3.zero;

			// VFX setup
			vfxObjects.transform.SetParent (shotTarget);
			vfxObjects.transform.localPosition = Vector3.zero;

			missTargetList = new List<Vector3>();
			// GetComponentsInChildren includes the container's own Transform, now at the miss
			// target's position, so the list is never empty. Positions are copied now, so later
			// moves of the targets don't change MissTarget.
			foreach(Transform tf in additionalMissTargets.GetComponentsInChildren<Transform>())
			{
				missTargetList.Add(tf.position);
			}

			currentState = State.IDLE;
		}

		#endregion

		public void Reset()
		{
			currentState = State.IDLE;
		}

		public void Shooting()
		{
			currentState = State.SHOOTING;
		}

		public void OnBallEntry()
		{
			// Entry sets SHOT_TO_CONFIRM from any state, including IDLE and DEAD.
			currentState = State.SHOT_TO_CONFIRM;
		}

		public void OnBallExit()
		{
			// Exit scores only after an entry. Reaching the exit from SHOOTING counts as a miss.
			// In IDLE, SHOT_CONFIRMED or DEAD nothing happens, so a ball leaving twice scores
			// once.
			if(currentState == State.SHOT_TO_CONFIRM)
			{
				currentState = State.SHOT_CONFIRMED;
				
				Common.Utils.Factory.Get<AudioPlayer>().PlaySFX(SFX.Shoot, 1f);
				PlayNetAnimation(true);
				OnBallScore();

				ball.PlayShotVFX(Ball.ShotVFXType.SUCCESS_CLEAN);
			}
			else if(currentState == State.SHOOTING)
			{
				PlayNetAnimation(false);
				ball.PlayShotVFX(Ball.ShotVFXType.MISS);
				OnBallMiss();
				currentState = State.DEAD;
			}
		}

		public void OnBallFell()
		{
			// A floor hit signals a miss only in SHOOTING. After a score or a miss, or while still
			// SHOT_TO_CONFIRM, it only ends the shot and signals the bounce.
			if(currentState == State.SHOOTING)
			{
				OnBallMiss();
			}
			currentState = State.DEAD;

			GameSignals.OnBallBounce.Dispatch ();
		}

		public void PlayNetAnimation(bool success)
		{
			if(netAnimation != null)
			{
				netAnimation.SetTrigger(success ? NET_ANIM_SHOT : NET_ANIM_MISS);
			}
			else
			{
				Debug.LogWarning("Net animation does not exist in this level");
			}
		}

		private void OnBallScore()
		{
			GameSignals.OnBallShoot.Dispatch();
		}

		private void OnBallMiss()
		{
			GameSignals.OnBallMiss.Dispatch ();
		}
	}
}
