/*
 * A UIPanel subclass declaring a serializable name-and-sprite pair; its Unity message handlers
 * have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Garrovio.UI;



namespace Garrovio
{
	public class UIPanelDunking : UIPanel
	{
		[System.Serializable]
		private struct GestureSprite
		{
			public string Name;
			public Sprite Sprite;
		}

		void Awake(){}
		void OnEnable(){}
		void OnDisable(){}
	}
}
