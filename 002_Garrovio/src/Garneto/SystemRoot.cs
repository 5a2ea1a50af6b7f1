/*
 * Root of the System scene, the first one loaded, which stays for the whole run with the services. It
 * answers the SystemCamera query and starts the scene flow with the splash.
 */
using UnityEngine;

using Common.Query;
using Common.Signal;
using uPromise;

namespace Garneto
{
    public class SystemRoot : S88Scene
    {
        [SerializeField]
        private Camera systemCamera;

        protected override void Awake()
        {
            sceneType = EScene.System;

            QuerySystem.RegisterResolver("SystemCamera", (request, result) => result.Set(systemCamera));

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            S88Signals.ON_SPLASH_DONE.AddListener(OnSplashDone);

            this.LoadAdditivePromise<SplashRoot>(EScene.Splash);
        }

        protected override void OnDestroy()
        {
            S88Signals.ON_SPLASH_DONE.RemoveListener(OnSplashDone);
            QuerySystem.RemoveResolver("SystemCamera");

            base.OnDestroy();
        }

        private void OnSplashDone(ISignalParameters parameters)
        {
            Debug.LogFormat("[GARNETO] SystemRoot::OnSplashDone\n");
        }
    }
}
