/*
 * Points an arrow at the play control of whichever main menu panel is active, one second after
 * start, and only if the tutorial key is not yet complete. Showing the arrow also marks the key
 * complete, so on later runs the object is destroyed in Start instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Garrovio;
using Garrovio.UI;
using Garrovio.Audio;
using Common.Utils;

namespace Garrovio.Tutorial
{
    public class MainMenuTutorial : TutorialBase
    {
        public const string TUTORIAL_KEY = "MainMenuTutorial";

        [SerializeField]
        private List<MainMenuPanel> mainMenuPanels = null;

        [SerializeField]
        private MainMenuPanel activePanel = null;

        [SerializeField]
        private RectTransform arrow = null;

        void Awake()
        {
            Assertion.AssertNotNull(arrow);
        }

        void Start()
        {
            if (!IsFirstRun(TUTORIAL_KEY))
            {
                Destroy(gameObject);
                return;
            }

            StartCoroutine(ShowTutorial());
        }

        IEnumerator ShowTutorial()
        {
            yield return new WaitForSeconds(1);

            // Takes the first non-null panel that is active and enabled at this moment, after the
            // one-second wait rather than at Start.
            activePanel = mainMenuPanels.Find((MainMenuPanel p) => p != null && p.isActiveAndEnabled);

            arrow.gameObject.SetActive(true);
            arrow.transform.SetParent(activePanel.Play.transform);
            arrow.anchoredPosition = new Vector2(-175, 80);

            UpdateTutorial(TUTORIAL_KEY);
        }
    }
}
