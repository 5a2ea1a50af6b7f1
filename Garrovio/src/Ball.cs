/*
 * Plays the ball's shot as an animation. Shoot picks an Animator trigger from the trajectory type,
 * ReleaseKinematic hands the ball from the Animator to physics, and Reset gives it back. Start
 * caches both components, so none of these can run before it.
 */
using UnityEngine;

public class Ball : MonoBehaviour {

	private Rigidbody rigidbody;
	private Animator animator;

    public enum BallTrajectoryType
    {
        SUCCESS_PERFECT,
        SUCCESS_NORMAL,
        FAIL,
        EPIC_FAIL
    }

    // Use this for initialization
    void Start () {
		rigidbody = GetComponent<Rigidbody> ();
		animator = GetComponent<Animator> ();
	}

	public void Shoot(BallTrajectoryType shotType)
	{
        switch(shotType)
        {
            case BallTrajectoryType.SUCCESS_PERFECT:
                animator.SetTrigger("Perfect");
                break;
            case BallTrajectoryType.SUCCESS_NORMAL:
                animator.SetTrigger("Normal");
                break;
            case BallTrajectoryType.FAIL:
                animator.SetTrigger("Fail");
                break;
            case BallTrajectoryType.EPIC_FAIL:
                animator.SetTrigger("EpicFail");
                break;
        }   
	}

	/// <summary>
	/// Turns physics on and stops the Animator, so the rigidbody alone moves the ball from here.
	/// </summary>
	public void ReleaseKinematic()
	{
		rigidbody.isKinematic = false;
        animator.enabled = false;
    }
    public void Reset()
	{
        animator.SetTrigger("Reset");
        animator.enabled = true;
        rigidbody.isKinematic = true;
    }
}
