/*
 * Plays intro and shoot animations on the Animator fetched in Awake. PlayShoot also schedules
 * OnShot 0.67 s later, and OnShot calls the delegate stored by Initialize, or nothing if none was
 * given.
 */
using Garrovio.VFX;
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class CrocoMartin : MonoBehaviour
    {
        const string PLAY_INTRO = "PlayIntro";
        const string PLAY_SHOOT = "Shoot";

        public delegate void AnimationCallback();
        AnimationCallback OnBallExplode;

        Animator animator;

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void Initialize(AnimationCallback ballExplodeDelegate)
        {
            OnBallExplode = ballExplodeDelegate;
        }

        public void PlayIntro()
        {
            animator.SetTrigger(PLAY_INTRO);
        }

        public void PlayShoot()
        {
            animator.SetTrigger(PLAY_SHOOT);
            // The delay is bound to this object through CoroutineHelper.
            Factory.Get<CoroutineHelper>().StartProcess(0.67f, OnShot, gameObject);
        }

        public void OnShot()
        {
            if (OnBallExplode != null)
                OnBallExplode();
        }
    }

}
