/*
 * Launches the ball for a shot. Start and Reset make the ball kinematic and restart the cross
 * control, which reports its result through OnCrossInput. That callback enables the matching
 * collider set and applies a randomized push. The R, Space and A to F keys reset, auto-shoot or
 * play the Ball animations for testing.
 */
using UnityEngine;

public class ShootingManager : MonoBehaviour {

	[SerializeField] Ball ball;
	[SerializeField] Rigidbody ballRigidbody;
	[SerializeField] CrossControl crossController;

	[SerializeField] private GameObject shotSuccessColliders;
	[SerializeField] private GameObject shotMissColliders;

	private Vector3 flickStartPosition;
	private Vector3 flickEndPosition;

	// Use this for initialization
	void Start () {
		ballRigidbody.isKinematic = true;

		crossController.Restart();
		crossController.BeginMovement(OnCrossInput);
	}

	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Reset();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            AutoShoot();
        }

        /* Testing spots */
        if (Input.GetKeyDown(KeyCode.A))
		{
			ball.Shoot(Ball.BallTrajectoryType.SUCCESS_PERFECT);
		}
		else if (Input.GetKeyDown(KeyCode.S))
		{
			ball.Shoot(Ball.BallTrajectoryType.SUCCESS_NORMAL);
		}
		else if (Input.GetKeyDown(KeyCode.D))
		{
			ball.Shoot(Ball.BallTrajectoryType.FAIL);
		}
		else if (Input.GetKeyDown(KeyCode.F))
		{
			ball.Shoot(Ball.BallTrajectoryType.EPIC_FAIL);
		}
	}

    public void OnCrossInput(bool success)
    {
        shotSuccessColliders.SetActive(success);
        // Exactly one of the two collider sets is active for each shot.
        shotMissColliders.SetActive(!success);

        AutoShoot();
    }

    void AutoShoot()
    {
        ballRigidbody.isKinematic = false;
        // The push is 280 to 320 forward and 470 to 510 up, so each launch differs slightly. The
        // body is made non-kinematic first because forces have no effect on a kinematic rigidbody.
        ballRigidbody.AddForce(Vector3.forward * Random.Range(280f, 320f));
        ballRigidbody.AddForce(Vector3.up * Random.Range(470f, 510f));
    }

    void Shoot()
	{
		ballRigidbody.isKinematic = false;
		float start = Time.realtimeSinceStartup;

		Debug.Log("X " + (flickEndPosition.x - flickStartPosition.x));
		Debug.Log("Y " + (flickEndPosition.y - flickStartPosition.y));

		ballRigidbody.AddForce(Vector3.forward * 350f);
		// Sideways force is half the horizontal flick distance and upward force is the full
		// vertical distance, on top of a fixed forward 350.
		ballRigidbody.AddForce(Vector3.right * ((flickEndPosition.x - flickStartPosition.x) / 2f));
		ballRigidbody.AddForce(Vector3.up * (flickEndPosition.y - flickStartPosition.y));

		Debug.Log(Time.realtimeSinceStartup - start);
	}

	private void Reset()
	{
		// Reset ball
		ballRigidbody.velocity = Vector3.zero;

		ballRigidbody.isKinematic = true;

		// Returns the ball to its parent's origin with no velocity before the next cross cycle.
		ballRigidbody.transform.localPosition = Vector3.zero;

		// Reset Cross
		crossController.Restart();
		crossController.BeginMovement(OnCrossInput);
	}
}
