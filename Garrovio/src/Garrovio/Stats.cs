/*
 * Shows a name and value pair in two Text fields, driven by two UniRx reactive string properties.
 * Start subscribes once, so each later change to either property rewrites its Text, and the
 * subscriptions end when this object is destroyed. UpdateValue sets both properties and the value
 * color.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio
{
	public class Stats : MonoBehaviour
	{
		public string StatsName { get { return this.statsName.Value; } }

		public string StatsValue { get { return this.statsValue.Value; } }

		[SerializeField]
		private Text textName;

		[SerializeField]
		private Text textValue;

		[SerializeField]
		private Color statsColor;

		[SerializeField]
		private StringReactiveProperty statsName;

		[SerializeField]
		private StringReactiveProperty statsValue;

		private void Awake()
		{
			Assertion.AssertNotNull(textName);
			Assertion.AssertNotNull(textValue);
		}

		private void Start()
		{
			RegisterListeners();
		}

		private void OnEnable()
		{
		}

		private void RegisterListeners()
		{
			Debug.LogFormat("Stats::RegisterListeneres\n");

			// A UniRx ReactiveProperty pushes its current value to a new subscriber, so values set
			// before Start still reach the Text fields.
			statsName.TakeUntilDestroy(this).Subscribe(a =>
			{
				textName.text = statsName.Value.ToString();
			});

			statsValue.TakeUntilDestroy(this).Subscribe(a =>
			{
				textValue.text = statsValue.Value;
				textValue.color = statsColor;
			});
		}

		public void UpdateValue(string statsName, string statsValue, Color color)
		{
			this.statsName.Value = statsName;
			this.statsValue.Value = statsValue;
			statsColor = color;
			// The color is written here as well because the value subscription does not fire when
			// the new string equals the old one.
			textValue.color = statsColor;
		}
	}
}
