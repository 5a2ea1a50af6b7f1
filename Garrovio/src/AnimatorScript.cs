/*
 * Ends an animation on request: the topBar object clears Exit and deactivates itself, while any
 * other object disables its Animator.
 */
using UnityEngine;
public class AnimatorScript : MonoBehaviour {

	Animator myAnim;
	// Use this for initialization
	void Start () {
		myAnim = GetComponent<Animator> ();
	}

	public void DisableAnimator(){

		if (this.name == "topBar") {
			myAnim.SetBool ("Exit", false);
			this.gameObject.SetActive (false);
		}
		if (this.name != "topBar") {
			myAnim.enabled = false;
		}
	}

}
