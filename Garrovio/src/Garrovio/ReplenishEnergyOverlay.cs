/*
 * Presents a yes-or-no prompt for replenishing energy. Each button plays the click sound, reports
 * the choice through the inherited callBackHandler, and then clears that handler so it fires once
 * per showing.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

using Common.Utils;
using Garneto;
using Common.Signal;

namespace Garrovio
{
	public class ReplenishEnergyOverlay : Overlay
	{
		private void Awake()
		{
		}

		private void OnEnable()
		{	
		}

        private void OnDisable()
        {

        }

        public override void ShowWindow(OnClickedHandler handler)
        {
            base.ShowWindow(handler);
        }

        public override void HideWindow()
        {
            base.HideWindow();
        }

        public void OnClickedNoThanks()
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
            // A false result reports a decline, and OnClickedAdd passes true.
            callBackHandler(false);
            callBackHandler = null;
        }

        public void OnClickedAdd()
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
            callBackHandler(true);
            callBackHandler = null;
        }
    }
}
