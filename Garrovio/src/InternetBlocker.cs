/*
 * Button handlers that either hide the popup scene and switch to offline mode, or quit the
 * application.
 */
using UnityEngine;
using Garneto;
using Common.Utils;

public class InternetBlocker : MonoBehaviour {

	public void ContinueGame() {
		S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Hide();
		Factory.Get<BarangayDataHandler>().ContinueOfflineMode();
	}

	public void ExitGame() {
		Application.Quit();
	}

}
