/*
 * Base for tutorials that keeps each tutorial's progress as an int in PlayerPrefs under its key,
 * clamped to the range from TutorialStatus.Inactive to TutorialStatus.Complete. A key counts as
 * not yet done when it is absent or its clamped value equals Inactive, and UpdateTutorial writes
 * Complete and saves at once.
 */
using UnityEngine;

namespace Garrovio.Tutorial
{
    public class TutorialBase : MonoBehaviour
    {
        public static bool HasSavedTutorial(string tutorialKey)
        {
            return PlayerPrefs.HasKey(tutorialKey);
        }

        /// <summary>
        /// Unlike IsFirstRun, an absent key gives false here; true needs a saved key whose clamped
        /// value is Inactive.
        /// </summary>
        public static bool HasSavedOrActiveTutorial(string tutorialKey)
        {
            if (!HasSavedTutorial(tutorialKey))
            {
                return false;
            }

            int value = PlayerPrefs.GetInt(tutorialKey, TutorialStatus.Inactive);
            return Mathf.Clamp(value, TutorialStatus.Inactive, TutorialStatus.Complete) == TutorialStatus.Inactive;
        }

        /// <summary>
        /// Both static stubs return false; subclasses declare their own statics of the same name,
        /// which hide these rather than override them.
        /// </summary>
        public static bool IsTargetLevel()
        {
            return false;
        }

        public static bool HasActiveTutorial()
        {
            return false;
        }

        // status --> 0 off 1 on
        public static void UpdateTutorialStatus(string tutorialKey, int status)
        {
            int value = Mathf.Clamp(status, TutorialStatus.Inactive, TutorialStatus.Complete);
            PlayerPrefs.SetInt(tutorialKey, value);
            PlayerPrefs.Save();
        }

        protected bool IsFirstRun(string tutorialKey)
        {
            if (!PlayerPrefs.HasKey(tutorialKey))
            {
                return true;
            }

            int value = PlayerPrefs.GetInt(tutorialKey, TutorialStatus.Inactive);
            return Mathf.Clamp(value, TutorialStatus.Inactive, TutorialStatus.Complete) == TutorialStatus.Inactive;
        }

        protected void UpdateTutorial(string tutorialKey)
        {
            PlayerPrefs.SetInt(tutorialKey, TutorialStatus.Complete);
            PlayerPrefs.Save();
        }
    }
}
