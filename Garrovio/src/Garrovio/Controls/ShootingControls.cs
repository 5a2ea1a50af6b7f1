/*
 * Shooting-mode control that registers itself with Factory, finds the ShootingLogic on the same
 * GameObject and starts hidden. Activate and DeActivate show or hide the object and switch that
 * logic on or off. No gesture or button signals are subscribed.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Common.Mobile.Gestures;
using Common.Utils;
using Common.Pattern;
using Common.Signal;


namespace Garrovio.Controls
{
	/// <summary>
	/// Shooting controls.
	/// </summary>
	public class ShootingControls : MonoBehaviour, IGameControl
	{
		#region Class Methods and Overrides (Unity)

		/// <summary>
		/// Hiding the object inside Awake means it stays inactive until Activate is called.
		/// </summary>
		private void Awake()
		{
			Factory.Register<ShootingControls>(this);
			gameLogic = GetComponent<ShootingLogic>();
			DeActivate ();
		}

		private void Start()
		{
			// Start runs only once the object is active, so this check happens after the first
			// Activate.
			Assertion.AssertNotNull (gameLogic);
		}

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}

		private void OnDestroy()
		{
			DeActivate ();
			Factory.Clean<ShootingControls>();
		}

		#endregion

		#region IGameControls Implementation

		public void Activate()
		{
			this.gameObject.SetActive(true);
			gameLogic.EnableLogic();
		}

		/// <summary>
		/// Called from both Awake and OnDestroy, so the logic is disabled at startup and at
		/// teardown.
		/// </summary>
		public void DeActivate()
		{
			this.gameObject.SetActive(false);
			gameLogic.DisableLogic();
		}

		#endregion

		#region Private Signal Handlers

		private void OnTapRecognized(ISignalParameters parameters)
		{

		}

		private void OnSwipeRecognized(ISignalParameters parameters)
		{

		}

		private void OnButtonClicked(ISignalParameters parameters)
		{

		}

		#endregion

		#region Private/Protected Fields

		private IGameplayLogic gameLogic;

		#endregion
	}
}
