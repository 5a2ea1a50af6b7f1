/*
 * Starts the game through the test harness and checks the way from boot to the main menu, and then
 * the main menu screens, the top bar and saving. The energy test puts an earlier timestamp under
 * TopBarRoot.KEY_ENERGY_EPOCH in PlayerPrefs between Restart and Boot, so that the restarted game
 * counts that time as passed. The other tests read the harness's Screen text and Log, or the data
 * folder on disk.
 */
using System;
using System.IO;
using System.Linq;
using Common.Utils;
using Garneto;
using Garrovio.Data;
using UnityEngine;
using Xunit;

namespace Garrovio.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootGoesOfflineThroughTheInternetBlockerToTheMainMenu()
        {
            // After 12 seconds the internet blocker is showing, and the main menu has not opened
            // behind it.
            Game game = new Game().Run("wait 12");
            Assert.Contains("InternetBlocker", game.Screen);
            Assert.DoesNotContain("Scene MainMenu", game.Screen);

            game.Run("click Continue", "wait 3");
            Assert.Contains("Scene MainMenu", game.Screen);
            Assert.Contains("apiFSM::Idle State", game.Log.ToString());
            Assert.Equal(-22143, Factory.Get<PlayerData>().PlayerID);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void MainMenuOpensAndClosesSettingsAndShopAndPlaysTheThemeOnce()
        {
            Game game = new Game().Boot();
            game.Run("click Settings", "wait 1");
            Assert.Contains("Scene Settings", game.Screen);
            Assert.DoesNotContain("Scene MainMenu", game.Screen);
            game.Run("click Back", "wait 1", "click Shop", "wait 1");
            Assert.Contains("Scene Shop", game.Screen);
            Assert.Contains("Bolang 143", game.Screen);
            game.Run("click Back", "wait 1");
            Assert.Contains("Scene MainMenu", game.Screen);
            // Split into log lines, the main theme's BGM line must appear exactly once across both
            // trips back to the main menu.
            Assert.Single(game.Log.ToString().Split('\n'), l => l.Contains("BGM MainTheme001"));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void TopBarShowsTheStartingPurseAndEnergyComesBackEveryHalfHourUpToTheMaximum()
        {
            Game game = new Game().Boot();
            Assert.Contains("CoinsText [text \"100\"]", game.Screen);
            Assert.Contains("PearlsText [text \"10\"]", game.Screen);
            // Six energy icons at full alpha mean the starting energy is the full 6.
            Assert.Equal(6, game.Screen.Split('\n').Count(l => l.Contains("[image energy alpha 1]")));

            // 2 energy then 5: 65 minutes give 2 back, never past the maximum of 6
            foreach (int change in new[] { -4, +3 })
            {
                if (change < 0) { Factory.Get<PlayerData>().DeductEnergy(-change); } else { Factory.Get<PlayerData>().AddEnergy(change); }
                int before = Factory.Get<PlayerData>().Energy.Value;
                game = game.Restart();
                // The timestamp is written after Restart and before Boot, so the restarted boot
                // reads it as 65 minutes in the past.
                PlayerPrefs.SetString(TopBarRoot.KEY_ENERGY_EPOCH, (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 65 * 60).ToString());
                game.Boot();
                Assert.Equal(Math.Min(6, before + 2), Factory.Get<PlayerData>().Energy.Value);
            }

            // full for two hours, then one spent: the half hour counts from when it was spent
            PlayerPrefs.SetString(TopBarRoot.KEY_ENERGY_EPOCH, (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 120 * 60).ToString());
            game.Run("wait 2");
            Factory.Get<PlayerData>().DeductEnergy(1);
            game.Run("wait 2");
            Assert.Equal(5, Factory.Get<PlayerData>().Energy.Value);
        }

        [Fact]
        public void TopBarFollowsThePurseAfterThePlayerDataIsReset()
        {
            Game game = new Game().Boot();
            Factory.Get<PlayerData>().ResetPlayerData();
            Factory.Get<PlayerData>().AddCash(50);
            game.Run("wait 1");
            // 150 is the starting 100 plus 50, so the reset puts the purse back to 100 and the top
            // bar shows the new value within a second.
            Assert.Contains("CoinsText [text \"150\"]", game.Screen);
        }

        [Fact]
        public void QuittingOnTheFirstFrameThrowsNothingFromTheGestureHandler()
        {
            Game game = new Game();
            // Quits before any Run call, so OnDisable must run and the log must have no line
            // naming DisableRecognizers.
            game.Session.Quit();
            Assert.Contains("GestureHandler::OnDisable", game.Log.ToString());
            Assert.DoesNotContain("GestureHandler.DisableRecognizers", game.Log.ToString());
        }

        [Fact]
        public void SavesAreEncryptedAndLoadedAgainAfterARestart()
        {
            Game game = new Game().Boot().Run("click Settings", "wait 1", "click SFX", "wait 1");
            game = game.Restart();
            string session = File.ReadAllText(Path.Combine(game.Data, "PlayerData", "sessionData.json"));
            // The word Toggle must not appear as plain text in the saved session file.
            Assert.DoesNotContain("Toggle", session);
            Assert.True(File.Exists(Path.Combine(game.Data, "PlayerData", "playerData.json")));

            game.Boot().Run("click Settings", "wait 1");
            // The SFX toggle turned off before the restart must still read off after loading.
            Assert.Contains("SFX [toggle off]", game.Screen);
            game.Run("click DeleteLocalData");
            // Only files directly inside each top-level subfolder of the data folder are checked;
            // files at the top level or in deeper subfolders are not looked at.
            Assert.Empty(Directory.GetDirectories(game.Data).SelectMany(Directory.GetFiles));
        }
    }
}
