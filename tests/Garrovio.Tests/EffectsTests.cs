/*
 * Two tests load a scene, advance it with timed commands and then read the live Unity objects. One
 * follows the hit-effect sprite sheets frame by frame through their texture offsets. The other
 * clears the transition queue during a fade and checks that its canvas goes away.
 */
using System.Linq;
using Common.Utils;
using Garrovio.Environment;
using UnityEngine;
using Xunit;

namespace Garrovio.Tests
{
    public class EffectsTests
    {
        /// <summary>Each sheet shows frame (int)(t * 10) of its 24; four of them destroy their effect at frame 23.</summary>
        [Fact]
        public void HitEffectsStepTheirFramesAndTheDustAndSmallShockWaveEndAtTheLastFrame()
        {
            // At 1.05 s each sheet is on frame (int)(10.5) = 10, so its offset is 10/24.
            Game game = new Game().Run("load HitEffects", "wait 1.05");
            foreach (MeshRenderer sheet in Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "Sheet"))
            {
                Assert.Equal(10f / 24f, sheet.sharedMaterial.mainTextureOffset.x, 4);
                Assert.Equal(new Vector2(1f / 24f, 1f), sheet.sharedMaterial.mainTextureScale);
            }

            // At 2.25 s (frame 22) all six sheets remain. A further 0.1 s reaches frame 23, where
            // four destroy their effect and leave the two named below.
            game.Run("wait 1.2");
            Assert.Equal(6, Object.FindObjectsOfType<MeshRenderer>().Count(r => r.name == "Sheet"));
            game.Run("wait 0.1");
            string[] left = Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "Sheet").Select(r => r.transform.parent.name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "HitShockWaveBigAniMod", "HitSparkSmallAniMod" }, left);

            // At 2.55 s the frame count is 25, which the test expects to wrap to frame 1, offset
            // 1/24.
            game.Run("wait 0.2");
            foreach (MeshRenderer sheet in Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "Sheet"))
            {
                Assert.Equal(1f / 24f, sheet.sharedMaterial.mainTextureOffset.x, 4);
            }
        }

        /// <summary>The second wind clears the queue whatever plays; a fade that was running ends with it.</summary>
        [Fact]
        public void ClearingTheTransitionQueueStopsARunningFadeAndHidesTheCanvas()
        {
            // The 0.05 s wait catches the fade while it runs, so its canvas is still up when the
            // queue is cleared.
            Game game = new Game().Run("load Transitions", "wait 1", "click FADE", "wait 0.05");
            Assert.Contains("Canvas", game.Shown("TransitionManager"));
            Factory.Get<TransitionWindow>().ClearQueue();
            game.Run("wait 1");
            Assert.DoesNotContain("Canvas", game.Shown("TransitionManager"));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
