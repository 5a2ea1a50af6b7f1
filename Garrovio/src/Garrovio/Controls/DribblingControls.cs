/*
 * Drives the dribbling mode from screen taps and on-screen buttons, sending fixed left, right and
 * shoot commands to the DribblingLogic on the same GameObject. The object starts hidden, and tap,
 * button and transition listeners exist only while it is enabled. Taps are ignored while the logic
 * reports a pause. A tap on the left half of the screen moves left and any other tap moves right.
 * Disabling hides the left/right buttons when a UIManager is registered, and the end of a
 * transition hides them again.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using Common.Extensions;
using Common.Mobile.Gestures;
using Common.Utils;
using Common.Signal;
using Garrovio.Gameplay;

using Garrovio.Tutorial;

namespace Garrovio.Controls
{
	/// <summary>
	/// Dribbling controls.
	/// </summary>
	public class DribblingControls : MonoBehaviour, IGameControl
	{
		#region Class Methods and Overrides (Unity)

		private void Awake()
		{
			Factory.Register<DribblingControls>(this);
			gameLogic = GetComponent<DribblingLogic>();
			DeActivate ();

			// Cleared after DeActivate because hiding the object inside Awake stops OnDisable from
			// running here.
			startControls = false;
		}

		private void OnEnable()
		{
			GameSignals.OnTapRecognized.AddListener (this.OnTapGestuerHandler);
			GameSignals.OnButtonClicked.AddListener (this.OnButtonClicked);

			GameSignals.OnTransitionEnded.AddListener (this.OnTransitionEnded);

			// The flag is set by OnEnable and OnTransitionEnded and cleared by OnDisable and
			// Awake; FixedUpdate is the only reader.
			startControls = true;
		}

		private void OnDisable()
		{
			GameSignals.OnTapRecognized.RemoveListener (this.OnTapGestuerHandler);
			GameSignals.OnButtonClicked.RemoveListener (this.OnButtonClicked);

			GameSignals.OnTransitionEnded.RemoveListener (this.OnTransitionEnded);

			// The UIManager may already be gone, for example during teardown, so its presence is
			// checked before the buttons are hidden.
			if (Factory.Has<UIManager> ()) 
			{
				Factory.Get<UIManager> ().ShowButtonLR (false, false);
			}
			
			startControls = false;
		}

		private void FixedUpdate()
		{
			if (!startControls) {
				return;
			}
		}

		private void OnDestroy()
		{
			DeActivate ();
			Factory.Clean<DribblingControls>();
		}

		#endregion

		private void TriggerCommand(GameCommand command)
		{
			gameLogic.OnUserInput (command);
		}

		#region IGameControls Implementation

		public void Activate()
		{
			this.gameObject.SetActive(true);
			gameLogic.EnableLogic();
		}

		public void DeActivate()
		{
			// The logic is disabled before the object is hidden, the reverse of the order Activate
			// uses.
			gameLogic.DisableLogic();
			this.gameObject.SetActive(false);
		}

		#endregion

		#region Private Signal Handlers

		private void OnTapGestuerHandler (ISignalParameters parameters)
		{
			if(gameLogic.IsPaused ())
			{
				string msg = ColorNames.yellow.LogHeader ("[WARNING]");
				Debug.LogFormat ("{0} DribblingControls::OnTapGestureHandler Tap is blocked because the game is currently paused!\n", msg);

				return;
			}

			// The tap x is normalized by screen width: on a 1080-pixel-wide screen x=540 gives 0.5
			// and moves left, while x=541 gives about 0.5009 and moves right.
			Vector2 pos = (Vector2) parameters.GetParameter ("TapPosition");
			float screenPos = pos.x / Screen.width;

			if (screenPos <= 0.5f)
			{
				TriggerCommand (moveLeftCommand);
			} 
			else 
			{
				TriggerCommand (moveRightCommand);
			}
		}

		private void OnButtonClicked(ISignalParameters parameters)
		{
			ButtonType type = (ButtonType) parameters.GetParameter ("ButtonType");

			// Button types other than SHOOT, LEFT and RIGHT are ignored.
			switch (type) 
			{
				case ButtonType.SHOOT:					
					TriggerCommand (shootCommand);

					// A shoot also notifies the tutorial, but only on its target level; the
					// command is sent either way.
					if (OneVOneTutorial.IsTargetLevel ())
						TutorialSignal.SHOOT.Dispatch ();

					break;

				case ButtonType.LEFT:
					TriggerCommand (moveLeftCommand);
					break;

				case ButtonType.RIGHT:
					TriggerCommand (moveRightCommand);
					break;
			}
		}

		private void OnTransitionEnded (ISignalParameters parameters)
		{
			// Unlike OnDisable, this assumes a UIManager is registered and fails if it is not.
			Factory.Get<UIManager> ().ShowButtonLR (false, false);
			startControls = true;
		}

		#endregion

		#region Private/Protected Fields

		private DribblingLogic gameLogic;
		private Garrovio.Gameplay.GameCommand moveLeftCommand = new GameCommand () { Type = GameCommandType.LEFT, FromPlayer = true };
		private Garrovio.Gameplay.GameCommand moveRightCommand = new GameCommand () { Type = GameCommandType.RIGHT, FromPlayer = true };
		private Garrovio.Gameplay.GameCommand shootCommand = new GameCommand () { Type = GameCommandType.SHOOT, FromPlayer = true };
		private bool startControls;
		#endregion
	}
}
