/*
 * Controls the settings screen and its credits page. While enabled, the instance registers itself
 * with Factory, and it removes that registration on disable. Back decides what closing means:
 * inside the Settings scene it plays a click and either leaves settings or hides the credits.
 * Anywhere else it dispatches the close-popup signal.
 */
using UnityEngine;
using Common.Signal;
using Common.Query;
using Common.Utils;
using Garrovio;
using Common.Event;

namespace Garneto
{
    public class SettingsRoot : S88Scene
    {
        [SerializeField]
        GameObject creditPage;

        protected override void Awake()
        {
            Assertion.AssertNotNull(canvas);
            sceneType = EScene.Settings;
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The registration lasts only from OnEnable to OnDisable, matching the Factory.Clean
            // call below.
            Factory.Register<SettingsRoot>(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Factory.Clean<SettingsRoot>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// This reads activeSelf, the page's own flag, so it can be true even while a parent object
        /// is inactive.
        /// </summary>
        public bool activeCredits
        {
            get
            {
                return creditPage.activeSelf;
            }
        }

        public void Back()
        {

            if (QuerySystem.Query<EScene>("CurrentScene") == EScene.Settings)
            {

                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1f);

                // With the credits open, the first Back press only hides them through
                // SettingManager, and a second press dispatches ON_EXIT_SETTINGS.
                if (!creditPage.activeSelf)
                {
                    S88Signals.ON_EXIT_SETTINGS.Dispatch();
                }
                else
                {
                    Factory.Get<SettingManager>().disableCredits();
                }
            }
            else
            {

                var signal = S88Signals.ON_CLOSE_POPUP_SETTINGS;
                // The shared signal's parameters are cleared first, so nothing left over from an
                // earlier dispatch goes out with this one.
                signal.ClearParameters();
                signal.Dispatch();

            }
        }
    }
}
