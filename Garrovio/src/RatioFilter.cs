/*
 * Marks a canvas as one that follows the screen's aspect ratio; the main menu picks those canvases
 * out of its list by this component. It does nothing itself.
 */
using UnityEngine;

public class RatioFilter : MonoBehaviour
{
}
