/*
 * Acts as the root of the game scene. Awake points the canvas at the system camera, caches the
 * platform, registers a random generator and this instance in Factory, and answers the
 * GameIsPaused query from the gamePaused field. Start defers its setup through CoroutineHelper,
 * where it seeds session ball counts and star targets, asks the Preloader for the trail,
 * environment and level-control scenes, and then reapplies the targets with difficulty modifiers
 * once loading and fade-out finish. InitializeGame then starts the GameStateManager. The same
 * gamePaused flag is written by pause-toggle signals and read by the query resolver and the
 * per-frame back-key handling. OnDestroy undoes the Factory, signal and query registrations.
 */
using System;
using System.Collections.Generic;
using Garrovio.AI;
using Garrovio.Data;
using Garrovio.Environment;
using Garrovio.Gameplay;
using uPromise;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common.Extensions;
using Common.Query;
using Common.Utils;
using Garneto;
using Garrovio.Tutorial;

namespace Garrovio.Kernel
{
    public class GameKernelRoot : S88Scene
    {

        #region Member Fields

        /// <summary>
        /// Asserted non-null in Awake; it is enabled and started only in InitializeGame, after the
        /// scenes have loaded.
        /// </summary>
        [SerializeField]
        private GameStateManager gameStateManager;

        /// <summary>
        /// Made non-interactable in InitializeGame while a tutorial targets this level, and made
        /// interactable again by the tutorial-done signal.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button pauseButton;

        /// <summary>
        /// The GameIsPaused query reads this flag when it is asked, not when the resolver is
        /// registered. Only PauseGame writes it, apart from the reset to false at the end of Start.
        /// </summary>
        [SerializeField]
        private bool gamePaused;

        /// <summary>
        /// Starts at 1 and only grows through IncremmentSecondWindCounter; PearlDamage derives its
        /// value from it.
        /// </summary>
        [SerializeField]
        private int secondWindCounter = 1;

        #endregion

        #region Properties
        public bool IsPaused
        {
            get { return gamePaused; }
        }

        public int SecondWindCounter
        {
            get { return secondWindCounter; }
        }

        /// <summary>
        /// Returns the Fibonacci number at position secondWindCounter by stepping the pair (result,
        /// previousNumber) from (0, 1). For counters 1, 2, 3, 4 and 5 it returns 1, 1, 2, 3 and 5,
        /// and a counter of 0 or below skips the loop and returns 0. Past a counter of 46 the
        /// unchecked int sums wrap.
        /// </summary>
        public int PearlDamage
        {
            get
            {
                int result = 0,
                    previousNumber = 1;

                // The counter is copied once, so the loop bound is fixed before iteration starts.
                for (int i = 0,localIterations = secondWindCounter; i < localIterations; i++)
                {
                    int swap = result;
                    result = previousNumber;
                    previousNumber = swap + previousNumber;
                }
                return result;
            }
        }
        #endregion


        /// <summary>
        /// Read once in Awake, so UpdateBackButton compares a stored value every frame instead of
        /// asking the platform again.
        /// </summary>
        private PlatformType cachedPlatfrom;

        #region Events

        protected override void Awake()
        {
            //setup camera
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            // The camera is looked up by name through the query system, so a camera must be
            // registered as SystemCamera before this Awake runs.
            canvas.worldCamera = QuerySystem.Query<Camera>("SystemCamera");

            cachedPlatfrom = Platform.GetPlatfromType();
            base.Awake();

            Assertion.AssertNotNull(gameStateManager);
            Assertion.AssertNotNull(pauseButton);

            // Both registrations let other components reach them through Factory.Get; OnDestroy
            // cleans both.
            Factory.Register<Common.Utils.Random>(new Common.Utils.Random());
            Factory.Register<GameKernelRoot>(this);

            // ShootingLogic.Update skips its tick when this resolver is missing or when it reports
            // true, so gameplay only advances while this object is alive and unpaused.
            QuerySystem.RegisterResolver(QueryName.GameIsPaused, (IQueryRequest request, IMutableQueryResult result) =>
            {
                result.Set(gamePaused);
            });
        }

        protected override void Start()
        {
            base.Start();

            //Perform following actions after delay to make sure services are registered
            Factory.Get<CoroutineHelper>().StartProcess(() =>
            {
                // These services are fetched inside the deferred process rather than in Start.
                LevelManager levelManager = Factory.Get<LevelManager>();
                UIManager uiManager = Factory.Get<UIManager>();
                PlayerData playerData = Factory.Get<PlayerData>();
                SessionData sessionData = Factory.Get<SessionData>();

                // This first pass uses the raw level values with no difficulty modifiers, so the
                // session and UI hold sensible numbers while scenes load; the Then handler below
                // overwrites them.
                sessionData.ResetBallCount(levelManager.Level.BallCount);
                sessionData.SetBallCountMax(levelManager.Level.BallCount);
                uiManager.UpdateTargetTries(
                     (uint)levelManager.Level.PerformanceBarUnits,
                    (uint)levelManager.Level.Star1Requirement,
                    (uint)levelManager.Level.Star2Requirement,
                    (uint)levelManager.Level.Star3Requirement);
                sessionData.ResetPerformanceCount(0);

                // The level's starting phase may be neither Invalid nor ONE_V_ONE.
                Assertion.Assert(!levelManager.Level.Phase.Equals(GamePhase.Invalid),
                            string.Format("GameKernelRoot::Start StartProcess Invalid initial phase! Level:{0} Phase:{1}\n",
                            levelManager.Level.Name,
                            levelManager.Level.Phase));

                Assertion.Assert(!levelManager.Level.Phase.Equals(GamePhase.ONE_V_ONE),
                            string.Format("GameKernelRoot::Start StartProcess Invalid initial phase! Level:{0} Phase:{1}\n",
                            levelManager.Level.Name,
                            levelManager.Level.Phase));

                // PauseGame calls EnvironmentManager.Instance, so pausing relies on this scene
                // having loaded.
                List<string> singletonScenes = new List<string> { "EnvironmentManager" };

                // A copy of the level's control scene names, used only to request each one.
                List<string> controls = new List<string>(levelManager.LevelControls);

                Preloader preloader = S88Scene.GetScene<Preloader>(EScene.Preloader);

                // Scenes are requested in this order: TrailDrawer, then the singleton scenes, then
                // each level control, all additive to the current scene.
                preloader.LoadScene("TrailDrawer", LoadSceneMode.Additive);

                singletonScenes.ForEach(scene =>
                {
                    preloader.LoadScene(scene, LoadSceneMode.Additive);
                });

                controls.ForEach(control =>
                {
                    preloader.LoadScene(control, LoadSceneMode.Additive);
                });

                // The promise factories are passed as Func<Promise>, so the load promise and then
                // the fade-out promise each start only when its turn comes. Then runs only if both
                // succeed and Fail only logs. Finally calls InitializeGame in both cases, so the
                // game starts even after a failed load.
                Promise.AllSequentially( new Func<Promise>[]
                {
                    preloader.LoadScenesPromise ,
                    preloader.FadeOutPromise
                })
                .Then(_ =>
                {
                    // The services are fetched again after loading instead of reusing the
                    // references taken before the scenes were loaded.
                    levelManager = Factory.Get<LevelManager>();
                    uiManager = Factory.Get<UIManager>();
                    playerData = Factory.Get<PlayerData>();
                    sessionData = Factory.Get<SessionData>();

                    // apply difficulty modifiers to ball count and performance meter.
                    int ballCount = levelManager.Level.BallCount;
                    uint performance = (uint)levelManager.Level.PerformanceBarUnits;
                    uint star1Requirement = (uint)levelManager.Level.Star1Requirement;
                    uint star2Requirement = (uint)levelManager.Level.Star2Requirement;
                    uint star3Requirement = (uint)levelManager.Level.Star3Requirement;

                    // Example: BallCount 10 with a ball modifier of 2 gives 8 balls. Star
                    // requirements 3/6/9 with a performance modifier of 2 become 5/8/11, and a bar
                    // of 10 is raised to 11. A negative modifier lowers the requirements, because
                    // both the uint cast and the addition wrap.
                    Difficulty d = levelManager.CategorizeStatsDifficulty(levelManager.LevelType);

                    int ballModifier = levelManager.BallCountModifier(d);
                    int performanceModifier = levelManager.PerformaceModifier(d);

                    ballCount = ballCount - ballModifier;

                    star1Requirement = star1Requirement + (uint)performanceModifier;
                    star2Requirement = star2Requirement + (uint) performanceModifier;
                    star3Requirement = star3Requirement + (uint)performanceModifier;
                    // The performance bar is never left shorter than the third-star requirement;
                    // when it is shorter or equal, the bar is set to exactly that requirement.
                    if (star3Requirement >= performance) performance = star3Requirement;

                    sessionData.ResetBallCount(ballCount);
                    sessionData.SetBallCountMax(ballCount);
                    sessionData.ResetPerformanceCount(0);
                    uiManager.UpdateTargetTries(performance, star1Requirement, star2Requirement, star3Requirement);
                })
                .Fail(_ =>
                {
                    Debug.LogErrorFormat("GameKernelRoot::Fail Error on loading scenes from Promise!\n");
                })
                .Finally(_ =>
                {
                    // InitializeGame runs after success or failure, once per Start.
                    InitializeGame();
                });

            }, gameObject);

            // These listeners and the tutorial-done listener are removed again in OnDestroy.
            GameSignals.OnButtonClicked.AddListener(OnButtonClicked);
            GameSignals.OnTogglePause.AddListener(OnTogglePause);

            TutorialSignal.ON_TUTORIAL_DONE.AddListener(OnTutorialDone);
            // While a tutorial targets this level, the pause button only logs each tutorial's
            // active and target flags and opens nothing. Otherwise it plays a click and opens the
            // pause screen, and a quit answer dispatches UNLOAD_LEVEL.
            AddButtonHandler(EButtonType.Pause, (parameters) =>
            {
                if(HasActiveTutorial())
                {
                   string warning = ColorExtension.LogHeader(ColorNames.yellow, "[WARNING]");
                    Debug.LogFormat("{0} GameKernalRoot::Pause Tutorial Dribbling:{1}-{2}\n",
                        warning,
                        DribblingTutorial.HasActiveTutorial(),
                        DribblingTutorial.IsTargetLevel());
                    Debug.LogFormat("{0} GameKernalRoot::Pause Tutorial Shooting:{1}-{2}\n",
                        warning,
                        ShootingTutorial.HasActiveTutorial(),
                        ShootingTutorial.IsTargetLevel());
                    Debug.LogFormat("{0} GameKernalRoot::Pause Tutorial Blocking:{1}-{2}\n",
                        warning,
                        BlockingTutorial.HasActiveTutorial(),
                        BlockingTutorial.IsTargetLevel());
                    Debug.LogFormat("{0} GameKernalRoot::Pause Tutorial Dunking:{1}-{2}\n",
                        warning,
                        DunkingTutorial.HasActiveTutorial(),
                        DunkingTutorial.IsTargetLevel());
                    Debug.LogFormat("{0} GameKernalRoot::Pause Tutorial OneVOne:{1}-{2}\n",
                        warning,
                        OneVOneTutorial.HasActiveTutorial(),
                        OneVOneTutorial.IsTargetLevel());
                }
                else
                {
                    Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
                    Factory.Get<GameProgressManager>().ShowPauseScreen((quit) =>
                    {
                        if (quit)
                        {
                            S88Signals.UNLOAD_LEVEL.Dispatch();
                        }
                    });
                }
            });
            // Runs synchronously at the end of Start, before the deferred setup, so every level
            // begins unpaused.
            gamePaused = false;
        }

        /// <summary>
        /// The back key is polled every frame, because it is read from Input rather than delivered
        /// by a signal.
        /// </summary>
        private void Update()
        {
            UpdateBackButton();
        }

        /// <summary>
        /// This undoes the Awake and Start registrations so a later kernel instance can register
        /// its own.
        /// </summary>
        protected override void OnDestroy()
        {
            Factory.Clean<Common.Utils.Random>();
            Factory.Clean<GameKernelRoot>();

            GameSignals.OnButtonClicked.RemoveListener(OnButtonClicked);
            GameSignals.OnTogglePause.RemoveListener(OnTogglePause);
            TutorialSignal.ON_TUTORIAL_DONE.RemoveListener(OnTutorialDone);

            QuerySystem.RemoveResolver(QueryName.GameIsPaused);
        }
        #endregion

        /// <summary>
        /// Each call moves PearlDamage to the next Fibonacci value, for example from 2 to 3 when
        /// the counter goes from 3 to 4.
        /// </summary>
        public void IncremmentSecondWindCounter()
        {
            secondWindCounter++;
        }
        /// <summary>
        /// Reached only from the loading promise's Finally. It picks background music from the
        /// level type, disables pausing during a targeted tutorial, and then enables and starts the
        /// GameStateManager.
        /// </summary>
        private void InitializeGame()
        {
            Debug.LogFormat("Scenes loaded.\n");

            LevelManager lm = Factory.Get<LevelManager>();
            LevelData level = lm.Level;

            switch (level.Type)
            {
                case LevelType.TrainingDribbling:
                    Factory.Get<AudioPlayer>().PlayBgm(BGM.Dribbling);
                    break;
                case LevelType.TrainingShooting:
                    Factory.Get<AudioPlayer>().PlayBgm(BGM.Shooting);
                    break;
                case LevelType.TrainingBlocking:
                    Factory.Get<AudioPlayer>().PlayBgm(BGM.Blocking);
                    break;
                case LevelType.TrainingDunking:
                    Factory.Get<AudioPlayer>().PlayBgm(BGM.Dunking);
                    break;
                case LevelType.OneVersusOne:
                    Factory.Get<AudioPlayer>().PlayBgm(BGM.OneOnOne);
                    break;
                default:
                    // An unknown level type fails the assertion and plays no music, but setup
                    // continues below.
                    Assertion.Assert(false, string.Format("GameKernelRoot::InitializeGame Invalid LevelType:{0} from Level:{1}\n", level.Type, level.Name));
                    break;
            }

            if (HasActiveTutorial())
            {
                pauseButton.interactable = false;
            }
            // The component is enabled before StartGame is called on it.
            gameStateManager.enabled = true;
            gameStateManager.StartGame();
        }

        /// <summary>
        /// Maps a clicked phase button to a GameStateManager phase change; any other button type
        /// falls through the switch with no effect.
        /// </summary>
        private void OnButtonClicked(Common.Signal.ISignalParameters parameters)
        {
            ButtonType type = (ButtonType)parameters.GetParameter("ButtonType");

            switch (type)
            {
                case ButtonType.DRIBBLING:
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.DRIBBLING);
                    }
                    break;

                case ButtonType.BLOCKING:
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.BLOCKING);
                    }
                    break;

                case ButtonType.SHOOTING:
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.SHOOTING);
                    }
                    break;

                case ButtonType.DUNKING:
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.DUNKING);
                    }
                    break;
            }
        }

        /// <summary>
        /// Besides updating the paused state, this deactivates the GestureHandler's game object
        /// while paused and reactivates it on resume, so it gets no Unity updates during a pause.
        /// </summary>
        private void OnTogglePause(Common.Signal.ISignalParameters parameters)
        {
            bool isPaused = (bool)parameters.GetParameter("IsPaused");
            PauseGame(isPaused);

            if (isPaused)
            {
                Factory.Get<GestureHandler>().gameObject.SetActive(false);
            }
            else
            {
                Factory.Get<GestureHandler>().gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Restores the pause button that InitializeGame turned off for a targeted tutorial.
        /// </summary>
        private void OnTutorialDone(Common.Signal.ISignalParameters parameters)
        {
            pauseButton.interactable = true;
        }

        /// <summary>
        /// With no argument it pauses. Either branch tells EnvironmentManager first and then stores
        /// the argument in gamePaused.
        /// </summary>
        private void PauseGame(bool pause = true)
        {
            if (pause)
            {
                EnvironmentManager.Instance.Pause();
                gamePaused = pause;
            }
            else
            {
                EnvironmentManager.Instance.Resume();
                gamePaused = pause;
            }
        }

        /// <summary>
        /// Only Android and the editor react, on release of Escape, and never while the Preloader
        /// is loading. An open settings scene receives a Back button signal. When unpaused with no
        /// pop-up and no tutorial, the pause screen opens. When paused with the pop-up collection
        /// open and no tutorial, the pause overlay resumes or the second-wind pop-up ends. Any
        /// other combination, such as an active tutorial, does nothing.
        /// </summary>
        private void UpdateBackButton()
        {
            if (cachedPlatfrom.Equals(PlatformType.ANDROID) || cachedPlatfrom.Equals(PlatformType.EDITOR))
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    bool isLoading = S88Scene.GetScene<Preloader>(EScene.Preloader).IsLoading;

                    if (isLoading)
                    {
                        return;
                    }

                    bool bForNewAndroidStuff = S88Scene.HasScene<SettingsRoot>(EScene.Settings);
                    if (bForNewAndroidStuff)
                    {
                        Common.Signal.Signal signal = S88Signals.ON_CLICKED_BUTTON;
                        // The shared signal's old parameters are cleared first, so its listeners
                        // see only this ButtonType entry.
                        signal.ClearParameters();
                        signal.AddParameter("ButtonType", EButtonType.Back);
                        signal.Dispatch();
                    }
                    else if (!gamePaused && !S88Scene.HasScene<PopUpCollectionRoot>(EScene.PopUpCollection) && !HasActiveTutorial())
                    {
                        Factory.Get<GameProgressManager>().ShowPauseScreen((quit) =>
                        {
                            if (quit)
                            {
                                S88Signals.UNLOAD_LEVEL.Dispatch();
                            }
                        });
                    }
                    else if (!HasActiveTutorial() && gamePaused && S88Scene.HasScene<PopUpCollectionRoot>(EScene.PopUpCollection))
                    {
                        PopUpCollectionRoot cacheScene = S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection);
                        Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);

                        // A registered PauseOverlay takes priority, so the second-wind pop-up is
                        // only ended when no pause overlay exists.
                        if (Factory.Has<PauseOverlay>())
                        {
                            Factory.Get<PauseOverlay>().OnClickedResume();
                            cacheScene.Hide();
                        }
                        else if (cacheScene.HasPopUp(Popup.SecondWind))
                        {
                            cacheScene.GetPopUp<SecondWindOverlay>().OnClickedEndNow();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any of the five tutorials is both active and targeted at the current level; an
        /// active tutorial for a different level does not count.
        /// </summary>
        private bool HasActiveTutorial()
        {
            return (
                (DribblingTutorial.HasActiveTutorial() && DribblingTutorial.IsTargetLevel()) ||
                (ShootingTutorial.HasActiveTutorial() && ShootingTutorial.IsTargetLevel()) ||
                (BlockingTutorial.HasActiveTutorial() && BlockingTutorial.IsTargetLevel()) ||
                (DunkingTutorial.HasActiveTutorial() && DunkingTutorial.IsTargetLevel()) ||
                (OneVOneTutorial.HasActiveTutorial() && OneVOneTutorial.IsTargetLevel()));
        }
    }
}
