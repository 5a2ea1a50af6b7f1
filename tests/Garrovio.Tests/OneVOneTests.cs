/*
 * Plays level005 by reading the current phase at each step and answering with that phase's input.
 * It stops when a cut scene or the results appear. The order of phases is recorded for the checks
 * at the end.
 */
using System.Collections.Generic;
using Common.Utils;
using Garrovio.Data;
using Garrovio.Gameplay;
using Xunit;

namespace Garrovio.Tests
{
    public class OneVOneTests
    {
        /// <summary>Level005 (1v1): dribbling, the shoot button at a shoot node to shooting (or dunking after the last
        /// wave), blocking, dribbling again, each through a transition, until the level ends with its results.</summary>
        [Fact]
        public void AOneVersusOneLevelCyclesItsPhasesThroughTransitionsToTheEnd()
        {
            Game game = LevelTests.Play("level005", "level005");
            Assert.Equal(GamePhase.DRIBBLING, GameStateManager.Instance.CurrentPhase);
            List<GamePhase> phases = new List<GamePhase> { GamePhase.DRIBBLING };
            // At most 3000 steps, so a level that never ends fails instead of hanging.
            for (int i = 0; i < 3000 && !game.Screen.Contains("Scene VisualNovel") && !game.Screen.Contains("Scene Result"); i++)
            {
                GamePhase phase = GameStateManager.Instance.CurrentPhase;
                // A phase is added only when it differs from the last one recorded, so the list
                // holds the sequence of changes.
                if (phases[phases.Count - 1] != phase) { phases.Add(phase); }
                // The EndNow prompt is first declined with KeepPlaying. If it is still shown,
                // EndNow is clicked to end the level.
                if (game.Screen.Contains("EndNow [button]")) { game.Run("click KeepPlaying", "wait 1"); if (game.Screen.Contains("EndNow [button]")) { game.Run("click EndNow", "wait 3"); } }
                else if (phase == GamePhase.DRIBBLING && game.Screen.Contains("Shoot [image shoot alpha 1, button]")) { game.Run("click Shoot", "wait 3"); }
                else if (phase == GamePhase.SHOOTING) { LevelTests.Shoot(game, true); }
                else if (phase == GamePhase.BLOCKING) { game.Run("swipe 960 300 960 800", "wait 0.5"); }
                else if (phase == GamePhase.DUNKING) { DunkingTests.TracePattern(game, 0); }
                else { game.Run("wait 0.2"); }
            }
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 3");
            Assert.Contains("Scene Result", game.Screen);
            Assert.Contains(GamePhase.SHOOTING, phases);
            Assert.Contains(GamePhase.BLOCKING, phases);
            // Blocking must not be the first recorded phase, and dribbling must come back after
            // it. On failure the message lists the recorded phases.
            Assert.True(phases.IndexOf(GamePhase.BLOCKING) > 0 && phases.LastIndexOf(GamePhase.DRIBBLING) > phases.IndexOf(GamePhase.BLOCKING), string.Join(" ", phases));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
