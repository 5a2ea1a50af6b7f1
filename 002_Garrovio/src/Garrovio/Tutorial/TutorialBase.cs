using UnityEngine;

namespace Garrovio.Tutorial
{
    public class TutorialBase : MonoBehaviour
    {
        public static bool HasSavedTutorial(string tutorialKey)
        {
            return PlayerPrefs.HasKey(tutorialKey);
        }

        public static bool HasSavedOrActiveTutorial(string tutorialKey)
        {
            if (!HasSavedTutorial(tutorialKey))
            {
                return false;
            }

            int value = PlayerPrefs.GetInt(tutorialKey, 0);
            return Mathf.Clamp(value, 0, 1) == 0;
        }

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
            int value = Mathf.Clamp(status, 0, 1);
            PlayerPrefs.SetInt(tutorialKey, value);
            PlayerPrefs.Save();
        }

        protected bool IsFirstRun(string tutorialKey)
        {
            if (!PlayerPrefs.HasKey(tutorialKey))
            {
                return true;
            }

            int value = PlayerPrefs.GetInt(tutorialKey, 0);
            return Mathf.Clamp(value, 0, 1) == 0;
        }

        protected void UpdateTutorial(string tutorialKey)
        {
            PlayerPrefs.SetInt(tutorialKey, 1);
            PlayerPrefs.Save();
        }
    }
}
