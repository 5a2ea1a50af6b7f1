/*
 * Declares a MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using UnityEngine;
namespace Garrovio.UI {
	public class TopBar : MonoBehaviour {
	}
}
