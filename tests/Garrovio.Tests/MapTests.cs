/*
 * Each test boots fresh and opens the map. The first level is open and the second locked, and a
 * click on the locked one is refused. Play spends energy and opens the cut scene, and Play without
 * enough energy opens the refill window over the map. The cut scene then steps line by line into
 * the level.
 */
using Common.Utils;
using Garrovio.Data;
using Xunit;

namespace Garrovio.Tests
{
    public class MapTests
    {
        private static Game ToMap() { return new Game().Boot().Run("click Play", "wait 3"); }

        [Fact]
        public void MapUnlocksLevelOneShowsItsBoardAndPlayPaysEnergyForTheCutScene()
        {
            Game game = ToMap();
            Assert.Contains("Title [text \"Level 1: Dribbling\"]", game.Screen);
            Assert.Contains("Energy [text \"1\"]", game.Screen);
            Assert.Contains("Number [text \"1\"]", game.Shown("level001"));
            Assert.DoesNotContain("Lock", game.Shown("level001"));
            Assert.Contains("Lock [image lock0", game.Shown("level002"));
            Assert.DoesNotContain("Number", game.Shown("level002"));
            game.Run("click level002/Select");
            // The locked level's select is refused, and only this log line shows it.
            Assert.Contains("LOCKED! Title:Level 2", game.Log.ToString());

            game.Run("click InfoBoard/Play", "wait 3");
            // Energy reads 5 once Play has paid for the level.
            Assert.Equal(5, Factory.Get<PlayerData>().Energy.Value);
            Assert.Contains("Scene VisualNovel", game.Screen);
            Assert.DoesNotContain("Scene LevelMapSelection", game.Screen);
        }

        [Fact]
        public void PlayWithoutEnergyOpensTheRefillWindow()
        {
            Game game = ToMap();
            // Taking six is expected to leave less energy than Play needs, so the map stays loaded
            // beneath the refill window.
            Factory.Get<PlayerData>().DeductEnergy(6);
            game.Run("click InfoBoard/Play", "wait 2");
            Assert.Contains("RefillWindow", game.Screen);
            Assert.Contains("Scene LevelMapSelection", game.Screen);
        }

        [Fact]
        public void CutSceneShowsEachLineThenGoesOnToTheLevel()
        {
            Game game = ToMap().Run("click InfoBoard/Play");
            // Polls every 0.02 s, for at most two seconds, until the cut scene is loaded.
            for (int i = 0; i < 100 && !game.Screen.Contains("Scene VisualNovel"); i++) { game.Run("wait 0.02"); }
            // a Next before the cut scene has started is not taken
            game.Run("click Next", "wait 3");
            Assert.Contains("Line [text \"Today we work on dribbling.\"]", game.Screen);
            game.Run("click Next", "wait 1");
            Assert.DoesNotContain("Today we work on dribbling.", game.Screen);
            game.Run("click Next", "wait 1", "click Next", "wait 2");
            // Two more Next clicks finish the lines, and the game kernel scene replaces the cut
            // scene.
            Assert.Contains("Scene GameKernel", game.Screen);
            Assert.DoesNotContain("Scene VisualNovel", game.Screen);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
