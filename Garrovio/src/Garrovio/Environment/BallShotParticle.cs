/*
 * Plays an inspector-assigned particle system each time the ball-shoot signal fires. Initialize
 * asserts that the reference is set and subscribes, and OnDestroy unsubscribes.
 */
using Common;
using Common.Signal;
using Common.Signal.Environment;
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class BallShotParticle : MonoBehaviour
    {
        [SerializeField]
        ParticleSystem shotParticle;

        public void Initialize()
        {
            // Unlike the hit effect, the system comes from the serialized field and not from
            // GetComponent.
            Assertion.AssertNotNull(shotParticle, "On Ball Shot VFX");

            GameSignals.OnBallShoot.AddListener(OnBallShoot);
        }

        private void OnDestroy()
        {
            GameSignals.OnBallShoot.RemoveListener(OnBallShoot);
        }

        private void OnBallShoot(ISignalParameters parameters)
        {
            shotParticle.Play();
            
        }
    }
}
