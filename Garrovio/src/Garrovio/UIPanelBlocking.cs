/*
 * Extends UIPanel with a ShowPanelMessage method whose body is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Garrovio
{
	public class UIPanelBlocking : UIPanel
	{
		void Awake(){}
		void OnEnable(){}
		
		public void ShowPanelMessage(string message)
		{

		}
	}
}
