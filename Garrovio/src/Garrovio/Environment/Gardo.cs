/*
 * Sends intro, idle, win and lose triggers to the Animator on the same object, fetched in Awake.
 * Each Play method only sets its trigger and leaves the transitions to the animator controller.
 */
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class Gardo : MonoBehaviour
    {
        const string PLAY_INTRO = "PlayIntro";
        const string PLAY_IDLE = "Idle";
        const string PLAY_WIN = "Win";
        const string PLAY_LOSE = "Lose";

        Animator animator;

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void PlayIntro()
        {
            animator.SetTrigger(PLAY_INTRO);
            
        }

        public void PlayIdle()
        {
            animator.SetTrigger(PLAY_IDLE);
        }

        public void PlayWin()
        {
            animator.SetTrigger(PLAY_WIN);
        }

        public void PlayLose()
        {
            animator.SetTrigger(PLAY_LOSE);
        }
    }
}
