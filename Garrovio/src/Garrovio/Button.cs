/*
 * Dispatches the button-clicked signal with this button's inspector type under the ButtonType key.
 * Earlier parameters are cleared first so only this type is sent.
 */
using Garrovio;
using Common.Signal;
using UnityEngine;
namespace Garrovio {
    public class Button : MonoBehaviour {
        [SerializeField] private ButtonType type = ButtonType.NO_OPERATION;
        public void OnButtonClicked() {
            Signal signal = GameSignals.OnButtonClicked;
            signal.ClearParameters();
            signal.AddParameter("ButtonType",type);
            signal.Dispatch();
        }
    }
}
