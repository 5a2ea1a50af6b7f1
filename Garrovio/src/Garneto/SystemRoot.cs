/*
 * Root of the System scene, the first one loaded, which stays for the whole run with the services. It
 * answers the SystemCamera, CurrentScene and PreviousScene queries, registers the plain services, and runs
 * the scene flow: one screen scene at a time (splash, main menu, level map, settings, shop, cut scene,
 * level, results), the top bar above them, each navigation signal loading the next screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Common.Query;
using Common.Signal;
using Common.Utils;
using Garrovio;
using Garrovio.Data;
using uPromise;

namespace Garneto
{
    /// <summary>
    /// The three scene fields change only in Show, which every full screen change goes through. The
    /// in-level settings pop-up and the Cinematic and PopupIAP scenes are loaded or unloaded beside
    /// them, so they never become what Show unloads next.
    /// </summary>
    public class SystemRoot : S88Scene
    {
        [SerializeField]
        private Camera systemCamera;

        /// <summary>
        /// Starts at Splash because Start loads the Splash scene. The first Show, the main menu
        /// after ON_START_PRELOAD, therefore unloads the splash.
        /// </summary>
        private EScene currentScene = EScene.Splash;
        private EScene previousScene = EScene.Splash;
        /// <summary>The screen that Settings and Shop return to.</summary>
        private EScene returnScene = EScene.MainMenu;

        protected override void Awake()
        {
            sceneType = EScene.System;

            // The lambdas read the fields when a query is resolved, not when they are registered.
            // A CurrentScene query therefore returns whatever Show set last.
            QuerySystem.RegisterResolver("SystemCamera", (request, result) => result.Set(systemCamera));
            QuerySystem.RegisterResolver("CurrentScene", (request, result) => result.Set(currentScene));
            QuerySystem.RegisterResolver("PreviousScene", (request, result) => result.Set(previousScene));

            // These services are created here and removed from Factory in OnDestroy; ShopItem, for
            // example, gets IAPManager through Factory.
            Factory.Register(new IAPManager());
            Factory.Register(new UnityIAP());
            Factory.Register(new UnityAnalytics());

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // Several signals share a handler: three lead to the level map, two to the cut scene,
            // two to the level, and the Settings and Shop exits both lead to OnExitScreen. Sending
            // any signal of a group therefore has the same effect.
            S88Signals.ON_SPLASH_DONE.AddListener(OnSplashDone);
            S88Signals.ON_START_PRELOAD.AddListener(OnStartPreload);
            S88Signals.ON_MAIN_MENU_DONE.AddListener(OnShowLevelMap);
            S88Signals.ON_LOAD_MAIN_MENU_FROM_LEVEL_SELECTION.AddListener(OnShowMainMenu);
            S88Signals.ON_OPEN_SETTINGS.AddListener(OnOpenSettings);
            S88Signals.ON_EXIT_SETTINGS.AddListener(OnExitScreen);
            S88Signals.ON_CLOSE_POPUP_SETTINGS.AddListener(OnClosePopupSettings);
            S88Signals.ON_OPEN_SHOP.AddListener(OnOpenShop);
            S88Signals.ON_EXIT_SHOP.AddListener(OnExitScreen);
            S88Signals.ON_POPUP_SHOP_IAP.AddListener(OnPopupShopIAP);
            S88Signals.ON_LOAD_LEVEL_FROM_LEVEL_SELECTION.AddListener(OnShowCutScene);
            S88Signals.ON_SHOW_POST_CUT_SCENE.AddListener(OnShowCutScene);
            S88Signals.ON_LOAD_LEVEL_FROM_CUT_SCENE.AddListener(OnLoadLevel);
            S88Signals.ON_EXIT_CINEMATIC.AddListener(OnExitCinematic);
            S88Signals.ON_SHOW_RESULT_FROM_CUT_SCENE.AddListener(OnShowResult);
            S88Signals.ON_EXIT_RESULT.AddListener(OnShowLevelMap);
            S88Signals.UNLOAD_LEVEL.AddListener(OnShowLevelMap);
            S88Signals.RETRY_GAME.AddListener(OnLoadLevel);
            S88Signals.FACEBOOK_LOGIN_REQUESTED.AddListener(OnFacebookLoginRequested);

            // Preloader stays loaded for the whole run: Show never unloads it, UnloadLevelScenes
            // spares it, and OnLoadLevel looks its root up by scene.
            this.LoadAdditivePromise<Garrovio.Kernel.Preloader>(EScene.Preloader);
            this.LoadAdditivePromise<SplashRoot>(EScene.Splash);
        }

        protected override void OnDestroy()
        {
            S88Signals.ON_SPLASH_DONE.RemoveListener(OnSplashDone);
            S88Signals.ON_START_PRELOAD.RemoveListener(OnStartPreload);
            S88Signals.ON_MAIN_MENU_DONE.RemoveListener(OnShowLevelMap);
            S88Signals.ON_LOAD_MAIN_MENU_FROM_LEVEL_SELECTION.RemoveListener(OnShowMainMenu);
            S88Signals.ON_OPEN_SETTINGS.RemoveListener(OnOpenSettings);
            S88Signals.ON_EXIT_SETTINGS.RemoveListener(OnExitScreen);
            S88Signals.ON_CLOSE_POPUP_SETTINGS.RemoveListener(OnClosePopupSettings);
            S88Signals.ON_OPEN_SHOP.RemoveListener(OnOpenShop);
            S88Signals.ON_EXIT_SHOP.RemoveListener(OnExitScreen);
            S88Signals.ON_POPUP_SHOP_IAP.RemoveListener(OnPopupShopIAP);
            S88Signals.ON_LOAD_LEVEL_FROM_LEVEL_SELECTION.RemoveListener(OnShowCutScene);
            S88Signals.ON_SHOW_POST_CUT_SCENE.RemoveListener(OnShowCutScene);
            S88Signals.ON_LOAD_LEVEL_FROM_CUT_SCENE.RemoveListener(OnLoadLevel);
            S88Signals.ON_EXIT_CINEMATIC.RemoveListener(OnExitCinematic);
            S88Signals.ON_SHOW_RESULT_FROM_CUT_SCENE.RemoveListener(OnShowResult);
            S88Signals.ON_EXIT_RESULT.RemoveListener(OnShowLevelMap);
            S88Signals.UNLOAD_LEVEL.RemoveListener(OnShowLevelMap);
            S88Signals.RETRY_GAME.RemoveListener(OnLoadLevel);
            S88Signals.FACEBOOK_LOGIN_REQUESTED.RemoveListener(OnFacebookLoginRequested);
            QuerySystem.RemoveResolver("SystemCamera");
            QuerySystem.RemoveResolver("CurrentScene");
            QuerySystem.RemoveResolver("PreviousScene");
            Factory.Clean<IAPManager>();
            Factory.Clean<UnityIAP>();
            Factory.Clean<UnityAnalytics>();

            base.OnDestroy();
        }

        /// <summary>Replaces the current screen with the next one and sets the top bar for it.</summary>
        private Promise Show(EScene next, string topBar)
        {
            Debug.LogFormat("[GARNETO] SystemRoot::Show Scene:{0} From:{1}\n", next, currentScene);

            // The screen being left is unloaded by name. For a level, unloading GameKernel alone
            // would leave the other scenes it added, so those are unloaded as well.
            UnloadScene(currentScene);
            if (currentScene == EScene.GameKernel)
            {
                UnloadLevelScenes();
            }
            // returnScene skips Settings and Shop, so leaving either goes back to the screen
            // before them. For example, main menu, then Settings, then Shop keeps returnScene at
            // MainMenu, and exiting the shop shows the main menu again.
            previousScene = currentScene;
            currentScene = next;
            if (next != EScene.Settings && next != EScene.Shop)
            {
                returnScene = next;
            }

            // The top-bar event is sent only after the next scene has loaded, and only if a
            // TopBarRoot is registered. The callers' own Then steps, such as titles, run after it
            // because Show returns this chained promise.
            return this.LoadAdditivePromise<S88Scene>(next).Then(_ =>
            {
                if (Factory.Has<TopBarRoot>())
                {
                    Factory.Get<TopBarRoot>().SendFSMEvent(topBar);
                }
            });
        }

        /// <summary>The scenes the level loaded besides its kernel (environment, controls, transitions...).</summary>
        private void UnloadLevelScenes()
        {
            // Only the scenes that last the whole run are kept. Every other scene loaded at this
            // moment is treated as part of the level.
            string[] stay = { EScene.System.ToString(), EScene.Preloader.ToString(), EScene.Topbar.ToString() };
            // Walks from the last index down, so the indices still to visit stay valid when an
            // unload shrinks the scene list.
            for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (System.Array.IndexOf(stay, scene.name) < 0)
                {
                    SceneManager.UnloadScene(scene);
                }
            }
        }

        #region Signals
        private void OnSplashDone(ISignalParameters parameters)
        {
            Debug.LogFormat("[GARNETO] SystemRoot::OnSplashDone\n");

            // the connection probe has had the splash's time: the boot sync goes on
            Factory.Get<BarangayDataHandler>().SignalUpdateContinue();
        }

        private void OnStartPreload(ISignalParameters parameters)
        {
            // The main menu is shown only once the Topbar scene has loaded, so the first screen's
            // top-bar event and title reach an existing bar.
            this.LoadAdditivePromise<TopBarRoot>(EScene.Topbar).Then(_ => OnShowMainMenu(parameters));
        }

        private void OnShowMainMenu(ISignalParameters parameters)
        {
            // The empty title clears one that Settings or Shop set.
            Show(EScene.MainMenu, "EnergyTopbar").Then(_ => Factory.Get<TopBarRoot>().SetTitle(string.Empty));
        }

        private void OnShowLevelMap(ISignalParameters parameters)
        {
            Show(EScene.LevelMapSelection, "BackTopBar").Then(_ => Factory.Get<TopBarRoot>().SetEpisodeTitle());
        }

        private void OnOpenSettings(ISignalParameters parameters)
        {
            // Inside a level, Settings opens as a pop-up over the level and the top bar switches
            // to its pop-up state. currentScene stays GameKernel, so a later Show still unloads
            // the level and its scenes. ON_CLOSE_POPUP_SETTINGS closes this form.
            if (currentScene == EScene.GameKernel)
            {
                Factory.Get<TopBarRoot>().PopupSettings(true);
                Factory.Get<TopBarRoot>().SendFSMEvent("popupTop");
                this.LoadAdditivePromise<SettingsRoot>(EScene.Settings);
                return;
            }

            Show(EScene.Settings, "BackTopBar").Then(_ => Factory.Get<TopBarRoot>().SetTitle("Settings"));
        }

        private void OnClosePopupSettings(ISignalParameters parameters)
        {
            // Undoes the in-level pop-up: Settings is unloaded by name and the top bar returns to
            // its empty state. The level was never left.
            UnloadScene(EScene.Settings);
            Factory.Get<TopBarRoot>().PopupSettings(false);
            Factory.Get<TopBarRoot>().SendFSMEvent("EmptyState");
        }

        private void OnOpenShop(ISignalParameters parameters)
        {
            Show(EScene.Shop, "BackTopBar").Then(_ => Factory.Get<TopBarRoot>().SetTitle("Shop"));
        }

        /// <summary>Leaving Settings or the Shop returns to the screen they were opened from.</summary>
        private void OnExitScreen(ISignalParameters parameters)
        {
            // Any other return screen, such as Result or VisualNovel, leads to the main menu.
            if (returnScene == EScene.LevelMapSelection)
            {
                OnShowLevelMap(parameters);
            }
            else
            {
                OnShowMainMenu(parameters);
            }
        }

        /// <summary>The level's cut scene: its characters and background are loaded, then it starts.</summary>
        private void OnShowCutScene(ISignalParameters parameters)
        {
            // After the VisualNovel scene loads, the characters load first and then the
            // background. StartVN runs only once both promises have resolved.
            Show(EScene.VisualNovel, "EmptyState").Then(_ =>
            {
                VNRoot vn = GetScene<VNRoot>(EScene.VisualNovel);
                return vn.LoadCharacterActionsPromise()
                    .Then(__ => vn.LoadVNBackgroundPromise())
                    .Then(__ => Factory.Get<VNManager>().StartVN());
            });
        }

        /// <summary>The loading screen comes up first; the kernel loads the level behind it and fades it out.</summary>
        private void OnLoadLevel(ISignalParameters parameters)
        {
            // The loading display and fade-in finish before Show unloads the current screen, so
            // the switch happens behind the loading screen. When this comes while a level runs
            // (currentScene is GameKernel), Show first unloads that level and its extra scenes,
            // then loads GameKernel anew.
            Garrovio.Kernel.Preloader preloader = GetScene<Garrovio.Kernel.Preloader>(EScene.Preloader);
            preloader.DisplayLoading()
                .Then(_ => preloader.FadeInPromise())
                .Then(_ => Show(EScene.GameKernel, "EmptyState"));
        }

        private void OnShowResult(ISignalParameters parameters)
        {
            // Goes through Show like any screen, so the current screen, including a level's
            // scenes, is unloaded first.
            Show(EScene.Result, "EnergyTopbar");
        }

        private void OnExitCinematic(ISignalParameters parameters)
        {
            // Only the Cinematic scene is unloaded. The scene fields are untouched, so the current
            // screen stays as it was.
            UnloadScene(EScene.Cinematic);
        }

        private void OnPopupShopIAP(ISignalParameters parameters)
        {
            // Loads the IAP pop-up over the current screen without changing the scene fields.
            // Nothing in this class unloads it.
            this.LoadAdditivePromise<PopupIAPScript>(EScene.PopupIAP);
        }

        /// <summary>Settings' Facebook login, through the sign-in service: the answer is its logged-in state.</summary>
        private void OnFacebookLoginRequested(ISignalParameters parameters)
        {
            // The answer depends only on FB.IsLoggedIn at this moment. For example, a player with
            // no session gets ON_FACEBOOK_LOGIN_FAILED.
            bool loggedIn = Facebook.Unity.FB.IsLoggedIn;
            Debug.LogFormat("[GARNETO] SystemRoot::OnFacebookLoginRequested Login:{0}\n", loggedIn ? "Successful" : "Failed");

            Signal signal = loggedIn ? S88Signals.ON_FACEBOOK_LOGIN_SUCCESSFUL : S88Signals.ON_FACEBOOK_LOGIN_FAILED;
            signal.ClearParameters();
            signal.Dispatch();
        }
        #endregion
    }
}
