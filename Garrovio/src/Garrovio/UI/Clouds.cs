/*
 * Enables this object's Animator after a random wait of 0 to 5 whole seconds; the integer
 * Random.Range never returns 6.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Garrovio.UI {
	public class Clouds : MonoBehaviour {
		private Animator myAnim;
		void Start () {
			myAnim = GetComponent<Animator>();
			StartCoroutine(StartWait());
		}
		IEnumerator StartWait() {
			yield return new WaitForSeconds(UnityEngine.Random.Range(0, 6));
			myAnim.enabled = true;
		}
	}
}
