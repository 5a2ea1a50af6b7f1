/*
 * At Awake, moves this object horizontally onto centerPoint's x position, keeping its own y and z.
 */
using UnityEngine;

public class CharacterCenter : MonoBehaviour {

	[SerializeField] GameObject centerPoint;

	void Awake () {
		
		this.gameObject.transform.position = new Vector3 (centerPoint.transform.position.x, this.transform.position.y, this.transform.position.z);

	}
	
}
