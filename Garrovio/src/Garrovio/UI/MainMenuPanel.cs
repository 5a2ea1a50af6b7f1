/*
 * Sets the main menu's play preview from the player's latest level: the panel sprite by that
 * level's enemy type and the background by level number. On the first run it also shows the
 * first-play preview and hides the next-challenge text.
 */
using UnityEngine;
using System;
using Garneto;
using Common.Utils;
using UnityEngine.UI;

namespace Garrovio.UI {
	public class MainMenuPanel : MonoBehaviour {

		[SerializeField]
		private Image playPanel;

		[SerializeField]
		private PlayBGSprites sprites;

		[SerializeField]
		private Image backgroundPreview;

		[SerializeField]
		private Sprite[] backgroundSprite;

		[SerializeField]
		private Button play;
		public Button Play { get { return play; } }

		[SerializeField]
		private GameObject firstPlayPreview;

		[SerializeField]
		private GameObject nextChallengeText;
		private void Awake()
		{
			Assertion.AssertNotNull( play );
			Assertion.AssertNotNull( playPanel );
			Assertion.AssertNotNull( sprites );
			Assertion.AssertNotNull( firstPlayPreview );
			Assertion.AssertNotNull ( nextChallengeText );
			Assertion.Assert ( sprites.Count > 0 );
		}

		private void Start()
		{
			var levelName = Factory.Get<Garrovio.Data.PlayerData>().GetLatestLevelName();
			var levels = Factory.Get<LevelManager>().levels;
			var levelData = levels.Find(l => l.Name.Equals(levelName));

			// The latest level counts from 1 and the sprites from 0: level 1 uses
			// backgroundSprite[0], so the array needs one entry per level.
			int lvlCount = Factory.Get<Garrovio.Data.PlayerData>().GetLatestLevel()-1;
			playPanel.sprite = sprites[levelData.EnemyType];
			backgroundPreview.sprite = backgroundSprite[lvlCount];
            // nextChallengeText is only switched off on the first run; otherwise it keeps its
            // scene state.
            if (Factory.Get<Garrovio.Data.PlayerData>().FirstRun == true)
			{
				firstPlayPreview.SetActive(true);
				nextChallengeText.SetActive(false);
			}

			else
				firstPlayPreview.SetActive(false);
		}

	}
}
