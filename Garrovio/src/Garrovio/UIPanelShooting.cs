/*
 * Runs the shooting accuracy slider and decides whether a value lands in the target band. It
 * registers in Factory while enabled and eases the fill toward targetValue each frame.
 * SetAccuracySlider stores the player's value, tests it with GetActionResult, recolors the fill
 * and records a 0..1 score read by GetActionResultPercentage. UpdateShootingSliderTarget narrows
 * the threshold by level difficulty and is meant only for the shooting phase.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Garrovio.UI;
using Garrovio.Gameplay;
using Common.Utils;

namespace Garrovio
{
	public class UIPanelShooting : UIPanel
	{
		[SerializeField]
		private ShootingSlider slider;

		[SerializeField]
		private float duration;

		[Range(0f, 1f)]
		[SerializeField]
		private float gestureResultPercentage;

		[SerializeField]
		private bool gestureResult;
		
		[SerializeField]
		private bool isRunning;

		private float timer;
		private float value;

		[SerializeField]
		private float minTarget;

		[SerializeField]
		private float cenTarget;

		[SerializeField]
		private float maxTarget;

		public bool IsRunning { get { return isRunning; } }

		[Range(0f, 1f)]
		[SerializeField]
		private float targetValue;

		[Range(0f, 0.99f)]
		[SerializeField]
		private float target = 0.5f;

		[Range(0f, 1f)]
		[SerializeField]
		private float targetThreshold = 0.5f;

		[SerializeField]
		private float thresholdModifier = 0.5f;

		void Awake(){}
		void Start(){}

		private void OnEnable()
		{
			Factory.Register(this);
		}
		
		private void OnDisable()
		{
			slider.UpdateFill(0f);
			StopAllCoroutines();
			Factory.Clean<UIPanelShooting>();
		}
		
		void Update()
		{
			// Each frame moves a quarter of the remaining gap. From 0 toward 0.8, the fill goes
			// 0.2, 0.35, 0.46, so the speed depends on frame rate.
			float slerped = Mathf.Lerp(slider.FillTarget, targetValue, 0.25f);
			slider.UpdateFill(slerped);
		}

		public void UpdateShootingSliderTarget(float target, float threshold)
		{
			slider.UpdateValues(target, threshold * SliderModifier());
		}

		public void StartPingPong(float duration)
		{
			isRunning = true;
			StopAllCoroutines();
		}

		public void SetTargetRandom()
		{
			// Integer Random.Range excludes its upper bound. Target is therefore a tenth from 0.0
			// to 0.9, threshold is 0.3 to 0.5, and duration is 1 to 4.
			float randomTarget = Random.Range(0, 10) / 10f; // 0,0 to 1.0
			float randomThreshold = Random.Range(3, 6) / 10f; // 0.3 to 0.5
			int duration = Random.Range(1, 5);

			SetTarget(randomTarget, randomThreshold);
			StartPingPong(duration);
		}

		public void SetAccuracySlider(float sliderValue)
		{
			targetValue = Mathf.Clamp01(sliderValue);

			// A hack since fill won't go to zero.
			if (targetValue <= 0f)
				slider.UpdateFill(targetValue);

			// Calc if user has succeeded in their action
			gestureResult = GetActionResult();

			// Update color
			slider.ChangeFillColor(gestureResult);

			float upper = slider.Target;
			float lower = upper - slider.Threshold;
			// Scores position within the band just below Target. With Target 0.6 and Threshold
			// 0.2, a value of 0.5 scores 0.5. Values at or above 0.6 score 1, and values at or
			// below 0.4 score 0.
			gestureResultPercentage = 1f - Mathf.Clamp01((upper - targetValue) / (upper - lower));
		}

		public void SetTarget(float target, float threshold)
		{
			// Target is capped at 0.99, matching the field's Inspector range.
			this.target = Mathf.Clamp(target, 0f, 0.99f);
			this.targetThreshold = Mathf.Clamp(threshold, 0f, 1f);
		}

		public void SetThresholdModifier(float modifier)
		{
			this.thresholdModifier = modifier;
		}

		public void StopPingPong()
		{
			isRunning = false;
			StopAllCoroutines();
		}

		public void UpdateSliderStatus(bool isReady)
		{
			slider.ToggleFade(isReady);
		}

		public bool GetActionResult()
		{
			// Calc if user has succeeded in their action
			float lowerBound = slider.Target - slider.Threshold;
			float upperBound = slider.Target + slider.Threshold;

			// Both bounds are inclusive, so a value exactly at Target ± Threshold counts as a
			// success.
			return targetValue >= lowerBound && targetValue <= upperBound;
		}

		public float GetActionResultPercentage()
		{
			return this.gestureResultPercentage;
		}

		private float SliderModifier()
		{
			Assertion.Assert(GameStateManager.Instance.CurrentPhase == GamePhase.SHOOTING);
			var thresholdDifficulty = Factory.Get<LevelManager>().GetShooting();
			// Equals targetThreshold * (1 - difficulty): a threshold of 0.5 with difficulty 0.2
			// gives 0.4. It uses the threshold last stored by SetTarget.
			return targetThreshold - targetThreshold * thresholdDifficulty;
		}
	}
}
