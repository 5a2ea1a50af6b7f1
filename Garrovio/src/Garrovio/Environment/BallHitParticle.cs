/*
 * Plays the ParticleSystem on this object on every ball-bounce signal. Initialize finds the
 * system, asserts that it exists, and subscribes; nothing plays before Initialize. OnDestroy
 * removes the listener.
 */
using Common;
using Common.Signal;
using Common.Signal.Environment;
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class BallHitParticle : MonoBehaviour
    {
        ParticleSystem hitParticle;

        public void Initialize()
        {
            hitParticle = GetComponent<ParticleSystem>();
            Assertion.AssertNotNull(hitParticle, "On Ball Hit VFX");

            GameSignals.OnBallBounce.AddListener(OnBallBounce);
        }

        private void OnDestroy()
        {
            GameSignals.OnBallBounce.RemoveListener(OnBallBounce);
        }

        private void OnBallBounce(ISignalParameters parameters)
        {
            hitParticle.Play();
        }
    }
}
