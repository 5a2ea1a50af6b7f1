/*
 * Indexes the serialized ball entries by type and by database ID, then registers itself with the
 * factory. Lookups work only after Start. OnDestroy clears both maps and unregisters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common.Utils;

namespace Garrovio
{
	public class BallDataManager : MonoBehaviour 
	{
		[SerializeField] private BallData[] ballData;

		private Dictionary<BallType, BallData> ballDictionary;
		private Dictionary<string, BallType> ballDBDictionary;

		private void Start()
		{
			ballDBDictionary = new Dictionary<string, BallType>();
			ballDictionary = new Dictionary<BallType, BallData>();
			foreach(BallData data in ballData)
			{
				ballDBDictionary.Add(data.DB_ID, data.Type);
				ballDictionary.Add(data.Type, data);
			}

			Factory.Register<BallDataManager>(this);
		}

		private void OnDestroy()
		{
			ballDictionary.Clear();
			ballDBDictionary.Clear();
			Factory.Clean<BallDataManager>();
		}

		public BallType GetBallType(string DB_ID)
		{
			// An unknown ID or type throws from the indexer, and duplicate IDs or types in the
			// array make Start throw.
			return ballDBDictionary[DB_ID];
		}

		public BallData GetBallData(BallType type)
		{
			return ballDictionary[type];
		}
	}
}
