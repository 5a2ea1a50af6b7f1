/*
 * Shows a single ball model under ballJoint for the shop preview and remembers which BallType is
 * displayed. Each new ball destroys the previous instance first, so at most one preview exists at
 * a time. The component registers itself with Factory in Awake so shop tiles can reach it.
 */
using UnityEngine;
using Common.Utils;
using Garrovio;
using Garrovio.Data;
using Common.Extensions;
using UnityEngine.UI;

public class BallShopPreview : MonoBehaviour {

	GameObject myBall;
	[SerializeField] Transform ballJoint;

	BallType currentBall;

	public BallType CurrentBall{
		get { return currentBall; }
	}

	void Awake(){
		Factory.Register<BallShopPreview> (this);
	}

	void OnDestroy(){
		Factory.Clean<BallShopPreview> ();
	}

	/// <summary>
	/// Resets the preview to the player's equipped ball.
	/// </summary>
	public void SetBallIndex(){
		BallSetup (Factory.Get<PlayerData>().BallEquipped);
	}

	void BallSetup(BallType ballType){

		if (myBall != null) {
			Destroy (myBall.gameObject);
		}

		// The prefab comes from BallDataManager for the given type; it is then parented to
		// ballJoint and reset to unit scale and zero local offset.
		myBall = Instantiate (Factory.Get<BallDataManager>().GetBallData(ballType).BallPrefab, this.transform.position, Quaternion.identity) as GameObject;

			currentBall = ballType;

			myBall.transform.SetParent (ballJoint);
			myBall.transform.localScale = Vector3.one;
			myBall.transform.localPosition = Vector3.zero;
			// Only the root object's layer changes; Unity does not apply it to child objects.
			myBall.layer = ballJoint.gameObject.layer;
	}


	public void BallPreview(BallType ballType){

		if (myBall != null) {
			Destroy (myBall.gameObject);
		}


		currentBall = ballType;

		myBall = Instantiate (Factory.Get<BallDataManager>().GetBallData(ballType).BallPrefab, this.transform.position, Quaternion.identity) as GameObject;
		myBall.transform.SetParent (ballJoint);
		myBall.transform.localScale = Vector3.one;
		myBall.transform.localPosition = Vector3.zero;
		myBall.layer = ballJoint.gameObject.layer;
	}

}
