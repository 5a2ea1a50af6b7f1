/*
 * Holds a row of PositionIndicator components addressed by signed position. It forwards state
 * changes, pause and resume to them, and moves the whole row onto a node.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Garrovio.Environment
{
	public class PositionSet : MonoBehaviour
	{
		[SerializeField] private PositionIndicator[] positionIndicators;

		private Dictionary<int, PositionIndicator> indicatorLibrary = null;

		private void Awake()
		{
			indicatorLibrary = new Dictionary<int, PositionIndicator>();
			for(int i = 0; i < positionIndicators.Length; i++)
			{
				// Keys are offset by two, so array index 0 becomes position -2; for example, five
				// indicators give keys -2 to 2. An unknown position makes the setters and GetNode
				// throw KeyNotFoundException.
				indicatorLibrary.Add(i-2, positionIndicators[i]);
			}
		}

		private void OnDestroy()
		{
			indicatorLibrary.Clear();
		}

		public void Pause()
		{
			foreach(PositionIndicator indicator in positionIndicators)
			{
				indicator.Pause = true;
			}
		}

		public void Resume()
		{
			foreach(PositionIndicator indicator in positionIndicators)
			{
				indicator.Pause = false;
			}
		}

		public void Move(Node node)
		{
			transform.position = node.transform.position;
		}

		public void SetNodeNormal(int position)
		{
			indicatorLibrary[position].SetNormal();
		}

		public void SetNodeBonus(int position)
		{
			indicatorLibrary[position].SetBonus();
		}

		public void SetNodeDeath(int position, float time, float delay = 0f, float duration = 0f)
		{
			// The signed position is also passed as the index the indicator sends in its burst
			// signal.
			indicatorLibrary[position].SetDeath (position, time, delay, duration);
		}

		public PositionIndicator GetNode(int position)
		{
			return indicatorLibrary[position];
		}
	}
}
