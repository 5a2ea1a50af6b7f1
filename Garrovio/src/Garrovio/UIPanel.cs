/*
 * Holds the name, type, game phase and GameObject that UIManager uses to pick panels to show or
 * hide.
 */
using Garrovio.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio
{
	public class UIPanel : MonoBehaviour
	{
		public string Name;

		public PanelType Type;
		public GamePhase Phase;

		public GameObject Panel;
	}
}
