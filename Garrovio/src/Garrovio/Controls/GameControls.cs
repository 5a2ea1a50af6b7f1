/*
 * Base control that shows or hides its GameObject and turns the attached gameplay logic on or off
 * to match.
 */
using UnityEngine;
using Common.Pattern;
using Garrovio.Gameplay;

namespace Garrovio.Controls
{
	public class GameControls : MonoBehaviour, IGameControl
	{
		protected virtual void TriggerCommand(GameCommand command)
		{
			
		}

		public virtual void Activate()
		{
			this.gameObject.SetActive(true);
			gameLogic.EnableLogic();
		}

		public virtual void DeActivate()
		{
			this.gameObject.SetActive(false);
			gameLogic.DisableLogic();
		}

		/// <summary>
		/// Subclasses must assign this before Activate or DeActivate runs, since both call into it.
		/// </summary>
		protected IGameplayLogic gameLogic;
	}
}
