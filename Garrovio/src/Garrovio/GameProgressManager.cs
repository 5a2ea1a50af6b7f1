/*
 * Decides what happens after a play by comparing the session's performance count and ball count
 * with the current level's star requirements and performance bar size. Both are looked up through
 * Factory on every call, so the checks follow whatever level and session are active. Each star
 * check runs its optional callback only when it returns true. The popup methods pause the game
 * through a shared signal and show a blocker and overlay. When a popup closes they either give
 * back a ball and unpause, or dispatch a signal that leaves the level. CheckProgress is the
 * routing point that picks between these.
 */
using System;
using Common.Utils;
using Garneto;
using Garrovio.Data;
using uPromise;
using Garrovio.Environment;

namespace Garrovio {
  public class GameProgressManager : UnityEngine.MonoBehaviour {

    public GameProgressManager() { }

    #region -enable/disable-----------------------

    private void OnEnable() {
      Factory.Register(this);
    }

    private void OnDisable() {
      Factory.Clean<GameProgressManager>();
    }

    #endregion

    #region -codes---------------------------------

    /// <summary>
    /// Checks if the player has reached reached the goal needed to unlock the One Star in the level.
    /// </summary>
    public bool HasReachedOneStarGoal(ProcessAction visit = null) {
      // Example: with Star1Requirement 10, a performance of 10 or more runs visit and returns
      // true, while 9 returns false.
      LevelData level = Factory.Get<LevelManager>().Level;
      int playerPerformance = Factory.Get<SessionData>().PerformanceCount;

      if(playerPerformance >= level.Star1Requirement) {
        if(visit != null) { visit(); }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Checks if the player has reached reached the goal needed to unlock the Two Stars in the level.
    /// </summary>
    public bool HasReachedTwoStarGoal(ProcessAction visit = null) {
      LevelData level = Factory.Get<LevelManager>().Level;
      int playerPerformance = Factory.Get<SessionData>().PerformanceCount;

      if(playerPerformance >= level.Star2Requirement) {
        if(visit != null) { visit(); }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Checks if the player has reached reached the goal needed to unlock the Three Stars in the level.
    /// </summary>
    public bool HasReachedThreeStarGoal(ProcessAction visit = null) {
      LevelData level = Factory.Get<LevelManager>().Level;
      int playerPerformance = Factory.Get<SessionData>().PerformanceCount;

      if(playerPerformance >= level.Star3Requirement) {
        if(visit != null) { visit(); }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Checks if the player has not yet reached the goal needed to unlock the One Star in the level.
    /// </summary>
    public bool HasReachedNoStarGoal(ProcessAction visit = null) {
      // The exact opposite of HasReachedOneStarGoal: it returns true when performance is below
      // Star1Requirement, for example 9 against 10.
      LevelData level = Factory.Get<LevelManager>().Level;
      int playerPerformance = Factory.Get<SessionData>().PerformanceCount;

      if(playerPerformance < level.Star1Requirement) {
        if(visit != null) { visit(); }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Check if the player has filled in the performance meter.
    /// </summary>
    public bool HasReachedMaxPerformanceMeter(ProcessAction visit = null) {
      // Example: with PerformanceBarUnits 30, a performance of 30 or more counts as a full meter.
      LevelData level = Factory.Get<LevelManager>().Level;
      int playerPerformance = Factory.Get<SessionData>().PerformanceCount;
      int levelMax = level.PerformanceBarUnits;

      if(playerPerformance >= levelMax) {
        if(visit != null) { visit(); }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Triggers Pause Screen to appear on top of the game screen.
    /// </summary>
    public void ShowPauseScreen(ProcessActionWithResult visit) {
      // Pauses before the overlay opens. The close handler hides the window, the overlay root and
      // the blocker, passes the result to visit, and only then unpauses.
      TriggerPauseGame(true);

      UIManager uiManager = Factory.Get<UIManager>();
      uiManager.ShowBlocker(true);
      uiManager.ShowOverlayRoot(true);
      uiManager.PauseOverlay.ShowWindow(
        wResult => {
          uiManager.PauseOverlay.HideWindow();
          uiManager.ShowOverlayRoot(false);
          uiManager.ShowBlocker(false);
          visit(wResult);

          TriggerPauseGame(false);
        });
    }

    /// <summary>
    /// Triggers a removed ball from the ball rack to be placed back.
    /// </summary>
    public void ShowReplenishEnergy(ProcessAction visit = null) {
      TriggerPauseGame(true);
      UIManager uiManager = Factory.Get<UIManager>();
      PlayerData playerData = Factory.Get<PlayerData>();
      SessionData sessionData = Factory.Get<SessionData>();

      // The ball count is read before the window opens, so accepting sets the count to that value
      // plus one; for example, 0 becomes 1.
      int currentBallCount = sessionData.BallCount;

      uiManager.ShowBlocker(true);
      uiManager.ShowOverlayRoot(true);
      uiManager.ReplenishEnergy.ShowWindow(
        wResult => {
          uiManager.ReplenishEnergy.HideWindow();
          uiManager.ShowOverlayRoot(false);
          uiManager.ShowBlocker(false);
          // Declining dispatches the level-load signal and leaves the game paused, because only
          // the accept branch unpauses.
          if(!wResult) {
            S88Signals.ON_LOAD_LEVEL_FROM_CUT_SCENE.Dispatch();
          } else {
            sessionData.ResetBallCount(currentBallCount + 1);

            if(visit != null) {
              visit();
            }
            TriggerPauseGame(false);
          }
        });
    }

    /// <summary>
    /// Shows the Second Wind pop-up and gives back a ball when it is accepted.
    /// </summary>
    public void ShowSecondWind(ProcessAction visit) {
      SessionData sessionData = Factory.Get<SessionData>();
      int currentBallCount = sessionData.BallCount;
      // The session's popup state is set to Popup.Invalid before the popup scene is loaded.
      Factory.Get<SessionData>().UpdatePopUp(Popup.Invalid);

      SystemRoot root = S88Scene.GetScene<SystemRoot>(EScene.System);
      // Loads the popup collection scene additively, shows the SecondWind popup, then attaches the
      // result handler. The final step pauses the game after those steps, and the accept branch
      // unpauses.
      Promise.All(new Promise[] { root.LoadAdditivePromise<PopUpCollectionRoot>(EScene.PopUpCollection) }).Then((_) => {
        PopUpCollectionRoot collection = S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection);
        return collection.ShowPromise(Popup.SecondWind);
      }).Then((_) => {
        PopUpCollectionRoot collection = S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection);
        SecondWindOverlay secondWind = collection.GetPopUp<SecondWindOverlay>();

        secondWind.ShowWindow(wResult => {
          collection.Hide();
          secondWind.HideWindow();
          if(!wResult) {
            // Declining schedules ON_SHOW_POST_CUT_SCENE after 2 seconds and starts the end
            // transition, passing whether the one-star goal was reached.
            Factory.Get<CoroutineHelper>().StartProcess(2f, S88Signals.ON_SHOW_POST_CUT_SCENE.Dispatch);
            if(Factory.Get<GameProgressManager>().HasReachedOneStarGoal()) {
              EnvironmentManager.Instance.ShowGameEndTransition(true);
            } else {
              EnvironmentManager.Instance.ShowGameEndTransition(false);
            }
          } else {
            // Accepting gives back one ball relative to the count read when this method began,
            // then plays the second-wind animations, runs visit and unpauses.
            sessionData.ResetBallCount(currentBallCount + 1);
            EnvironmentManager.Instance.PlaySecondWindAnimations();

            if(visit != null) {
              visit();
            }
            TriggerPauseGame(false);
          }
        });
      }).Then((_) => {
        TriggerPauseGame(true);
      });
    }

    /// <summary>
    /// With zero or fewer balls, the Second Wind popup decides what happens next. With balls left,
    /// a full performance meter dispatches the level-load signal without running visit; otherwise
    /// visit runs directly.
    /// </summary>
    public void CheckProgress(ProcessAction visit) {
      UIManager uiManager = Factory.Get<UIManager>();
      PlayerData playerData = Factory.Get<PlayerData>();
      SessionData sessionData = Factory.Get<SessionData>();

      int playerBall = sessionData.BallCount;

      if(playerBall <= 0) {
        ShowSecondWind(visit);
      } else {
        if(HasReachedMaxPerformanceMeter()) {
          S88Signals.ON_LOAD_LEVEL_FROM_CUT_SCENE.Dispatch();
        } else {
          visit();
        }
      }
    }

    /// <summary>
    /// Returns true only when performance is below the bar maximum and lies within perc of a star
    /// target not yet reached; perc is clamped to the range 0 to 1.
    /// </summary>
    public bool CanAffordSecondWind(float perc = 0.8f) {
      float percentage = UnityEngine.Mathf.Clamp(perc, 0, 1);

      LevelData level = Factory.Get<LevelManager>().Level;
      int playerPerf = Factory.Get<SessionData>().PerformanceCount;
      int max = level.PerformanceBarUnits;

      if(playerPerf >= max) { return false; }

      int star1 = level.Star1Requirement;
      int star2 = level.Star2Requirement;
      int star3 = level.Star3Requirement;

      // Example with perc 0.8 and Star1Requirement 10: performance 8 qualifies (8 < 10 and 8 >=
      // 8.0), 7 does not (7 < 8.0), and 10 does not for that star because it is already reached.
      // Each star is then tried in turn.
      Func<int, int, float, bool> isEnough = delegate (int playerPerformance, int performanceTarget, float performancePercentage) {
        if(playerPerformance < performanceTarget && playerPerformance >= performanceTarget * performancePercentage) {
          return true;
        }
        return false;
      };

      if(isEnough(playerPerf, star1, percentage)) { return true; }
      if(isEnough(playerPerf, star2, percentage)) { return true; }
      if(isEnough(playerPerf, star3, percentage)) { return true; }

      return false;
    }

    /// <summary>
    /// Triggers the game to pause its operations with this signal.
    /// </summary>
    private static void TriggerPauseGame(bool paused = true) {
      // Clearing first drops the parameter left from the previous toggle, so the signal carries
      // only the current IsPaused value.
      GameSignals.OnTogglePause.ClearParameters();
      GameSignals.OnTogglePause.AddParameter("IsPaused", paused);
      GameSignals.OnTogglePause.Dispatch();
    }
    #endregion
  }
}
