/*
 * Sends drawn-gesture results to the DunkingLogic on the same GameObject, and switches global
 * gesture recognition on while enabled and off while disabled. Awake hides the object, so
 * recognition is only switched on after Activate. Each recognized shape name and accuracy goes
 * straight to the logic.
 */
using UnityEngine;
using Common.Utils;
using Common.Signal;
using Common.Mobile.Gestures;
using Common.Pattern;
using UnityEngine.Assertions;
using Common.Extensions;
using UnityEngine.UI;

namespace Garrovio.Controls
{
	/// <summary>
	/// Dunking controls.
	/// </summary>
	public class DunkingControls : MonoBehaviour, IGameControl
	{
		#region Class Methods and Overrides (Unity)

		private void Awake()
		{
			Factory.Register<DunkingControls>(this);
			gameLogic = GetComponent<DunkingLogic>();
			DeActivate ();
		}

		private void OnEnable()
		{
			GameSignals.OnGestureRecognized.AddListener (this.OnShapeRecognized);

			// The signal object is shared, so its parameters are cleared before the flag is added
			// and dispatched; otherwise values from an earlier dispatch would still be attached.
			Common.Signal.Signal signal = GameSignals.OnUpdateGestureRecognition;
			signal.ClearParameters ();
			signal.AddParameter ("GestureFlag", GestureFlag.ON);
			signal.Dispatch ();
		}

		/// <summary>
		/// Mirrors OnEnable in the same clear, add, dispatch order, with the flag set to OFF.
		/// </summary>
		private void OnDisable()
		{
			GameSignals.OnGestureRecognized.RemoveListener (this.OnShapeRecognized);

			var signal = GameSignals.OnUpdateGestureRecognition;
			signal.ClearParameters ();
			signal.AddParameter ("GestureFlag", GestureFlag.OFF);
			signal.Dispatch ();
		}

		private void OnDestroy()
		{
			DeActivate ();
			Factory.Clean<DunkingControls> ();
		}

		#endregion

		#region IGameControls Implementation

		public void Activate()
		{
			this.gameObject.SetActive(true);
			gameLogic.EnableLogic();
		}

		public void DeActivate()
		{
			this.gameObject.SetActive(false);
			gameLogic.DisableLogic();

		}

		#endregion

		#region Private Signal Handlers

		private void OnShapeRecognized(ISignalParameters parameters)
		{
			// The signal must carry a string under "GestureShape" and exactly a float under
			// "GestureAccuracy"; the float cast unboxes.
			string shape = (string)parameters.GetParameter ("GestureShape");
			float accuracy = (float)parameters.GetParameter ("GestureAccuracy");

			gameLogic.OnUserInput(shape, accuracy);
		}

		#endregion

		#region Private/Protected Fields

		private DunkingLogic gameLogic;

		#endregion
	}
}
