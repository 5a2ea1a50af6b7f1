/*
 * Runs the HUD and registers itself in Factory while enabled so other code can fetch it. It
 * switches panels by game phase and toggles overlays, the action timer slider and the input
 * blocker. It also passes ball-count and performance signals to the ActionTries and Performance
 * widgets. Panels whose Phase is COUNT count as always present: HideAll skips them and Show turns
 * on any of type Hud. UpdateTargetTries stores the star thresholds that later normalise
 * performance counts, so it must run before performance signals arrive.
 */
using System.Collections.Generic;
using Garrovio.Gameplay;
using Garrovio.Data;
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;
using Common.Managers;
using Garrovio.UI;
using System;
using Common.Signal;

namespace Garrovio
{
	public class UIManager : MonoBehaviour
	{
		public UIPanel CurrentPanel { get { return this.currentPanel; } }

		[SerializeField]
		private GameObject		canvasRoot;

		[SerializeField]
		private Slider			actionTimerSlider;

		[SerializeField]
		private ActionTries		actionTries;

		[SerializeField]
		private Performance		performance;

		[SerializeField]
		private ActionIndicatorManager actionIndicator;

		[SerializeField]
		private UIPanel			currentPanel;

		[SerializeField]
		private List<UIPanel>	uiPanels;

		[SerializeField]
		private GameObject		blocker;

		[SerializeField]
		private ReplenishEnergyOverlay replenishEnergy;

        [SerializeField]
        private PauseOverlay pauseOverlay;

		private uint			oneStar;
		private uint			twoStar;
		private uint			threeStar;

		private static Action<UIPanel> atm;

		/// <summary>
		/// The cast throws InvalidCastException when the current panel is not a T, and passes a
		/// null panel through as null.
		/// </summary>
		public T CurrentPanelWithType<T>() where T : UIPanel
		{
			return ((T)this.currentPanel); 
		}

		public Slider ActionTimer { get { return this.actionTimerSlider; } }

		public ReplenishEnergyOverlay ReplenishEnergy { get { return this.replenishEnergy; } }

		public PauseOverlay PauseOverlay { get { return this.pauseOverlay; } }

		private void Awake()
		{
			Assertion.AssertNotNull(canvasRoot);
			Assertion.AssertNotNull(actionTimerSlider);
			Assertion.AssertNotNull(actionTries);
			Assertion.AssertNotNull(performance);
			Assertion.AssertNotNull(uiPanels);
			Assertion.AssertNotNull(actionIndicator);
			Assertion.AssertNotNull(blocker);
			Assertion.AssertNotNull(replenishEnergy);
            Assertion.AssertNotNull(pauseOverlay);

			// Panels start hidden; a later Show call picks which ones appear.
			HideAll();
		}

		private void OnEnable()
		{
			// Registration and the three listeners are paired with OnDisable, so a disabled
			// manager is neither fetchable nor receives signals.
			Factory.Register<UIManager>(this);

			GameSignals.OnUpdateBallCount.AddListener(OnUpdateBallCount);
			GameSignals.OnUpdateMaxBalls.AddListener(OnUpdateMaxBalls);
			GameSignals.OnUpdatePerformanceCount.AddListener(OnUpdatePerformanceCount);
		}

		private void OnDisable()
		{
			Factory.Clean<UIManager>();

			GameSignals.OnUpdateBallCount.RemoveListener(OnUpdateBallCount);
			GameSignals.OnUpdateMaxBalls.RemoveListener(OnUpdateMaxBalls);
			GameSignals.OnUpdatePerformanceCount.RemoveListener(OnUpdatePerformanceCount);
		}

		public void HideAll()
		{
			uiPanels.ForEach(p =>
			{
				if (p.Phase != GamePhase.COUNT) p.Panel.SetActive(false);
			});
		}

		// Disables the current panel and show the respective uipanel depending on the game phase
		public void Show(GamePhase phase)
		{
			// Find returns null when no panel has this phase, and currentPanel then becomes null.
			currentPanel = uiPanels.Find(p => p.Phase == phase);

			uiPanels.ForEach(p =>
			{
				if (p.Type.Equals(PanelType.Hud))
				{
					// Only Hud panels are touched. Those matching the phase or marked COUNT are
					// shown and the others hidden, while overlays keep their state.
					if (p.Phase != GamePhase.COUNT && p.Phase != phase) p.Panel.SetActive(false);
					else p.Panel.SetActive(true);
				}
			});

			// Dribbling and dunking hide the action timer slider; other phases leave it as it was.
			switch (phase)
			{	
				case GamePhase.DRIBBLING:
				case GamePhase.DUNKING:
                ShowActionTimerSlider(false);
					break;
			}
		}

		public void ShowOverlayRoot(bool show)
		{
			uiPanels.ForEach(p =>
			{
				if (p.Type.Equals(PanelType.Overlay)) p.Panel.SetActive(show);
			});
		}

		public void ShowActionTimerSlider(bool isActive = true)
		{
			actionTimerSlider.gameObject.SetActive(isActive);
		}
		public void ShowButtonLR(bool l = true, bool r = true)
		{
		}

		public void ShowBlocker(bool isActive = true)
		{
			blocker.SetActive(isActive);
		}

		public void SetAction(GameCommandType action, bool isPlayer = true)
		{
		}

		public void ClearAction()
		{
		}

		public ActionIndicatorManager getActionIndicator
		{
			get { return this.actionIndicator; }
		}

		/// <summary>
		/// These return the raw thresholds last passed to UpdateTargetTries, not the normalised
		/// segments.
		/// </summary>
		public uint ModifiedOneStar { get { return this.oneStar; } }
		public uint ModifiedTwoStar { get { return this.twoStar; } }
		public uint ModifiedThreeStar { get { return this.threeStar; } }

		public void UpdateTargetTries(uint targetTries, uint oneStar, uint twoStar, uint threeStar)
		{
			// Each threshold is divided by threeStar and clamped. For example, 3, 6 and 10 give
			// segments 0.3, 0.6 and 1, so the third segment is always full.
			float one = Mathf.Clamp01((float)(oneStar) / (float)(threeStar));
			float two = Mathf.Clamp01((float)(twoStar) / (float)(threeStar));
			float three = Mathf.Clamp01((float)(threeStar) / (float)(threeStar));

			performance.Segments[0] = one;
			performance.Segments[1] = two;
			performance.Segments[2] = three;

			this.oneStar = oneStar;
			this.twoStar = twoStar;
			this.threeStar = threeStar;
		}

		private void OnUpdateBallCount(ISignalParameters parameters)
		{
			// The count comes from SessionData, not from the signal parameters.
			actionTries.UpdateBallCount((uint)Factory.Get<SessionData>().BallCount);
		}

		private void OnUpdateMaxBalls(ISignalParameters parameters)
		{
			// Unboxing needs the MaxBalls parameter to be a boxed uint; any other boxed type
			// throws InvalidCastException.
			actionTries.SetMaxBallCount((uint)parameters.GetParameter("MaxBalls"));
		}

		private void OnUpdatePerformanceCount(ISignalParameters parameters)
		{
			// The count is taken as a fraction of the three-star threshold: 5 of 10 gives 0.5, and
			// anything at or past threeStar fills the bar.
			float performnace = Mathf.Clamp01(Factory.Get<SessionData>().PerformanceCount / (float)threeStar);
			performance.UpdateCurrent(performnace);
		}
	}
}
