/*
 * Base behaviour for gameplay modes: Awake runs the virtual Initialize, and subclasses override
 * the enable, disable and update hooks while sharing helpers for pause state, training-level
 * checks, second wind and the end cut scene.
 */
using UnityEngine;
using Garrovio.Gameplay;
using Garrovio.Environment;
using Common.Signal;
using Common.Query;
using Common.Utils;
using Garrovio.Data;
using Common.Extensions;
using Garneto;

namespace Garrovio
{
	// Base class meant only for MonoBehaviors since they are much easier almost all of the time.
	public class GameplayLogic : MonoBehaviour, IGameplayLogic
	{
		[SerializeField] protected Routine currentRoutine;
	
		/// <summary>
		/// Subclass overrides of Initialize run here, before OnEnable.
		/// </summary>
		protected virtual void Awake()
		{
			this.Initialize();
		}

		protected virtual void Update()
		{
			
		}
		
		public virtual void Initialize()
		{
			
		}
		
		public virtual void EnableLogic() {}
		public virtual void DisableLogic() {}

		public virtual bool IsPaused()
		{
			// Counts as paused when no "GameIsPaused" resolver is registered.
			return !QuerySystem.HasResolver("GameIsPaused") || QuerySystem.Query<bool>("GameIsPaused");
		}

		public bool IsTrainingModule()
		{
			return LevelType.Training.Has(Factory.Get<LevelManager>().Level.Type);
		}
		
		public bool IsTrainingModule( LevelType trainingLevel )
		{
			var currLevel = Factory.Get<LevelManager>().Level.Type;
			// Matches when the level type either Is or Has the given type.
			return currLevel.Is( trainingLevel ) || currLevel.Has( trainingLevel );
		}

		protected virtual bool NeedsToShowSendWind()
		{
			int ballCount = Factory.Get<SessionData>().BallCount;
			// A zero or negative ball count calls for second wind.
			return ballCount <= 0;
		}
		
		protected virtual void ShowSecondWind( ProcessAction visit )
		{
			Factory.Get<GameProgressManager>().ShowSecondWind(visit);
		}
		
		protected virtual void ShowCutScene()
		{
			// The post-cut-scene signal is dispatched 2 seconds after the end transition is
			// started.
			Factory.Get<CoroutineHelper>().StartProcess(2.0f, S88Signals.ON_SHOW_POST_CUT_SCENE.Dispatch);

			EnvironmentManager.Instance.ShowGameEndTransition(true);
		}
	}
}
