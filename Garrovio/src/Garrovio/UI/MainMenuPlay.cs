/*
 * Destroys its own GameObject at wake unless its configured enemy type matches that of the
 * player's latest level, so only the matching variant remains.
 */
using UnityEngine;
using System;
using Common.Utils;

namespace Garrovio.UI {
	public class MainMenuPlay : MonoBehaviour {

		[SerializeField]
		private EnemyType enemyType;

        private void Awake()
        {
			var levelName = Factory.Get<Garrovio.Data.PlayerData>().GetLatestLevelName();
			var levels = Factory.Get<LevelManager>().levels;
			var levelData = levels.Find(l => l.Name.Equals(levelName));

			if (levelData.EnemyType != enemyType)
			{
                Destroy(this.gameObject);
			}

        }
    }
}
