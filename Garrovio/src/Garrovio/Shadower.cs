using UnityEngine;
namespace Garrovio {
	/*
	 * Shadower copies the position of the specified target transform and follows it.
	 * To have certain axes frozen, set the flags.
	 * This is very simple mechanism, and doesn't account for physics.
	 */
	public class Shadower : MonoBehaviour {

		[SerializeField]
		private Transform targetTransform;

		[SerializeField]
		private bool freezeX;

		[SerializeField]
		private bool freezeY;

		[SerializeField]
		private bool freezeZ;

		private Vector3 positionCache;

		// Use this for initialization
		void Start () {
			positionCache = transform.position;
			Follow();
		}
		void FixedUpdate () {
			Follow();
		}

		void Follow(){
			if (targetTransform == null) {
				return;
			}
			if(!freezeX){
				positionCache.x = targetTransform.position.x;
			}
			if(!freezeY){
				positionCache.y = targetTransform.position.y;
			}
			if(!freezeZ){
				positionCache.z = targetTransform.position.z;
			}
			transform.position = positionCache;
		}

		public void SetTarget(Transform target){
			targetTransform = target;
		}

	}
}
