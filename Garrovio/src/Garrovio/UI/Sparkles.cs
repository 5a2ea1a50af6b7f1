/*
 * Enables this object's Animator after a random wait between 1 and 3 seconds, so its animation
 * starts at a varied time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Garrovio.UI {
	public class Sparkles : MonoBehaviour {
		private Animator myAnim;
		void Start () {
			myAnim = GetComponent<Animator>();
			StartCoroutine(RandomEffects());
		}
		IEnumerator RandomEffects() {
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
			myAnim.enabled = true;
		}
	}
}
