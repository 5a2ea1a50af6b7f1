/*
 * Moves a physics-driven character in a straight line from where it stands to a target position
 * over a set time, and keeps the animator's movement flags in step with whether it is idle or
 * moving. SetTargetPosition records the start point, the offset and the duration, then switches to
 * MOVING. FixedUpdate then steps the rigidbody along that offset each physics tick. When the time
 * is used up it snaps to the target, turns to face faceTargetPosition, goes IDLE and calls the end
 * callback once. SetPosition teleports instead and cancels any move in progress.
 */
using UnityEngine;
using System.Collections;

namespace Garrovio.Environment
{
	public class Actor : MonoBehaviour
	{
		public delegate void OnMoveEnd();

		private const string ANIM_MOVING = "Moving";
		private const string ANIM_MOVING_RIGHT = "Moving_Right";
		private const string ANIM_MOVING_LEFT = "Moving_Left";

		protected enum MovementDirection
		{
			FORWARD,
			BACKWARD,
			LEFT,
			RIGHT
		}

		protected enum PositionState
		{
			IDLE,
			MOVING
		}

		[SerializeField]
		protected Animator animator;
		protected Animator AnimationController { get { return animator; } }
		protected Rigidbody rigidbody;

		protected PositionState currentPositionState;
		protected MovementDirection currentMovementDirection;

		/// <summary>
		/// The start point and offset are fixed when the move begins, so the movement is
		/// interpolated from where the actor stood then, not from where it is now.
		/// </summary>
		protected Vector3 preMovePosition;
		public Vector3 TargetPosition { get { return targetPosition; } }
		protected Vector3 targetPosition;
		protected Vector3 targetPositionOffset;
		/// <summary>
		/// This is a direction, not a point: LookAt aims at transform.position plus this vector, so
		/// (0,0,1) faces world +Z from wherever the actor stands.
		/// </summary>
		protected Vector3 faceTargetPosition;
		private float moveTimeCurrent;
		private float moveTimeTotal;

		private OnMoveEnd moveEndCallback;

		private void Awake()
		{
			rigidbody = gameObject.GetComponent<Rigidbody>();
			SetPositionState(PositionState.IDLE);
			currentMovementDirection = MovementDirection.FORWARD;
		}

		protected virtual void FixedUpdate()
		{
			if (currentPositionState == PositionState.MOVING)
			{
				// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep. A
				// moveTime of 0 therefore lands in the end branch on the first tick and snaps
				// straight to the target.
				moveTimeCurrent += Time.deltaTime;
				if (moveTimeCurrent >= moveTimeTotal)
				{
					// Clamping keeps the finished state exact, and MovePosition puts the body on
					// the target itself rather than on the last interpolated point.
					moveTimeCurrent = moveTimeTotal;
					rigidbody.MovePosition(targetPosition);
					transform.LookAt(transform.position + faceTargetPosition);

					SetPositionState(PositionState.IDLE);

					// The callback is read after the switch to IDLE, so the actor is already idle
					// when the callback runs. The callback can therefore start a new move at once.
					if (moveEndCallback != null)
                    {
						moveEndCallback();
					}
				}
				else
				{
					// Linear interpolation: starting at (0,0,0) with a target of (4,0,0) and
					// moveTime 1, after 0.25 s the body is placed at (1,0,0).
					rigidbody.MovePosition(preMovePosition + (targetPositionOffset * (moveTimeCurrent / moveTimeTotal)));
				}
			}
		}

		public void SetFaceTarget(Vector3 pos)
		{
			faceTargetPosition = pos;
			transform.LookAt(transform.position + faceTargetPosition);
		}

		public void SetTargetPosition(Vector3 pos, float moveTime, OnMoveEnd endCallback)
		{
			preMovePosition = transform.position;
			targetPosition = pos;
			targetPositionOffset = targetPosition - preMovePosition;
			moveEndCallback = endCallback;
			SetPositionState(PositionState.MOVING);
			transform.LookAt(transform.position + faceTargetPosition);
			// Resetting the timer here lets a new target replace a move already in progress; the
			// new move starts from the current position.
			moveTimeCurrent = 0;
			moveTimeTotal = moveTime;
		}

		public void SetPosition(Vector3 pos)
		{
			targetPosition = pos;
			// Writing rigidbody.position and zeroing both velocities teleports the actor. The IDLE
			// state stops any pending interpolation, and its end callback is never called.
			rigidbody.position = pos;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			SetPositionState(PositionState.IDLE);
			transform.LookAt(transform.position + faceTargetPosition);
		}

		protected void AnimateTimed(string name, float duration)
		{
			StartCoroutine(AnimationTimer(name, duration));
		}

		/// <summary>
		/// WaitForSeconds runs on scaled time, so while Time.timeScale is 0 the flag stays true
		/// until time resumes.
		/// </summary>
		private IEnumerator AnimationTimer(string name, float duration)
		{
			animator.SetBool(name, true);
			yield return new WaitForSeconds(duration);
			animator.SetBool(name, false);
		}

		protected void SetPositionState(PositionState newState)
		{
			currentPositionState = newState;
			// IDLE clears all three movement flags. MOVING raises only the flag that matches
			// currentMovementDirection, and FORWARD and BACKWARD share the plain Moving flag.
			switch (currentPositionState)
			{
				case PositionState.IDLE:
					animator.SetBool(ANIM_MOVING, false);
					animator.SetBool(ANIM_MOVING_LEFT, false);
					animator.SetBool(ANIM_MOVING_RIGHT, false);
					break;

				case PositionState.MOVING:
					switch (currentMovementDirection)
					{
						case MovementDirection.FORWARD:
						case MovementDirection.BACKWARD:
							animator.SetBool(ANIM_MOVING, true);
							break;

						case MovementDirection.RIGHT:
							animator.SetBool(ANIM_MOVING_RIGHT, true);
							break;

						case MovementDirection.LEFT:
							animator.SetBool(ANIM_MOVING_LEFT, true);
							break;
					}
					break;
			}
		}

		
	}
}
