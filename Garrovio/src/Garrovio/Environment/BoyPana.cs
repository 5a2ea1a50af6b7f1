/*
 * Animates an arrow-shooting character. QueueArrow groups requests so that one shot fires a second
 * after the first request, and the shot's effect depends on how many requests piled up in that
 * time. While enabled, it listens for death-node bursts and fires the falling arrow matching the
 * node. Initialize has every arrow compute its velocity ahead of shooting.
 */
using Common;
using Common.Signal;
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class BoyPana : MonoBehaviour
    {
        const string PLAY_INTRO = "PlayIntro";
        const string PLAY_SHOOT = "Shoot";
        const string PLAY_READY = "ReadyPlay";

        const float ANIM_TRAJECTORY_DELAY = 1.875f;

        [SerializeField]
        Animator animator;
        [SerializeField]
        Arrow initialArrow;
        [SerializeField]
        Arrow[] fallingArrows;

        [SerializeField]
        ParticleSystem normalShotVFX;
        [SerializeField]
        ParticleSystem strongShotVFX;
        [SerializeField]
        ParticleSystem ultimateShotVFX;

        [SerializeField]
        GameObject arrowMesh;

        /// <summary>
        /// Counts requests since the last shot. Zero means no shot timer is pending.
        /// </summary>
        int arrowQueue;

        private void OnEnable()
        {
            GameSignals.OnDeathNodeBurst.AddListener(TriggerFall);
        }

        private void OnDisable()
        {
            GameSignals.OnDeathNodeBurst.RemoveListener(TriggerFall);
        }

        public void Initialize()
        {
            foreach(Arrow fallingArrow in fallingArrows)
            {
                fallingArrow.CalculateVelocity();
            }
            initialArrow.CalculateVelocity();
        }

        public void PlayIntro()
        {
            animator.SetTrigger(PLAY_INTRO);

            Factory.Get<CoroutineHelper>().StartProcess(0.25f, delegate
            {
                animator.SetTrigger(PLAY_READY);
            }
            , gameObject);
        }

        public void QueueArrow()
        {
            // Only the first request of a batch starts the 1 s timer; later ones just raise the
            // count. Three calls within that second give one shot with arrowQueue at 3.
            if (arrowQueue <= 0)
                Factory.Get<CoroutineHelper>().StartProcess(1f, ShootArrow, gameObject);
            

            arrowQueue++;
        }

        void ShootArrow()
        {
            // One or two queued requests play the normal effect, three or four the strong one, and
            // five or more the ultimate one.
            if (arrowQueue > 4)
                ultimateShotVFX.Play();
            else if (arrowQueue > 2)
                strongShotVFX.Play();
            else
                normalShotVFX.Play();


            arrowMesh.SetActive(true);
            // The arrow mesh stays visible for 2 s. Then the initial arrow fires only if it is
            // still active and enabled, and the mesh is hidden.
            Factory.Get<CoroutineHelper>().StartProcess(2f, delegate
            {
                if (initialArrow.isActiveAndEnabled)
                    initialArrow.Shoot();
                arrowMesh.SetActive(false);
            }
                , gameObject);

            animator.SetTrigger(PLAY_SHOOT);
            // Resetting the count lets the next QueueArrow start a new timer.
            arrowQueue = 0;
        }

        public void TriggerFall(ISignalParameters parameters)
        {
            // The unboxing cast needs the parameter to be a boxed int. Indexes −2 to 2 map to
            // slots 0 to 4, so at least five falling arrows are needed, and other indexes are
            // ignored.
            int nodeIndex = (int)parameters.GetParameter("DribblingNodeIndex");
            if (nodeIndex >= -2 && nodeIndex <= 2)
                fallingArrows[nodeIndex + 2].Shoot();
        }
    }
}
