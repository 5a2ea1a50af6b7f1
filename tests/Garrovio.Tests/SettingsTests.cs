/*
 * Checks the settings screen through the scripted Game runner: the audio and alarm toggles, the
 * credits roll, the outside links and the social login and logout buttons, and that the
 * sound-effects toggle persists across a restart. It reads the rendered screen text, the log and
 * SessionData, and it reaches into OverwriteManager's private covers by reflection to see whether
 * they are shown. A log mark, taken as the log's length, lets a check look only at what a step
 * wrote.
 */
using System;
using System.Reflection;
using Common.Signal;
using Common.Utils;
using Garneto;
using Garrovio.Data;
using UnityEngine;
using Xunit;

namespace Garrovio.Tests
{
    public class SettingsTests
    {
        /// <summary>The log written since a mark, the length of the log when it was taken.</summary>
        private static string Since(Game game, int mark) { return game.Log.ToString().Substring(mark); }

        /// <summary>One of OverwriteManager's covers and windows.</summary>
        private static GameObject Cover(string field)
        {
            // Reads a private instance field by reflection; an unknown field name makes GetField
            // return null, and the next line then throws.
            FieldInfo f = typeof(OverwriteManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
            return (GameObject)f.GetValue(Factory.Get<OverwriteManager>());
        }

        private static bool Shown(string field) { return Cover(field).activeSelf; }

        /// <summary>Counts the times its object is shown.</summary>
        private class Seen : MonoBehaviour
        {
            public int Shown;

            /// <summary>
            /// Unity calls OnEnable each time the object becomes active, so the count rises once
            /// per showing.
            /// </summary>
            private void OnEnable() { Shown++; }
        }

        [Fact]
        public void TogglesCreditsFacebookLoginAndLogoutAndLinksWork()
        {
            Game game = new Game().Boot().Run("click Settings", "wait 1");
            SessionData session = Factory.Get<SessionData>();
            Assert.Contains("BGM [toggle on]", game.Screen);
            Assert.Contains("BGM [playing MainTheme001]", game.Screen);

            // BGM off pauses the music and hides its label; on again plays it again
            game.Run("click BGM", "wait 1");
            Assert.False(session.ToggleBGM.Value);
            Assert.DoesNotContain("BGMOn [text", game.Screen);
            Assert.DoesNotContain("[playing MainTheme001]", game.Screen);
            game.Run("click BGM", "wait 1");
            Assert.True(session.ToggleBGM.Value);
            Assert.Contains("BGMOn [text \"BGM on\"]", game.Screen);
            Assert.Contains("BGM [playing MainTheme001]", game.Screen);

            game.Run("click Alarm", "wait 1");
            Assert.False(session.ToggleAlarm.Value);
            Assert.Contains("Alarm [toggle off]", game.Screen);
            Assert.DoesNotContain("AlarmOn [text", game.Screen);

            // the credits roll up over the settings, then the settings come back by themselves
            game.Run("click Credits", "wait 5");
            Assert.Contains("CreditsRoll [text \"Credits\"]", game.Screen);
            Assert.DoesNotContain("SettingsPage", game.Screen);
            Assert.Contains("Title [text \"Credits\"]", game.Screen);
            Credits credits = UnityEngine.Object.FindObjectOfType<Credits>();
            // Partway through, the roll sits between these heights, which shows that it is moving;
            // after it ends it is back at 0.
            Assert.InRange(credits.transform.position.y, 3000f, 11420f);
            game.Run("wait 13");
            Assert.DoesNotContain("CreditsPage", game.Screen);
            Assert.Contains("SettingsPage", game.Screen);
            Assert.Contains("Title [text \"Settings\"]", game.Screen);
            Assert.Equal(0f, credits.transform.position.y);
            // Back while they roll closes them only
            game.Run("click Credits", "wait 1", "click Back", "wait 1");
            Assert.Contains("SettingsPage", game.Screen);
            Assert.Contains("Scene Settings", game.Screen);

            // Only the lines written by these four clicks are compared. RestorePurchase writes no
            // URL line, so three lines are expected, and line endings are normalised before the
            // comparison.
            int mark = game.Log.ToString().Length;
            game.Run("click Privacy", "click Terms", "click Contact", "click RestorePurchase");
            Assert.Equal(
                "[Application.OpenURL] http://publisher.example/privacy-policy-2/\n" +
                "[Application.OpenURL] http://publisher.example/terms-and-condition/\n" +
                "[Application.OpenURL] mailto: gamesupport@studio.example?subject= [Barangay 143] - Contact Us\n",
                Since(game, mark).Replace("\r\n", "\n"));

            // Facebook: offline the button is off and reads Connect
            Assert.Contains("Facebook [button (off)", game.Screen);
            Assert.Contains("FacebookText [text \"Connect\"]", game.Screen);
            // The counter is attached before the click so that it starts at zero; a value of 1
            // means the loading cover was shown exactly once.
            Seen loading = Cover("loading").AddComponent<Seen>();
            // online the button is on, as BarangayDataHandler leaves it
            Factory.Get<SettingManager>().EnableFBButton(true);
            game.Run("click Facebook", "wait 1");
            Assert.Equal(1, loading.Shown);
            Assert.Contains("SystemRoot::OnFacebookLoginRequested Login:Failed", game.Log.ToString());
            // After the failed login the loading cover is hidden again and the session stays
            // signed out.
            Assert.False(Shown("loading"));
            Assert.False(session.ToggleFacebook.Value);
            Assert.Contains("Facebook [button, image", game.Screen);
            Assert.Contains("FacebookText [text \"Connect\"]", game.Screen);

            // signed in, the button logs out: it asks OverwriteManager's Logout window
            session.ToggleFacebook.Value = true;
            // Setting the session value is enough to switch the button text to Logout; the text
            // follows the value, not a real login.
            Assert.Contains("FacebookText [text \"Logout\"]", game.Screen);
            game.Run("click Facebook", "wait 1");
            Assert.Contains("[GARNETO] OverwriteManager::UpdateDisplay Window:Logout", game.Log.ToString());
            Assert.True(Shown("logoutWindow"));
            // The button is off while the Logout window is open and comes back after No, which
            // leaves the session signed in.
            Assert.Contains("Facebook [button (off)", game.Screen);
            game.Run("click LogoutWindow/No", "wait 1");
            Assert.False(Shown("logoutWindow"));
            Assert.Contains("Facebook [button, image", game.Screen);
            Assert.True(session.ToggleFacebook.Value);

            Assert.DoesNotContain("no active button", game.Log.ToString());
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void SfxOffSilencesTheNextButtonSoundsAndStaysOffAfterARestart()
        {
            Game game = new Game().Boot().Run("click Settings", "wait 1");
            // the press that turns SFX off still clicks: the sound plays before the toggle flips
            int mark = game.Log.ToString().Length;
            game.Run("click SFX", "wait 1");
            Assert.Contains("[AudioPlayer] SFX ButtonClick", Since(game, mark));
            Assert.False(Factory.Get<SessionData>().ToggleSFX.Value);
            Assert.DoesNotContain("SFXOn [text", game.Screen);

            mark = game.Log.ToString().Length;
            game.Run("click Alarm", "click Back", "wait 1");
            Assert.Contains("Scene MainMenu", game.Screen);
            // With SFX off, neither Alarm nor Back writes any AudioPlayer SFX line.
            Assert.DoesNotContain("[AudioPlayer] SFX", Since(game, mark));

            // The restart runs on the same data, so the toggle must come back off.
            game = game.Restart().Boot();
            mark = game.Log.ToString().Length;
            game.Run("click Settings", "wait 1");
            Assert.Contains("SFX [toggle off]", game.Screen);
            Assert.DoesNotContain("SFXOn [text", game.Screen);
            Assert.DoesNotContain("[AudioPlayer] SFX", Since(game, mark));

            // on again: the press itself is silent, the next one clicks
            game.Run("click SFX", "wait 1");
            Assert.DoesNotContain("[AudioPlayer] SFX", Since(game, mark));
            Assert.Contains("SFXOn [text \"SFX on\"]", game.Screen);
            game.Run("click Back", "wait 1");
            Assert.Contains("[AudioPlayer] SFX ButtonClick", Since(game, mark));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
