/*
 * Launches an arrow from a recorded start pose toward a target with a velocity worked out in
 * advance, then puts it back after a short fixed time. The start pose is recorded one second after
 * Start through CoroutineHelper. CalculateVelocity fills precalculatedVelocity, and Shoot uses
 * that value. The rigidbody is kinematic except during flight, so it only moves under physics
 * between Shoot and the reset.
 */
using UnityEngine;
using System.Collections;

namespace Garrovio.Environment
{
	public class Arrow : MonoBehaviour
	{
		/// <summary>
		/// This flight time feeds both the velocity formula and the reset delay, so changing it
		/// changes the arc and how long the arrow stays out.
		/// </summary>
		private const float TRAJECTORY_TIME = 0.1f;
		private const float FALL_TIME = 0.75f;

		private TrailRenderer arrowTrail;
		private Rigidbody rigidbody;
		private Vector3 startingPosition;
		private Vector3 startingEuler;

		[SerializeField]
		private bool isFall;
		[SerializeField]
		private Transform target;
		[SerializeField]
		private ParticleSystem onHitParticle;

		private Vector3 precalculatedVelocity;

		private void Awake()
		{
			arrowTrail = GetComponent<TrailRenderer>();
			rigidbody = GetComponent<Rigidbody>();
			rigidbody.isKinematic = true;
		}

		// Use this for initialization
		void Start()
		{
			//Delay recording the arrow's starting position
			Common.Utils.Factory.Get<CoroutineHelper>().StartProcess(1.0f, () =>
			{
				// Until this callback runs, both fields hold Vector3.zero, so a Shoot before then
				// puts the arrow at the world origin.
				startingPosition = transform.position;
				startingEuler = transform.eulerAngles;
			}, gameObject);
		}

		/// <summary>
		/// This uses the arrow's position at the moment of the call, while Shoot launches from
		/// startingPosition. Call it while the arrow rests at its start pose.
		/// </summary>
		public void CalculateVelocity()
		{
			precalculatedVelocity = CalculateVelocity(target.position);
		}

		public void Shoot()
		{
			// Cancelling this object's coroutines drops any pending reset, so a second shot during
			// flight restarts the full timer from the start pose.
			StopAllCoroutines();
			transform.position = startingPosition;
			transform.eulerAngles = startingEuler;

			arrowTrail.enabled = true;
			rigidbody.velocity = precalculatedVelocity;
			rigidbody.isKinematic = false;
			StartCoroutine(ResetArrowPosition());

			if (onHitParticle != null)
			{
				onHitParticle.Play();
			}
		}

		private IEnumerator ResetArrowPosition()
		{
			//Wait for the arrow to fall
			yield return new WaitForSeconds((!isFall) ? TRAJECTORY_TIME : FALL_TIME);

			//reset the arrow position
			rigidbody.velocity = Vector3.zero;
			rigidbody.isKinematic = true;
			transform.position = startingPosition;
			transform.eulerAngles = startingEuler;

			arrowTrail.enabled = false;
		}

		private Vector3 CalculateVelocity(Vector3 targetPosition)
		{
			// The following are the velocities in each cordinate for a given vector position
			Vector3 targ = targetPosition;
			Vector3 CurrentPos = transform.position;
			Vector3 gravity = Physics.gravity;

			// Ballistic launch: the velocity is v = d/T - g*T'/2. For a target 5 m ahead, T = T' =
			// 0.1 and gravity (0,-9.81,0), v = (0,0,50) + (0,0.49,0), which reaches the target at
			// 0.1 s. With isFall set, the gravity term uses 0.75 instead.
			Vector3 velocity = ((targ - CurrentPos) / TRAJECTORY_TIME) - ((0.5f * gravity) * ((!isFall) ? TRAJECTORY_TIME : FALL_TIME));
			return velocity;
		}
	}
}
