/*
 * Offers two actions: hide the popup collection scene or quit the application.
 */
using UnityEngine;
using Garneto;

public class ConnectionLost : MonoBehaviour {

	public void ConnectionLostContinue(){
		S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Hide();
	}
	
	public void ExitApp(){
		Application.Quit();
	}
}
