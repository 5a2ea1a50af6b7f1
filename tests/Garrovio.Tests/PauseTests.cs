using Common.Utils;
using Garrovio.Data;
using Xunit;

namespace Garrovio.Tests
{
    public class PauseTests
    {
        [Fact]
        public void PauseOpensTheQuitWindowResumeGoesOnAndQuitReturnsToTheMap()
        {
            Game game = LevelTests.Play("level002", "level002");
            game.Run("click Pause", "wait 1");
            Assert.Contains("QuitWindow", game.Screen);
            Assert.Equal(0f, UnityEngine.Time.timeScale);
            game.Run("click Resume", "wait 1");
            Assert.DoesNotContain("QuitWindow", game.Screen);
            Assert.Equal(1f, UnityEngine.Time.timeScale);

            game.Run("key Escape", "wait 1", "click Quit", "click Yes", "wait 3");
            Assert.Contains("Scene LevelMapSelection", game.Screen);
            Assert.DoesNotContain("Scene GameKernel", game.Screen);
        }

        [Fact]
        public void OutOfBallsSecondWindPricesInPearlsAndKeepPlayingGivesABallBack()
        {
            Game game = LevelTests.Play("level002", "level002");
            for (int i = 0; i < 5 && !game.Screen.Contains("SecondWind"); i++) { LevelTests.Shoot(game, false); }
            Assert.Contains("Price [text", game.Screen);
            int pearls = Factory.Get<PlayerData>().Pearls.Value;
            game.Run("click KeepPlaying", "wait 2");
            Assert.Equal(pearls - 1, Factory.Get<PlayerData>().Pearls.Value);
            Assert.Equal(1, Factory.Get<SessionData>().BallCount);
            Assert.DoesNotContain("Scene PopUpCollection", game.Screen);
        }
    }
}
