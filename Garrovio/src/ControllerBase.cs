/*
 * Start and Update are empty, so the component has no effect.
 */
using UnityEngine;
using Common.Utils;

public class ControllerBase : MonoBehaviour 
{
	void Start () {
		
	}
	
	void Update () {
		
	}



}
