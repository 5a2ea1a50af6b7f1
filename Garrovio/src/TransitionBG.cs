/*
 * Exposes a serialized background type as a read-only property.
 */
using UnityEngine;

public class TransitionBG : MonoBehaviour {

	[SerializeField] TransitionBGType type;

	public TransitionBGType Type
	{
		get{ return type; }
	}
}
