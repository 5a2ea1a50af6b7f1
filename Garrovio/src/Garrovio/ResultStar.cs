/*
 * Maps a level Status onto three star images. UpdateStatus stores the status and calls
 * UpdateProgress. UpdateProgress clears every shine, then picks a sprite for each star and turns
 * on one shine per earned star. UpdateProgress can also be called alone to redraw from the
 * serialized status.
 */
using UnityEngine;
using UnityEngine.UI;

using Common.Extensions;

namespace Garrovio
{
    public class ResultStar : MonoBehaviour
    {
        /// <summary>
        /// Indexed 0 to 3 by UpdateProgress, so at least four sprites are needed. Indices 0 and 1
        /// go to the outer stars, with 0 used once that star is counted. Indices 2 and 3 go to the
        /// middle star, with 2 used once it is counted.
        /// </summary>
        [SerializeField]
        private Sprite[] SpriteStars;
        [SerializeField]
        private Status status;
        [SerializeField]
        private Image[] stars;
        /// <summary>
        /// Indexed 0 to 2, one entry per counted star.
        /// </summary>
        [SerializeField]
        private Image[] shine;

        public Status Status { get { return status; } }

        private void Awake()
        {
            // Every case in UpdateProgress addresses star indices 0 to 2.
            Assertion.Assert(stars.Length == 3);
        }

        public void UpdateStatus(Status status)
        {
            this.status = status;
            UpdateProgress();
        }

        public void UpdateProgress()
        {
            // Clearing every shine first means a lower status never keeps a glow from an earlier,
            // higher one.
            foreach (Image each in shine) { each.enabled = false; }
            switch(status)
            {
                // Hides all three stars. The shines are already off.
                case Status.Invalid:
                case Status.Locked:
                    stars[0].gameObject.SetActive(false);
                    stars[1].gameObject.SetActive(false);
                    stars[2].gameObject.SetActive(false);
                    break;

                // Shows all three stars empty: the outer stars get sprite 1 and the middle star
                // gets sprite 3.
                case Status.Unlocked:
                    stars[0].gameObject.SetActive(true);
                    stars[0].sprite = SpriteStars[1];
                    stars[1].gameObject.SetActive(true);
                    stars[1].sprite = SpriteStars[3];
                    stars[2].gameObject.SetActive(true);
                    stars[2].sprite = SpriteStars[1];
                    break;

                // Stars fill in index order: one star fills stars[0], two stars add stars[1], and
                // three add stars[2]. Each filled star gets the matching shine.
                case Status.OneStar:
                    stars[0].gameObject.SetActive(true);
                    stars[0].sprite = SpriteStars[0];
                    stars[1].gameObject.SetActive(true);
                    stars[1].sprite = SpriteStars[3];
                    stars[2].gameObject.SetActive(true);
                    stars[2].sprite = SpriteStars[1];

                    shine[0].enabled = true;
                    break;

                case Status.TwoStar:
                    stars[0].gameObject.SetActive(true);
                    stars[0].sprite = SpriteStars[0];
                    stars[1].gameObject.SetActive(true);
                    stars[1].sprite = SpriteStars[2];
                    stars[2].gameObject.SetActive(true);
                    stars[2].sprite = SpriteStars[1];
                    
                    shine[0].enabled = true;
                    shine[1].enabled = true;
                    break;

                case Status.ThreeStar:
                    stars[0].gameObject.SetActive(true);
                    stars[0].sprite = SpriteStars[0];
                    stars[1].gameObject.SetActive(true);
                    stars[1].sprite = SpriteStars[2];
                    stars[2].gameObject.SetActive(true);
                    stars[2].sprite = SpriteStars[0];

                    shine[0].enabled = true;
                    shine[1].enabled = true;
                    shine[2].enabled = true;
                    break;
                // Any other Status leaves the star sprites as they were, with only the shines
                // cleared.
                default:
                    break;
            }
        }
    }
}
