/*
 * Loads the audio sets a scene needs, then unloads its own scene. The general collection is always
 * imported first with ImportAudioList, and AddAudioList then puts further sets on top of it. In
 * GameKernel the level type picks one mode collection plus the general music set. Menu scenes get
 * only the general music set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Garrovio;
using Garneto;

public class SceneAudioImport : MonoBehaviour 
{
	#region Serialized Variables
	[SerializeField] private AudioBGMDictionary generalBgmCollection;
	[SerializeField] private AudioCollectionDictionary generalCollection;

	[SerializeField] private AudioCollectionDictionary dribblingCollection;
	[SerializeField] private AudioCollectionDictionary dunkingCollection;
	[SerializeField] private AudioCollectionDictionary shootingCollection;
	[SerializeField] private AudioCollectionDictionary blockingCollection;

	[SerializeField] private AudioCollectionDictionary pvpCollection;
	#endregion

	private void Start() 
	{
		Common.Utils.Factory.Get<AudioPlayer>().ImportAudioList(generalCollection);

		LevelType type = Common.Utils.Factory.Get<LevelManager>().LevelType;
		// The level type is read in every scene, but only the GameKernel branch uses it.
		EScene currScene = Common.Query.QuerySystem.Query<EScene>("CurrentScene");
		if(currScene == EScene.GameKernel)
		{
			switch(type)
			{
			case LevelType.TrainingBlocking:
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(blockingCollection);
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(generalBgmCollection);
				break;
			case LevelType.TrainingDribbling:
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(dribblingCollection);
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(generalBgmCollection);
				break;
			case LevelType.TrainingDunking:
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(dunkingCollection);
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(generalBgmCollection);
				break;
			case LevelType.TrainingShooting:
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(shootingCollection);
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(generalBgmCollection);
				break;
			// Every level type not named above falls back to the pvp collection, so an unmatched
			// mode still gets both a mode set and music.
			default:
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(pvpCollection);
				Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(generalBgmCollection);
				break;
			}
		}

		// Scenes other than these three and GameKernel receive nothing beyond the general
		// collection.
		switch(currScene)
		{
		case EScene.Splash:
		case EScene.Login:
		case EScene.LevelMapSelection:
			Common.Utils.Factory.Get<AudioPlayer>().AddAudioList(generalBgmCollection);
			break;
		}

		// The scene named after this object is unloaded once the lists are queued, so the importer
		// runs once per load and removes itself.
		SceneManager.UnloadScene(base.gameObject.name);
	}
}
