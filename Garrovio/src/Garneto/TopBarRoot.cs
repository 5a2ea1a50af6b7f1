/*
 * Drives the top HUD bar: it shows coins, pearls and energy bars from the player data, runs a
 * refill countdown that grants energy over time, and routes the back, coin, pearl and add-energy
 * buttons to the shop, settings and popup scenes. Awake builds the state machine and the button
 * handlers. OnEnable binds the reactive player values and starts the roughly once-per-second
 * energy tick. Start registers the instance with Factory so other code can reach it. Layout
 * changes arrive as named events through SendFSMEvent, which switches between the energy, back,
 * popup and empty layouts, while player and session data are fetched lazily from Factory and
 * cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Garrovio;
using Garrovio.Data;
using uPromise;
using Garneto;
using Common.Utils;
using Common.Query;
using Common.Event;
using Common.Signal;
using Common.Fsm;
using Common.Pooling;

namespace Garneto
{
    public class TopBarRoot : S88Scene
    {
        /// <summary>
        /// Key handed to EpochTimeHelper, under which the refill start time is stored and read
        /// back.
        /// </summary>
        public const string KEY_ENERGY_EPOCH = "EnergyEpoch";
        public const long SEC_IN_MIN = 1 * 60;
        public const long MIN_IN_HOUR = 1 * 60;
        /// <summary>
        /// One energy point is restored for each full block of this many elapsed seconds.
        /// </summary>
        public const long ENERGY_REGEN_RATE = 1800; //in secs. 30 minutes
        public const string PEARL_SHOP = "pearlShop";
        public const string COIN_SHOP = "coinShop";
        /// <summary>
        /// Cap for the bar display and the level at which the refill countdown stops; the tick
        /// compares energy against this constant, not against the player's MaxEnergy.
        /// </summary>
        public const int UI_MAX_ENERGY = 6;

        [SerializeField] Image icon;
        [SerializeField] List<Image> bars;
        [SerializeField] Text textCoins;
        [SerializeField] Text textPearls;
        [SerializeField] Text topBarTitle;

        [SerializeField] UnityEngine.UI.Button coinsButton;
        [SerializeField] UnityEngine.UI.Button pearlsButton;
        [SerializeField] UnityEngine.UI.Button energyButton;

        [SerializeField] GameObject backButton;
        [SerializeField] GameObject EnergyBar;
        [SerializeField] bool settingsEnable;

        /// <summary>
        /// When true, Back inside the shop calls ShopRoot.ShopBack and refreshes the display
        /// instead of leaving the shop; set through SetShopBack and cleared whenever a currency
        /// button opens the shop.
        /// </summary>
        bool BackShop;

        [SerializeField] GameObject TopBarHUD;
        [SerializeField] Text timer;

        // for episodes
        private int episodeNumber;

        SessionData sessionData;
        PlayerData playerData;

        private EpochTimeHelper timeKeeper;
        // Seen full on the last tick: the refill clock restarts when the energy drops below the maximum.
        private bool energyFull;
        /// <summary>
        /// Awake applies the initial values, and OnEnable subscriptions keep the icon and energy
        /// button visibility in step with later changes.
        /// </summary>
        [SerializeField] UniRx.BoolReactiveProperty showIcon = new UniRx.BoolReactiveProperty(true);
        [SerializeField] UniRx.BoolReactiveProperty showButton = new UniRx.BoolReactiveProperty(true);

        Fsm fsm;

        protected override void Awake()
        {
            base.Awake();
            sceneType = EScene.Topbar;
            Assertion.AssertNotNull(coinsButton);
            Assertion.AssertNotNull(textCoins);
            Assertion.AssertNotNull(pearlsButton);
            Assertion.AssertNotNull(textPearls);
            Assertion.AssertNotNull(icon);
            Assertion.AssertNotNull(bars.Count < UI_MAX_ENERGY);
            Assertion.AssertNotNull(energyButton);
            icon.gameObject.SetActive(showIcon.Value);
            energyButton.gameObject.SetActive(showButton.Value);
            timeKeeper = new EpochTimeHelper(KEY_ENERGY_EPOCH);

            // The FSM is started in its Initialize state here, before any SendFSMEvent call can
            // reach it.
            PrepareTopbarFSM();
            ButtonHandler();
        }

        protected override void Start()
        {
            base.Start();
            // Other code fetches this bar through Factory.Get<TopBarRoot>; OnDestroy removes the
            // registration again.
            Factory.Register<TopBarRoot>(this);
            UpdateDisplay();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Factory.Clean<TopBarRoot>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Every subscription here ends when the component is disabled and is recreated on the
            // next OnEnable, so bindings from an earlier enable do not stack.
            ResolvedPlayerData().MaxEnergy.TakeUntilDisable(this).Subscribe(UpdateMaxEnergy);
            ResolvedPlayerData().Energy.TakeUntilDisable(this).Subscribe(UpdateEnergy);
            showIcon.TakeUntilDisable(this).TakeUntilDisable(icon).Subscribe(isActive => { icon.gameObject.SetActive(isActive); });
            showButton.TakeUntilDisable(this).TakeUntilDisable(energyButton).Subscribe(isActive => { energyButton.gameObject.SetActive(isActive); });

            // Frame time accumulates here so the energy logic below runs about once per second
            // rather than every frame; both of its branches reset this to zero.
            float delta = 0;
            this.UpdateAsObservable().TakeUntilDisable(this).Subscribe(_ =>
            {
                delta += Time.deltaTime;
            });


            this.UpdateAsObservable().TakeUntilDisable(this).Where(_ => delta >= 1).Subscribe(_ =>
            {
                // Below the cap the timer is shown and the button enabled; at or above the cap the
                // else branch hides the timer and marks energy as full.
                if (ResolvedPlayerData().Energy.Value < UI_MAX_ENERGY)
                {
                    energyButton.interactable = true;
                    this.timer.enabled = true;
                    long epoch = timeKeeper.GetEpoch();
                    if (energyFull)
                    {
                        energyFull = false;
                        timeKeeper.SaveEpoch(epoch);
                    }
                    long elapsedSeconds = timeKeeper.GetSecondsHavePassed();

                    // Shows the remaining time as minutes:seconds, e.g. 100 seconds elapsed gives
                    // 1800 - 100 = 1700, so 1700 / 60 = 28 and 1700 % 60 = 20, shown as "28:20";
                    // seconds are not zero-padded, so 1745 remaining shows "29:5".
                    this.timer.text = string.Format("{0}:{1}", (ENERGY_REGEN_RATE - elapsedSeconds) / SEC_IN_MIN, ((ENERGY_REGEN_RATE - elapsedSeconds) % SEC_IN_MIN));
                    // Grants whole blocks only, e.g. 4000 seconds elapsed gives remainder 4000 %
                    // 1800 = 400 and (4000 - 400) / 1800 = 2 points restored.
                    if (elapsedSeconds >= ENERGY_REGEN_RATE)
                    {
                        long remainder = elapsedSeconds % ENERGY_REGEN_RATE;
                        long totalEnergyRestored = (elapsedSeconds - remainder) / ENERGY_REGEN_RATE;
                        // Saving the epoch minus the remainder back-dates the stored start by the
                        // leftover seconds, so the 400 in the example count toward the next point
                        // instead of being lost.
                        timeKeeper.SaveEpoch(epoch - remainder);
                        ResolvedPlayerData().AddEnergy((int)totalEnergyRestored);

                        // The data handler is told to push a player update only while it reports
                        // idle.
                        if (Factory.Get<BarangayDataHandler>().getIdle == true)
                            Factory.Get<BarangayDataHandler>().SignalUpdatePlayerUpdate();
                    }

                    delta = 0;
                }
                else
                {
                    delta = 0;
                    energyFull = true;
                    this.timer.enabled = false;
                    energyButton.interactable = false;
                }
            });

            ResolvedPlayerData().Cash.TakeUntilDisable(this).Subscribe(UpdateCoins);
            ResolvedPlayerData().Pearls.TakeUntilDisable(this).Subscribe(UpdatePearls);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        void ButtonHandler()
        {
            // Back acts by current scene: in the shop it either steps back inside the shop or
            // exits it, in Settings it goes back there, and in GameKernel it acts only when
            // settingsEnable is set.
            AddButtonHandler(EButtonType.Back, (parameters) =>
            {
                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
                EScene currentScene = Common.Query.QuerySystem.Query<EScene>("CurrentScene");
                if (currentScene == EScene.Shop)
                {
                    if (BackShop == true)
                    {
                        Factory.Get<ShopRoot>().ShopBack();

                        Signal signal = S88Signals.ON_UPDATE_DISPLAY;
                        signal.ClearParameters();
                        signal.Dispatch();

                    }
                    else
                        S88Signals.ON_EXIT_SHOP.Dispatch();
                }
                else if (currentScene == EScene.Settings)
                    Factory.Get<SettingsRoot>().Back();
                else if (currentScene == EScene.GameKernel)
                {
                    if (settingsEnable)
                    {
                        // With credits open, Back only closes the credits; otherwise it dispatches
                        // the signal that closes the settings popup.
                        if (Factory.Get<SettingsRoot>().activeCredits == true)
                            Factory.Get<SettingManager>().disableCredits();
                        else
                        {
                            Signal signal = S88Signals.ON_CLOSE_POPUP_SETTINGS;
                            signal.ClearParameters();
                            signal.Dispatch();
                        }
                    }
                }
            });

            AddButtonHandler(EButtonType.Coins, (parameters) =>
            {
                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
                EScene currentScene = Common.Query.QuerySystem.Query<EScene>("CurrentScene");
                // The shop type is stored even when the shop is already open; in that case no open
                // signal is sent and only the stored type changes.
                Factory.Get<SessionData>().SetShop(ShopType.Coins);
                if (currentScene != EScene.Shop)
                {
                    BackShop = false;
                    S88Signals.ON_OPEN_SHOP.Dispatch();
                }
            });

            AddButtonHandler(EButtonType.Pearls, (parameters) =>
            {
                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
                EScene currentScene = Common.Query.QuerySystem.Query<EScene>("CurrentScene");
                Factory.Get<SessionData>().SetShop(ShopType.Pearls);
                if (currentScene != EScene.Shop)
                {
                    BackShop = false;
                    S88Signals.ON_OPEN_SHOP.Dispatch();
                }
            });

            AddButtonHandler(EButtonType.AddEnergy, (parameters) =>
            {
                // The popup is reset to Invalid before the popup collection scene loads, and the
                // refill window is shown only after the load promise resolves.
                Factory.Get<SessionData>().UpdatePopUp(Popup.Invalid);
                var PopUpPromise = this.LoadAdditivePromise<PopUpCollectionRoot>(EScene.PopUpCollection);
                Promise.All(new Promise[] { PopUpPromise }).Then(_ =>
                {
                    var CollectionScene = GetScene<PopUpCollectionRoot>(EScene.PopUpCollection);
                    CollectionScene.Show(Popup.RefillWindow);
                });
            });
        }

        private void UpdateDisplay()
        {
            // Pulls the current values directly, because the reactive subscriptions only exist
            // while the component is enabled.
            UpdateMaxEnergy(ResolvedPlayerData().MaxEnergy.Value);
            UpdateEnergy(ResolvedPlayerData().Energy.Value);
            UpdatePearls(ResolvedPlayerData().pearls.Value);
            UpdateCoins(ResolvedPlayerData().cash.Value);
        }

        private void UpdatePearls(int p_data)
        {
            textPearls.text = IntExtensions.ToCurrencyFormat(p_data);
        }

        private void UpdateCoins(int p_data)
        {
            textCoins.text = IntExtensions.ToCurrencyFormat(p_data);
        }

        SessionData ResolvedSessionData()
        {
            if (sessionData == null)
            {
                sessionData = Factory.Get<SessionData>();
            }

            return sessionData;
        }

        /// <summary>
        /// Looked up from Factory on first use and cached afterwards.
        /// </summary>
        PlayerData ResolvedPlayerData()
        {
            if (playerData == null)
            {
                playerData = Factory.Get<PlayerData>();
            }

            return playerData;
        }

        void UpdateMaxEnergy(int val)
        {
        }

        void UpdateEnergy(int val)
        {
            // Clamps to 0..6, hides every bar, then shows the first currentEnergy of them; e.g. a
            // value of 9 clamps to 6, and a value of 4 shows bars 0 to 3.
            int currentEnergy = Mathf.Clamp(val, 0, UI_MAX_ENERGY);
            bars.ForEach(b => { b.gameObject.SetActive(false); });

            for (int i = 0; i < bars.Count; ++i)
            {
                if (i < currentEnergy)
                {
                    bars[i].gameObject.SetActive(true);
                }
            }
        }

        #region testingFunctionsForButtons
        /// <summary>
        /// Adds one point and redraws all counters immediately instead of waiting for the
        /// subscriptions.
        /// </summary>
        public void OnClickedAddEnergy()
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
            ResolvedPlayerData().AddEnergy(1);
            UpdateDisplay();
        }

        public void OnClickedDeductEnergy()
        {
            // Removes one point and redraws all counters the same way.
            ResolvedPlayerData().DeductEnergy(1);
            UpdateDisplay();
        }

        public void OnClickAddCoins()
        {
            Debug.Log("AddCoins");
        }

        public void OnClickAddPearls()
        {
            Debug.Log("AddPearls");
        }

        #endregion 

        /// <summary>
        /// The back button and the energy bar occupy the same slot, so each of these helpers shows
        /// one and hides the other.
        /// </summary>
        private void EnableBack()
        {
            backButton.SetActive(true);
            EnergyBar.SetActive(false);
        }

        private void EnableEnergy()
        {
            EnergyBar.SetActive(true);
            backButton.SetActive(false);
        }

        public void SetEpisodeTitle()
        {
            episodeNumber = Factory.Get<PlayerData>().GetLatestLevel();
            topBarTitle.text = "Episode 1";
        }

        public void interactEnergy(bool enable)
        {
            energyButton.interactable = enable;
        }

        public void interactCoins(bool enable)
        {
            coinsButton.interactable = enable;
        }

        public void SetTitle(string p_title)
        {
            topBarTitle.text = p_title;
        }

        public void SetShopBack(bool p_back)
        {
            BackShop = p_back;
        }

        public void PopupSettings(bool p_able)
        {
            settingsEnable = p_able;
        }

        #region FSM

        /// <summary>
        /// Each state's action sets the HUD visibility, canvas sort order, left-side widget and
        /// currency button interactivity. Events are named after their target states, and only the
        /// listed transitions are accepted.
        /// </summary>
        void PrepareTopbarFSM()
        {
            fsm = new Fsm("TopBarFsm");
            FsmState Initialize = fsm.AddState("Initialize");
            FsmState EmptyState = fsm.AddState("EmptyState");
            FsmState energyTopbar = fsm.AddState("EnergyTopbar");
            FsmState backTopbar = fsm.AddState("BackTopBar");
            FsmState popupTop = fsm.AddState("popupTop");

            Initialize.AddAction(new FsmDelegateAction(Initialize, owner =>
             {
                 Debug.Log("TopBarFSM:: InitialState");
             }));
            energyTopbar.AddAction(new FsmDelegateAction(energyTopbar, owner =>
             {
                 if (!TopBarHUD.activeSelf)
                 {
                     TopBarHUD.SetActive(true);
                 }

                 // The energy layout sorts at 2, while the back and popup layouts sort at 5.
                 canvas.sortingOrder = 2;
                 EnableEnergy();

                 // In the shop the energy layout leaves the currency buttons' interactivity
                 // unchanged.
                 if (Common.Query.QuerySystem.Query<EScene>("CurrentScene") != EScene.Shop)
                 {
                     pearlsButton.interactable = true;
                     coinsButton.interactable = true;
                 }
             }));
            backTopbar.AddAction(new FsmDelegateAction(backTopbar, owner =>
              {
                  Debug.Log("TopBarFSM:: backTopBar");
                  if (!TopBarHUD.activeSelf)
                  {
                      TopBarHUD.SetActive(true);
                  }
                  canvas.sortingOrder = 5;
                  EnableBack();

                  // Currency buttons are re-enabled only when neither the current nor the previous
                  // scene is the shop.
                  if ((Common.Query.QuerySystem.Query<EScene>("CurrentScene") != EScene.Shop) && (Common.Query.QuerySystem.Query<EScene>("PreviousScene") != EScene.Shop))
                  {
                      pearlsButton.interactable = true;
                      coinsButton.interactable = true;
                  }
              }));
            EmptyState.AddAction(new FsmDelegateAction(EmptyState, owner =>
          {
              Debug.Log("TopBarFSM:: backTopBar");

              if (TopBarHUD.activeSelf)
              {
                  TopBarHUD.SetActive(false);
              }
          }));
            popupTop.AddAction(new FsmDelegateAction(popupTop, owner =>
          {
              Debug.Log("TopBarFSM:: backTopBar");

              if (!TopBarHUD.activeSelf)
              {
                  TopBarHUD.SetActive(true);
              }
              canvas.sortingOrder = 5;
              EnableBack();

              // The popup layout always blocks the currency buttons, whatever the scene.
              pearlsButton.interactable = false;
              coinsButton.interactable = false;
          }));


            // Initialize can only move to EnergyTopbar, and popupTop can only return to
            // EmptyState, so the popup layout is reached only from the empty one.
            Initialize.AddTransition("EnergyTopbar", energyTopbar);
            energyTopbar.AddTransition("BackTopBar", backTopbar);
            energyTopbar.AddTransition("EmptyState", EmptyState);
            EmptyState.AddTransition("EnergyTopbar", energyTopbar);
            EmptyState.AddTransition("BackTopBar", backTopbar);
            EmptyState.AddTransition("popupTop", popupTop);
            popupTop.AddTransition("EmptyState", EmptyState);
            backTopbar.AddTransition("EnergyTopbar", energyTopbar);
            backTopbar.AddTransition("EmptyState", EmptyState);

            fsm.Start("Initialize");
        }

        /// <summary>
        /// Callers pass a state name such as "EnergyTopbar" or "BackTopBar"; the target must be a
        /// transition defined on the current state.
        /// </summary>
        public void SendFSMEvent(string p_event)
        {
            fsm.SendEvent(p_event);
        }

        #endregion FSM
    }
}
