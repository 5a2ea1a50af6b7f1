/*
 * Dribbling panel with a shooting button and two marker images. Enabling it hides the button and
 * sets both markers to ENABLED white. Disabling it hides the button and dims both markers to the
 * translucent DISABLED color. ShowShootingButton and UpdateMarker let gameplay change these states
 * while the panel is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Garrovio.Gameplay;

namespace Garrovio
{
	public class UIPanelDribbling : UIPanel
	{
		public GameObject ButtonShooting;

		public List<Image> markers;

		public static readonly Color ENABLED = Color.white;
		public static readonly Color DISABLED = new Color(1f, 1f, 1f, 0.39215687f);

		private void Awake()
		{
			Assertion.AssertNotNull(ButtonShooting);
			Assertion.AssertNotNull(markers);
			// UpdateMarker accepts only indices 0 and 1, so exactly two markers are required.
			Assertion.Assert(markers.Count == 2);
		}
		
		private void OnEnable()
		{
			ButtonShooting.SetActive(false);
			UpdateMarker(0, false);
			UpdateMarker(1, false);
		}

		private void OnDisable()
		{
			ButtonShooting.SetActive(false);
			UpdateMarker(0, true);
			UpdateMarker(1, true);
		}

		public void ShowShootingButton(bool show)
		{
			ButtonShooting.SetActive(show);
		}

		public void UpdateMarker(int index, bool isDisabled)
		{
			Assertion.Assert(index >= 0);
			Assertion.Assert(index <= 1);

			// isDisabled true selects the translucent DISABLED color, and false selects plain
			// white.
			if(!isDisabled)
				markers[index].color = ENABLED;
			else
				markers[index].color = DISABLED;
		}
	}
}
