/*
 * Grows the LevelTrail on the same object over Duration seconds while willAnimate is set, passing
 * each frame's elapsed-time ratio to LevelTrail.Draw.
 */
using UnityEngine;

namespace Garrovio
{
    [RequireComponent(typeof(LevelTrail))]
    public class LevelTrailAnimator : MonoBehaviour
    {
        [SerializeField]
        private bool willAnimate = false;
        public float Duration { get { return duration;}}
        [SerializeField]
        private float duration;
        [SerializeField]
        private float time;
        private LevelTrail trail;
     
        void Awake()
        {
            trail = GetComponent<LevelTrail>();
        }

        public void Update()
        {
            if (willAnimate)
            {
                // With duration 2 and time 1, the ratio is 0.5; once it reaches 1, Draw keeps
                // being called with 1 on every frame.
                var ratio = Mathf.Clamp01(time / duration);
                trail.Draw(ratio);
                time += Time.deltaTime;
            }
        }
    }
}
