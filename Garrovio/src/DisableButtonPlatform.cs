/*
 * Hides its own GameObject at wake unless running on Android.
 */
using UnityEngine;


using UnityEngine.UI;
using Garneto;

using UniRx;

public class DisableButtonPlatform : MonoBehaviour {

    private void Awake() {
        if (!Platform.IsAndroid()) {
            this.gameObject.SetActive(false);
        }
    }
}
