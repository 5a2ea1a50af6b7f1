/*
 * Checks that the splash screen shows its three images one after another, that a tap moves it on,
 * and that it raises ON_SPLASH_DONE exactly once.
 */
using System.Linq;
using Garneto;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garrovio.Tests
{
    public class SplashTests
    {
        [Fact]
        public void SplashFadesItsImagesInTurnAndSignalsDoneOnce()
        {
            Game game = new Game();
            int done = 0;
            S88Signals.ON_SPLASH_DONE.AddListener(p => done++);

            game.Run("wait 1");
            Image[] images = Object.FindObjectOfType<SplashRoot>().GetComponentsInChildren<Image>(true);
            Assert.Equal(3, images.Length);
            Assert.InRange(images[0].color.a, 0.5f, 0.8f);
            Assert.False(images[1].gameObject.activeSelf);

            game.Run("wait 4");
            Assert.True(images[1].gameObject.activeSelf);
            Assert.Equal(0, done);

            game.Run("tap 10 10", "wait 0.1");
            Assert.True(images[2].gameObject.activeSelf);

            game.Run("wait 5");
            Assert.Equal(1, done);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
