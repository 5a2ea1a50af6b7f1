/*
 * Turns swipe gestures into block-mode commands for the BlockingLogic component on the same
 * GameObject. Awake registers the instance with Factory and hides the object, so the swipe
 * listener is only attached once Activate re-enables it. Each recognized swipe becomes a shared
 * BlockingGestureInput: left and right map to movement and up or down to a block. That input goes
 * through TriggerCommand to the logic.
 */
using System;
using UnityEngine;
using Common.Utils;
using Garrovio.Gameplay;
using Common.Mobile.Gestures;
using Common.Pattern;
using UnityEngine.Assertions;
using Common.Extensions;


namespace Garrovio.Controls
{
	/// <summary>
	/// Blocking controls.
	/// </summary>
	public class BlockingControls : MonoBehaviour, IGameControl
	{
		#region Class Methods and Overrides (Unity)

		/// <summary>
		/// Registration comes first so the instance is in Factory before DeActivate hides the
		/// object; hiding it inside Awake keeps OnEnable from running until Activate is called.
		/// </summary>
		private void Awake()
		{
			Factory.Register<BlockingControls>(this);
			// A BlockingLogic must sit on the same GameObject, because DeActivate on the next line
			// calls into it.
			gameLogic = GetComponent<BlockingLogic>();
			DeActivate();
		}

		void OnEnable()
		{
			GameSignals.OnSwipeRecognized.AddListener (this.OnSwipeRecognized);
		}

		void OnDisable()
		{
			GameSignals.OnSwipeRecognized.RemoveListener (this.OnSwipeRecognized);
		}

		void OnDestroy()
		{
			DeActivate ();
			Factory.Clean<BlockingControls>();
		}

		#endregion

		/// <summary>
		/// Narrows the stored interface reference back to BlockingLogic, which accepts the gesture
		/// input; any other logic type makes the cast throw.
		/// </summary>
		private void TriggerCommand(BlockingGestureInput input)
		{
			BlockingLogic logic = (BlockingLogic) gameLogic;
			logic.OnUserInput (input);
		}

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

		private void OnSwipeRecognized(Common.Signal.ISignalParameters parameters)
		{
			// Both casts unbox, so the signal must carry a TKSwipeDirection under "SwipeDirection"
			// and exactly a float under "SwipeAccuracy".
			TKSwipeDirection dir = (TKSwipeDirection) parameters.GetParameter ("SwipeDirection");
			float accuracy = (float) parameters.GetParameter ("SwipeAccuracy");

			Debug.LogFormat ("BlockingControls::OnSwipeRecognized Direction:{0} Accuracy:{1}\n", dir, accuracy);

			// Directions not listed here fall through without sending anything.
			switch (dir) 
			{
				case TKSwipeDirection.Left:
					
					input.Command = leftCommand;
					input.Gesture = dir;

					this.TriggerCommand (input);
					break;

				case TKSwipeDirection.Right:

					input.Command = rightCommand;
					input.Gesture = dir;
					this.TriggerCommand (input);
					break;
					
				// Up and Down both produce the same block command; the stored Gesture still
				// records which one it was.
				case TKSwipeDirection.Up:
				case TKSwipeDirection.Down:
					
					input.Command = blockCommand;
					input.Gesture = dir;
					this.TriggerCommand (input);
					break;
			}
		}

		#endregion

		#region Private/Protected Fields

		private IGameplayLogic gameLogic;
		private readonly GameCommand leftCommand = new GameCommand () { FromPlayer = true, Type = GameCommandType.LEFT } ;
		private readonly GameCommand rightCommand = new GameCommand () { FromPlayer = true, Type = GameCommandType.RIGHT };
		private readonly GameCommand blockCommand = new GameCommand () { FromPlayer = true, Type = GameCommandType.BLOCK };

		/// <summary>
		/// One instance is reused and overwritten on every swipe, so the logic must not keep the
		/// reference expecting it to stay unchanged.
		/// </summary>
		private BlockingGestureInput input = new BlockingGestureInput ();

		#endregion

	}
}
