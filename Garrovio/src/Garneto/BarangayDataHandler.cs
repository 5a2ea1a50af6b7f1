/*
 * Runs the game's exchange with its server as one state machine: a connectivity probe, a version
 * check, a login chain (stored player id, Facebook id, email, else registration), then loads of
 * profile, inventory, both shops, game stats, levels and level progress before an idle state. Each
 * state calls one worker that sends a WWW request through ProcessRequest and, in the callback,
 * sends an event that PrepareFSM's transition table maps to the next state. Shared flags
 * HasConnection, offlineMode, idleDone and myStatus choose between server and bundled JSON, and
 * between a first sign-in and linking another account. Public Signal methods drive later saves,
 * linking and reset.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Common.Fsm;
using Common.Query;
using Common.Utils;
using Common.Signal;
using Common.Extensions;
using uPromise;
using MiniJSON;
using Garrovio;
using FSMState = Common.Fsm.FsmState;
using Garrovio.Data;
using PlayerData = Garrovio.Data.PlayerData;

namespace Garneto
{
    /// <summary>
    /// One component holds all request state. The FSM actions and the WWW callbacks below read and
    /// write the same fields, and they all run on Unity's main thread through coroutines, so no
    /// locking is used.
    /// </summary>
    public class BarangayDataHandler : MonoBehaviour
    {
        //Server dlay DNS Address
		// The game server's address; the setting GARROVIO_SERVER points it elsewhere (the connection probe too).
		public static string API_URL { get { return Environment.GetEnvironmentVariable("GARROVIO_SERVER") ?? "http://203.0.113.10"; } }

        //Shop Roots
		public const string API_KEY_VALUE = "YOUR_API_KEY";
		public const string X_AUTH = "YOUR_X_AUTH_TOKEN";

		//Authentication
		public const string REGISTER_PLAYER = "{0}/api/v1/player/register";

		//Request
		public const string GET_PLAYER_DATA = "{0}/api/v1/player?{1}={2}&{3}={4}&{5}={6}";
		/// <summary>
		/// The shop and level-list templates carry only the two credential pairs and no player id,
		/// so the catalogue request is the same whichever player is signed in.
		/// </summary>
		public const string GET_SOFT_ITEM_SHOP_DATA = "{0}/api/v1/shop/soft?{1}={2}&{3}={4}";
        public const string GET_HARD_CURRENCY_SHOP_DATA = "{0}/api/v1/shop/hard?{1}={2}&{3}={4}";
        public const string GET_INVENTORY_DATA = "{0}/api/v1/inventory?{1}={2}&{3}={4}&{5}={6}";
        public const string GET_LOGIN_DATA = "{0}/api/v1/player/login?{1}={2}&{3}={4}&{5}={6}";
        public const string GET_GAME_PLAYER_DATA = "{0}/api/v1/player/game?{1}={2}&{3}={4}&{5}={6}";
        public const string GET_LEVEL_PROGRESS = "{0}/api/v1/player/level?{1}={2}&{3}={4}&{5}={6}";
        public const string GET_DATE = "{0}/api/v1/date";
        public const string GET_GAME_LEVELS = "{0}/api/v1/level?{1}={2}&{3}={4}";
        public const string GET_GAME_VERSION = "{0}/api/v1/version";

		//Update
		public const string POST_UPDATE_INVENTORY_DATA = "{0}/api/v1/inventory/update?{1}={2}";
		public const string POST_REGISTER_PLAYER_DATA = "{0}/api/v1/player/register?{1}={2}";
		public const string POST_UPDATE_PLAYER_DATA =   "{0}/api/v1/player/game/update?{1}={2}";
		public const string POST_UPDATE_LEVEL_PROGRESS ="{0}/api/v1/player/level/update?{1}={2}&{3}={4}";
		public const string POST_UPDATE_REGISTER_PLAYER = "{0}/api/v1/player/register?{1}={2}&{3}={4}&{5}={6}";

		//HEADER
		public const string X_AUTHORIZATION = "X-Authorization";
		public const string API_KEY = "api_key";
		public const string DEVICE_ID = "device_id";
		public const string PLAYER_ID_KEY = "player_id";
		public const string FB_ID = "fb_id";
		public const string USER_EMAIL = "email";
		public const string USER_AUTH_TOKEN = "auth_token";
		public const string USER_LAST_NAME = "last_name";
		public const string USER_FIRST_NAME = "first_name";
		public const string USER_NICKNAME = "nick_name";
		public const string USER_GOOGLE_ID = "google_id";
		public const string USER_APPLE_ID = "apple_id";
		public const string USER_PROFILE_PHOTO = "profile_photo";
		public const string DATA_KEY = "data";
		public const string VERSION_KEY = "version";
		public const string PLAYER_STATUS_KEY = "status";

		/// <summary>
		/// Marks "no player id yet". LoginOffline, RegisterOnline, UpdatePlayer and DisablePlayer
		/// compare PlayerData.PlayerID against it, so PlayerData must report -1 before any id has
		/// been stored.
		/// </summary>
		const int nullID = -1;
        //default shop data files
        string SHOP_DATA_PATH = string.Empty;
        const string FILE_FOLDER = "ShopData";
        const string FILE_FORMAT = "json";
        const string FILE_NAME = "ShopDataFile";
        /// <summary>
        /// Resources paths are given without an extension, as Resources.Load expects. Each bundled
        /// file must have the same shape as the server reply: an object whose "data" entry is a
        /// list of item objects, because the same Process methods parse both.
        /// </summary>
        const string RESOURCE_DEFAULT = "Shop/ShopDataDefault";
        const string RESOURCE_DEFAULT_HARD = "Shop/HardShopDataDefault";
        const string RESOURCE_DEFAULT_INVENTORY = "Shop/DefaultInventory";

        /// <summary>
        /// Extra mode layered over the FSM. UpdateUser is set when an email login made from idle
        /// fails; it makes UpdatePlayer route to game data and makes idle hide the loading screen.
        /// Overwrite is set when the player accepts another account; it clears inventory and level
        /// caches, sends level progress into DisablePlayer and sends PostUpdatePlayerData on to the
        /// level reload. The idle state sets it back to Normal, so either mode lasts for one pass
        /// only.
        /// </summary>
        enum StatusUpdate
        {
            UpdateUser,
            Overwrite,
            Normal
        }

        StatusUpdate myStatus = StatusUpdate.Normal;

        //data path
        const string SHOP_TYPE = "type";
        /// <summary>
        /// JSON field names in shop and inventory items. ProcessShopData, ProcessHardShopData and
        /// ProcessShopInventory index items with them directly, so a missing field throws
        /// KeyNotFoundException instead of falling back to a default.
        /// </summary>
        const string ITEM_ID_KEY = "item_id";
		const string ITEM_TYPE_KEY = "item_type";
        const string ITEM_STORE_ID_KEY = "store_id";
		const string ITEM_CURRENCY_KEY = "currency";
		const string ITEM_NAME_KEY = "item_name"; 
		const string ITEM_DESCRIPTION_KEY = "item_description"; 
		const string ITEM_EQUIPMENT_TYPE_KEY = "equipment_type"; 
		const string ITEM_PRICE_KEY = "item_price";
		const string ITEM_VALUE_KEY = "item_value";
        const string ITEM_IMAGE = "item_image";
        const string ITEM_QUANTITY = "quantity";
        const string ITEM_IOS_STORE_ID_KEY = "item_ios_id";
        const string ITEM_ANDROID_STORE_ID_KEY = "item_android_id";

        //player data
        const string PLAYER_DRIBBLING_KEY = "dribbling_stats";
        const string PLAYER_SHOOTING_KEY = "shooting_stats";
        const string PLAYER_DUNKING_KEY = "dunking_stats";
        const string PLAYER_DEFENSE_KEY = "defense_stats";
        const string PLAYER_MOVEMENT_KEY = "movement_speed";
        const string PLAYER_ENERGY_KEY = "energy";
        const string PLAYER_MAX_ENERGY_KEY = "max_energy";
        const string PLAYER_CASH_KEY = "cash";
        const string PLAYER_PEARL_KEY = "pearls";
        const string PLAYER_BALL_EQUIPPED_KEY = "ball_equiped";
        /// <summary>
        /// Keys of the dictionary CompilePlayerData builds for PlayerData.LoadServerData. The
        /// server names above are translated to these, so the two sets must be changed together.
        /// </summary>
        public const string PLAYER_STATS_KEY = "PlayerStats";
        public const string ENERGY_KEY = "EnergyKey";
        public const string MAX_ENERGY_KEY = "MaxEnergyKey";
        public const string CASH_KEY = "CashKey";
        public const string PEARLS_KEY = "PearlsKey";
        public const string BALL_KEY = "BallEquip";
        public const string PLAYER_ID = "playerID";

        //level data
        const string LEVEL_ID_KEY = "level_id";
        const string LEVEL_NAME_KEY = "level_name";
        const string LEVEL_DIFFICULTY_KEY = "level_difficulty";
        const string LEVEL_ENVIRONMENT_KEY = "level_environment";

        //level progression data
        const string STATUS_KEY = "status";
        const string FIRST_PLAY_KEY = "is_first_play";
        const string TOTAL_WIN_KEY = "total_win";
        const string TOTAL_LOSS_KEY = "total_loss";
        const string TOTAL_MATCH_KEY = "total_match";

        /// <summary>
        /// Keys of the per-level dictionaries that GetLevelProgress hands to
        /// PlayerData.LoadServerLevelProgress, filled by addLevelProgressionData from the server
        /// field names above.
        /// </summary>
        public const string LEVEL_NAME = "levelName";
        public const string IS_UNLOCK = "isUnlock";
        public const string FIRST_PLAY = "firstPlay";
        public const string ACQUIRE_STAR = "starsAcquired";
        public const string PREV_STATUS = "previousStatus";
        public const string TOTAL_WIN = "totalWin";
        public const string TOTAL_LOSS = "totalLoss";
        public const string TOTAL_MATCH = "totalMatch";
        public const string CONSUMED_CASH = "consumedCash";
        public const string CONSUMED_PEARLS = "consumedPearls";
        public const string CONSUMED_STATS = "consumedStats";

        const string RESOURCE_DEFAULT_LEVELDATA = "LevelData/DefaultLevelData";

        //SIGNALS
        const string FINISHED= "api_Finished";
		const string CONTINUE = "api_Continue";
        const string UPDATE = "api_update";
        const string UPDATE_PROGRESS = "api_updateLevelProgress";
        const string SKIP = "api_Skip";
        const string CATCH = "api_Catch";
        const string LOGIN_FB = "api_loginFB";
        const string LOGIN_GOOGLE = "api_loginGoogle";
        const string LOGIN_APPLE = "api_loginApple";
        const string UPDATE_PLAYER_DATA = "e_api_playerUpdateGameData";
        const string UPDATE_INVENTORY = "e_updateInventory";
        const string OVERRIDE = "e_override";
        const string RESET_GAME = "resetGame";
        const string DISABLE = "e_disable";

        /// <summary>
        /// Stays null until ProcessShopData runs, so getSoftCurrencyItem returns null before the
        /// soft shop has loaded. Keys are item ids as strings, for example "7".
        /// </summary>
        Dictionary<string, BBShopItemData> softCurrencyItemData;
        /// <summary>
        /// Keyed by item id string. ProcessShopData marks a soft item Bought when its id is present
        /// here, so the inventory must be loaded first; the transition order getInventory, then
        /// getSoftCurrency, keeps that.
        /// </summary>
        Dictionary<string, BBShopItemData> inventoryItemData = new Dictionary<string, BBShopItemData>();
        /// <summary>
        /// Stays null until ProcessHardShopData runs. Its entries and the products list are filled
        /// in the same loop and in the same order.
        /// </summary>
        Dictionary<string, ShopItemData> hardCurrencyItemData;
        /// <summary>
        /// Keyed by level name. PostUpdateLevelProgress looks up the current level here to get its
        /// numeric levelID, so the level list must be loaded before any progress save.
        /// </summary>
        Dictionary<string, GameLevelData> levelDataDict = new Dictionary<string,GameLevelData>();
        List<ProductItem> products;
        string[] SHOP_KEY = { "Ball", "Jersey", "Shoes", "None" };
        string[] TEST_ID = { "pouch_of_coin", "sack_of_coin", "chest_of_coins", "pouch_of_gems", "sack_of_gem", "chest_of_gem" };
        UserDataHandler userData;
        PlayerData playerData;
        /// <summary>
        /// Result of the last connectivity probe. Start seeds it from InternetConnectionTest, and
        /// the probe callback overwrites it whenever it completes.
        /// </summary>
        bool HasConnection;
        [SerializeField]bool InternetConnectionTest;
        /// <summary>
        /// When true, InternetConnection skips the probe and forces HasConnection to false.
        /// </summary>
        [SerializeField]bool offlineDebug;
        /// <summary>
        /// Set true by the loginOnline state when there is no connection, and by RegisterOnline
        /// when registration fails. Every server call here also requires it to be false, so once
        /// set the rest of the pass uses bundled data even if the connection returns.
        /// </summary>
        [SerializeField]bool offlineMode;
        /// <summary>
        /// False during the first startup pass and set true on the first entry to idle. After that,
        /// the Facebook and email login callbacks treat a match as a different account to offer
        /// (OVERRIDE) instead of signing in directly.
        /// </summary>
        bool idleDone;
        /// <summary>
        /// Sentinel player id for players registered without a server. RegisterOnline deletes the
        /// offline user file when it sees this id, and ResetAllGameData restores the value.
        /// </summary>
        int OFFLINE_ID = -22143;
        /// <summary>
        /// Item id stored by SignalUpdateInventory just before it sends UPDATE_INVENTORY, and read
        /// by SaveItemToInventory.
        /// </summary>
        int shopItemId;
        /// <summary>
        /// Server id found by a Facebook or email login made after idle. SignalOverrideUpdate(true)
        /// swaps it in as the player id.
        /// </summary>
        int registeredID;
        /// <summary>
        /// Once true, CheckConnectionPrompt shows nothing more. It is set by that prompt itself or
        /// by ContinueOfflineMode.
        /// </summary>
        bool isShown;
        /// <summary>
        /// Id of the account being replaced during an override. DisablePlayer posts status
        /// "inactive" for this id.
        /// </summary>
        int disableID;
        bool loginPage;

        [SerializeField]Fsm fsm;

        /// <summary>
        /// Filled only on Android by getDeviceId; it keeps its initial value on other platforms.
        /// </summary>
        string uniqueDeviceId = string.Empty;

        /// <summary>
        /// Awake runs before Start, so the path is ready before PrepareFSM starts any state that
        /// might read the local inventory file.
        /// </summary>
        void Awake()
        {
            //prepared shop path data> for persistent storage data
            SHOP_DATA_PATH = string.Format(string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, FILE_FOLDER, FILE_NAME, FILE_FORMAT));
        }

		/// <summary>
		/// Start builds the FSM last, after registration and the connection seed. fsm.Start at the
		/// end of PrepareFSM runs the initialize state right away, so the fields it reads must
		/// already be set.
		/// </summary>
		void Start()
        {
            Factory.Register(this);
            HasConnection = InternetConnectionTest;
            PrepareFSM();
        }

        /// <summary>
        /// Removes the registration made in Start, so a later Factory.Get for this type does not
        /// return a destroyed component.
        /// </summary>
        void OnDestroy ()
		{
			//unregister to manager
			Factory.Clean<BarangayDataHandler>();
		}

        /// <summary>
        /// Builds all states, gives each one delegate that calls one worker method, wires the
        /// transitions, and starts at "api_Initialize". Adding a step means adding a state, its
        /// action, and transitions both into and out of it; a worker's event with no matching
        /// transition from the current state leaves the machine where it is.
        /// </summary>
        void PrepareFSM()
        {
            fsm = new Fsm("apiFSM");
            FSMState initialize = fsm.AddState("api_Initialize"); //init api state  
            FSMState prepareConnection = fsm.AddState("api_checkConnection"); //prepare variables states
            FSMState connectionState = fsm.AddState("api_connectionState");
            FSMState checkVersion = fsm.AddState("api_CheckVersion");
            FSMState checkPlayerData = fsm.AddState("api_checkPlayerData");
            FSMState loginOnline = fsm.AddState("api_loginOnline"); //checking of fb connection
            FSMState loginPlayerID = fsm.AddState("api_loginPlayerID"); //login via player ID
            FSMState loginFbID = fsm.AddState("api_loginFBID"); //login via fb ID
            FSMState loginGoogleID = fsm.AddState("api_loginGoggleID");//login via google ID
            FSMState loginAppleID = fsm.AddState("api_loginAppleID"); //login via apple ID
            FSMState loginEmail = fsm.AddState("api_loginEmail");//login via email
            FSMState loginOffline = fsm.AddState("api_loginOffline"); //cannot login via FB, login via player ID
            FSMState register = fsm.AddState("api_Register"); //register player data
            FSMState getUserData = fsm.AddState("api_getUserData"); //get all user data
            FSMState updateData = fsm.AddState("api_updateData"); //update user data
            FSMState getGameLevels = fsm.AddState("api_getLevelData"); //get level data
            FSMState getLevelProgression = fsm.AddState("api_getLevelProgression"); //get user level progression data
            FSMState getInventory = fsm.AddState("api_getInventory");
            FSMState getSoftCurrency = fsm.AddState("api_softCurrency"); //get shop level data
            FSMState getHardCurrency = fsm.AddState("api_hardCurrency"); //get shop level data
            FSMState idle = fsm.AddState("api_idle");
            FSMState saveLevelProgress = fsm.AddState("api_saveLevel"); //to save level progress data
            FSMState saveGameData = fsm.AddState("api_savePlayerData");
            FSMState playerGameData = fsm.AddState("api_playerGameData");
            FSMState updatePlayerGameData = fsm.AddState("api_updatePlayerGameData");
            FSMState updatePlayerInventory = fsm.AddState("api_updatePlayerInventory");
            FSMState overrideData = fsm.AddState("api_overrideData");
            FSMState resetData = fsm.AddState("api_resetData");
            FSMState disablePlayerID = fsm.AddState("api_disablePlayerID");

            //FSM States
            initialize.AddAction(new FsmDelegateAction(initialize, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::Initialize State\n");
                // CONTINUE is sent before this state's own probe starts, so the move to
                // api_checkConnection, which runs a second probe, is requested first. Both probes
                // write HasConnection in their callbacks.
                owner.SendEvent(CONTINUE);
                InternetConnection();
            }));

            prepareConnection.AddAction(new FsmDelegateAction(prepareConnection, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::CheckConnection State\n");
                // This state sends no event itself; nothing in its action or probe callback sends
                // CONTINUE. The flow stays here until an outside call such as SignalUpdateContinue
                // or ContinueOfflineMode sends CONTINUE, which also gives the probe time to set
                // HasConnection.
                InternetConnection();
            }));

            connectionState.AddAction(new FsmDelegateAction(connectionState, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM: Connection Information");
                // Moves on only when connected. Otherwise it shows the InternetBlocker popup and
                // sends nothing, so the flow stays in this state.
                showConnectionInfo();
            }));

            checkVersion.AddAction(new FsmDelegateAction(checkVersion, (FSMState own) =>
            {
                CheckLatestVersion();
            }));

            checkPlayerData.AddAction(new FsmDelegateAction(checkPlayerData, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::Check PlayerData State\n");
                // Starts the user data holder before any login needs its stored ids.
                // GetPlayerInformation calls StartUserData again later in the pass.
                Factory.Get<UserDataHandler>().StartUserData();
                owner.SendEvent(CONTINUE);
            }));

            loginOnline.AddAction(new FsmDelegateAction(loginOnline, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::LoginPlayer State\n");

                // The one place on the first pass that fixes offlineMode from HasConnection. With
                // no connection it goes to loginOffline, which only checks whether a saved id
                // exists.
                if (HasConnection == true)
                {
                    offlineMode = false;
                    owner.SendEvent(FINISHED);
                }
                else
                {
                    offlineMode = true;
                    fsm.SendEvent(CATCH);
                }
            }));

            loginPlayerID.AddAction(new FsmDelegateAction(loginPlayerID, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::LoginPlayerID State\n");
                LoginPlayerViaPlayerID();
            }));

            loginFbID.AddAction(new FsmDelegateAction(loginFbID, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::LoginFBID State\n");
                LoginPlayerViaFBID();
            }));

            loginAppleID.AddAction(new FsmDelegateAction(loginAppleID, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::loginAppleID State\n");
                LoginPlayerViaAppleID();
            }));

            loginGoogleID.AddAction(new FsmDelegateAction(loginGoogleID, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::LoginGoogleID State\n");
                LoginPlayerViaGoogleID();
            }));

            loginEmail.AddAction(new FsmDelegateAction(loginEmail, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::Login Email State\n");
                LoginPlayerViaEmail();
            }));

            loginOffline.AddAction(new FsmDelegateAction(loginOffline, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::Login Offline State\n");
                LoginOffline();
            }));

			register.AddAction(new FsmDelegateAction(register, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::register player State\n");
                RegisterPlayer();
            }));

			getUserData.AddAction(new FsmDelegateAction(getUserData, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::get player data State\n");
                GetPlayerInformation();
            }));

            updateData.AddAction(new FsmDelegateAction(updateData, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::update playerdata State\n");
                UpdatePlayer();
            }));

			getInventory.AddAction(new FsmDelegateAction(getInventory, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: getInventory State\n");
                CheckInventoryData();
            }));

			getSoftCurrency.AddAction(new FsmDelegateAction(getSoftCurrency, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM::GetSoftCurrency State\n");
                CheckSoftCurrencyShopData();
            }));

            getHardCurrency.AddAction(new FsmDelegateAction(getHardCurrency, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: getHardCurrency State\n");
                CheckHardCurrencyShopData();
            }));

			playerGameData.AddAction(new FsmDelegateAction(playerGameData, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: get game Player Data State\n");
                GetGameData();
            }));

            updatePlayerGameData.AddAction(new FsmDelegateAction(updatePlayerGameData, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: Post Game Player Data State\n");
                PostUpdatePlayerData();
            }));

			getGameLevels.AddAction(new FsmDelegateAction(getGameLevels, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: get level Data State\n");
                GetGameLevels();
            }));

            getLevelProgression.AddAction(new FsmDelegateAction(getLevelProgression, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: get level progression Data State\n");
                GetLevelProgress();
            }));

            saveLevelProgress.AddAction(new FsmDelegateAction(saveLevelProgress, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: save level progression Data State\n");
                PostUpdateLevelProgress();
            }));

			idle.AddAction(new FsmDelegateAction(idle, (FSMState owner) =>
            {
				Debug.LogWarning("apiFSM::Idle State\n");

                // ON_LOGIN_PROCESS is dispatched only on the first arrival at idle; later returns
                // from saves or linking stay silent.
                if (idleDone == false)
                {
                    Signal onLogInProcess = S88Signals.ON_LOGIN_PROCESS;
                    onLogInProcess.ClearParameters();
                    onLogInProcess.Dispatch();
                }

                if(myStatus == StatusUpdate.UpdateUser)
                {
                    Factory.Get<OverwriteManager>().ShowLoading(false);
                }

                idleDone = true;

                Debug.LogWarning("FSM State gone through idle");
                // Every pass through idle clears UpdateUser or Overwrite, so a later save does not
                // take the override or re-link branches.
                myStatus = StatusUpdate.Normal;
			}));

            updatePlayerInventory.AddAction(new FsmDelegateAction(updatePlayerInventory, (FSMState owner) =>
            {
                Debug.LogWarning("apiFSM:: Post UPdate PlayerInventory State\n");
                SaveItemToInventory();

            }));

            overrideData.AddAction(new FsmDelegateAction(overrideData, (FSMState owner) =>
            {
                Debug.LogWarning("SceneFsm:: Override Data State\n");
                // Opens the overwrite choice window. The flow waits here until
                // SignalOverrideUpdate sends UPDATE (switch accounts) or FINISHED (keep the
                // current one).
                Factory.Get<OverwriteManager>().UpdateDisplay(OverwriteManager.WindowType.Overwrite);
            }));

            resetData.AddAction(new FsmDelegateAction(resetData, (FSMState owner) =>
            {
                Debug.LogWarning("SceneFsm:: Reset State\n");
                ResetAllGameData();
            }));

            disablePlayerID.AddAction(new FsmDelegateAction(disablePlayerID, (FSMState owner) =>
            {
                Debug.LogWarning("DisbaleID");

                DisablePlayer();
            }));

            //FSM TRANSITIONS
            initialize.AddTransition(CONTINUE, prepareConnection);
            prepareConnection.AddTransition(CONTINUE, connectionState);
            connectionState.AddTransition(CONTINUE, checkVersion);
            checkVersion.AddTransition(CONTINUE, checkPlayerData);
            checkPlayerData.AddTransition(CONTINUE, loginOnline);
            loginOnline.AddTransition(CATCH, loginOffline);
            loginOnline.AddTransition(FINISHED, loginPlayerID);
            // Every successful login, from any source, leads to getUserData, which loads the
            // profile for whatever id the login method stored in PlayerData.
            loginPlayerID.AddTransition(FINISHED, getUserData);
            //init playerID
            loginFbID.AddTransition(FINISHED, getUserData);
            loginAppleID.AddTransition(FINISHED, getUserData);
            loginGoogleID.AddTransition(FINISHED, getUserData);
            loginEmail.AddTransition(FINISHED, getUserData);
            //LOGIN PLAYERID

            loginPlayerID.AddTransition(CONTINUE, loginFbID);
            loginFbID.AddTransition(CONTINUE, loginEmail);
            loginAppleID.AddTransition(CONTINUE, loginEmail);
            loginGoogleID.AddTransition(CONTINUE, loginEmail);
            loginEmail.AddTransition(CONTINUE, register);
            //LOGINFB
            loginOffline.AddTransition(FINISHED, loginPlayerID);

            loginOffline.AddTransition(CONTINUE, register);
            //failed, Login Offline
            register.AddTransition(UPDATE, loginPlayerID);

			// UPDATE here comes from GetPlayerInformation's error and offline branches; its
			// success branch sends no event itself.
			getUserData.AddTransition(UPDATE, updateData);
			updateData.AddTransition(CONTINUE, getInventory);
            // Used by UpdatePlayer after idle when myStatus is UpdateUser. This skips inventory
            // and shops and goes straight to reloading game data.
            updateData.AddTransition(UPDATE_PLAYER_DATA, playerGameData);
			//get player user ID

            getInventory.AddTransition(CONTINUE, getSoftCurrency);
			//update player user

            getSoftCurrency.AddTransition(CONTINUE, getHardCurrency);
			//get soft currency data

			getHardCurrency.AddTransition(CONTINUE, playerGameData);
			//get hard currency data

            playerGameData.AddTransition(CONTINUE, updatePlayerGameData);

            updatePlayerGameData.AddTransition(CONTINUE, getGameLevels);

            getGameLevels.AddTransition(CONTINUE, getLevelProgression);
			//get game level data

            getLevelProgression.AddTransition(CONTINUE, idle);
            // After an accepted override, GetLevelProgress sends DISABLE instead of CONTINUE, so
            // the replaced account is marked inactive before idle.
            getLevelProgression.AddTransition(DISABLE, disablePlayerID);//get level progression

            getLevelProgression.AddTransition(UPDATE_INVENTORY, updatePlayerInventory);

            disablePlayerID.AddTransition(CONTINUE, idle);

            // Idle's service loops. Each request leaves idle, runs one worker, and that worker
            // sends CONTINUE or FINISHED to come back.
            idle.AddTransition(UPDATE_PROGRESS, saveLevelProgress);
            saveLevelProgress.AddTransition(CONTINUE, idle);
            //save level progress

            idle.AddTransition(UPDATE_PLAYER_DATA, updatePlayerGameData);

            // updatePlayerGameData has two exits: CONTINUE to the level reload, used on the first
            // pass and after an override, and FINISHED back to idle for an ordinary save.
            updatePlayerGameData.AddTransition(FINISHED,idle);

            idle.AddTransition(UPDATE_INVENTORY, updatePlayerInventory);

            updatePlayerInventory.AddTransition(FINISHED, idle);

            // Account-linking entries from idle. Facebook and email can end in OVERRIDE when the
            // id belongs to a server account; Google and Apple replace the player id directly on
            // success.
            idle.AddTransition(LOGIN_FB, loginFbID);

            loginEmail.AddTransition(OVERRIDE,overrideData);
            loginFbID.AddTransition(OVERRIDE, overrideData);

            // Sent by an email login from idle whose lookup failed; it pushes the current profile
            // with the new email through getUserData and updateData.
            loginEmail.AddTransition(UPDATE,getUserData);
            overrideData.AddTransition(FINISHED, idle);
            overrideData.AddTransition(UPDATE, getUserData);

            idle.AddTransition(LOGIN_APPLE, loginAppleID);
            idle.AddTransition(LOGIN_GOOGLE, loginGoogleID);

            // RESET_GAME is accepted from any state. After ResetAllGameData the machine returns to
            // initialize and repeats the whole startup.
            fsm.AddGlobalTransition(RESET_GAME, resetData);
            resetData.AddTransition(FINISHED, initialize);
            fsm.Start("api_Initialize");
        }

        /// <summary>
        /// Marks the account replaced by an override (disableID) as inactive on the server. The
        /// reply is only logged, and CONTINUE on to idle is sent on error and success alike. The
        /// nullID guard checks the current player id, not disableID.
        /// </summary>
        void DisablePlayer()
        {
            if (HasConnection == true && offlineMode == false)
            {
                if (ResolvedPlayerData().PlayerID != nullID)
                {
                    WWWForm form = new WWWForm();
                    form.AddField(VERSION_KEY, QuerySystem.Query<string>("InternalVersion"));
                    form.AddField(PLAYER_STATUS_KEY, "inactive");

                    string url = string.Format(POST_UPDATE_REGISTER_PLAYER, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, disableID);

                    WWW request = new WWW(url, form);

                    StartCoroutine(
                        ProcessRequest(request, (WWW result) =>
                        {
                            if (result.error != null)
                            {
                                Debug.LogError(string.Format("Error: {0}", result.error));
                                fsm.SendEvent(CONTINUE);
                            }
                            else
                            {
                                fsm.SendEvent(CONTINUE);
                            }
                        }
                      ));
                }
            }
            else
            {
                fsm.SendEvent(CONTINUE);
            }
        }
        
        #region "Checking Updates"
        /// <summary>
        /// The InternetBlocker popup is the only outcome when offline; because no event is sent,
        /// recovery depends on an outside CONTINUE or a reset.
        /// </summary>
        void showConnectionInfo()
        {
            if (HasConnection == true)
            {
                fsm.SendEvent(CONTINUE);
            }
            else
            {
                Factory.Get<SessionData>().UpdatePopUp(Popup.Invalid);

                SystemRoot sys = S88Scene.GetScene<SystemRoot>(EScene.System);
                var loadPopCollection = sys.LoadAdditivePromise<PopUpCollectionRoot>(EScene.PopUpCollection);
                Promise.All(loadPopCollection).Then(_ =>
                {
                    S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Show(Popup.InternetBlocker);
                });
            }
        }

        /// <summary>
        /// Compares the server's "data" string with the local InternalVersion query by exact string
        /// equality. For example, "1.2.0" against "1.2" counts as different and shows
        /// VersionBlocker without sending CONTINUE, which stops the flow here. A request error or
        /// no connection counts as a pass: ON_START_PRELOAD is dispatched and the flow continues.
        /// </summary>
        void CheckLatestVersion()
        {
            if (HasConnection == true)
            {
                var internalVersion = QuerySystem.Query<string>("InternalVersion");

                var url = string.Format(GET_GAME_VERSION, API_URL);

                WWW request = new WWW(url);
                StartCoroutine(ProcessRequest(request, (WWW result) =>
                   {
                       if (result.error != null)
                       {
                           Signal versionSignal = S88Signals.ON_START_PRELOAD;
                           versionSignal.ClearParameters();
                           versionSignal.Dispatch();

                           fsm.SendEvent(CONTINUE);
                       }
                       else
                       {
                           // request and result refer to the same WWW object handed to the
                           // callback by ProcessRequest, so request.text and result.text are
                           // interchangeable here.
                           var retrieveData = Json.Deserialize(request.text) as Dictionary<string, object>;
                           var latestVersion = (string)retrieveData[DATA_KEY];

                           if (latestVersion == internalVersion)
                           {
                               Signal versionSignal = S88Signals.ON_START_PRELOAD;
                               versionSignal.ClearParameters();
                               versionSignal.Dispatch();

                               fsm.SendEvent(CONTINUE);
                           }
                           else
                           {
                               Factory.Get<SessionData>().UpdatePopUp(Popup.Invalid);

                               SystemRoot sys = S88Scene.GetScene<SystemRoot>(EScene.System);
                               var loadPopCollection = sys.LoadAdditivePromise<PopUpCollectionRoot>(EScene.PopUpCollection);

                               Promise.All(loadPopCollection).Then(_ =>
                               {
                                   S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Show(Popup.VersionBlocker);
                               });
                           }
                       }
                   }));
            }
            else
            {
                Signal connectionSignal = S88Signals.ON_START_PRELOAD;
                connectionSignal.ClearParameters();
                connectionSignal.Dispatch();

                fsm.SendEvent(CONTINUE);
            }
        }
        #endregion

        #region "Check Local And Server Data"
        /// <summary>
        /// Tries the server inventory first. On error, or when offline, it uses
        /// CheckLocalInventory, which reads the encrypted saved file or else the bundled default.
        /// ProcessShopInventory itself sends CONTINUE once the items are stored.
        /// </summary>
        void CheckInventoryData()
        {
            if (HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_INVENTORY_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);

                WWW request = new WWW(url);
                StartCoroutine(
                        ProcessRequest(request, (WWW result) =>
                        {
                            if (result.error != null)
                            {
                                if(CheckLocalInventory() != null)
                                {
                                    ProcessShopInventory(CheckLocalInventory());
                                }
                             
                            }
                            else
                            {
                                var retrieveData = Json.Deserialize(request.text) as Dictionary<string, object>;
                                ProcessShopInventory(retrieveData);
                            }
                        }
                   ));
            }
            else
            {
                if(CheckLocalInventory() != null)
                {
                    ProcessShopInventory(CheckLocalInventory());
                }

                fsm.SendEvent(CONTINUE);
            }
        } 

		/// <summary>
		/// Unlike the soft shop, ProcessHardShopData sends no event, so this method sends CONTINUE
		/// itself after each branch. Any response or bundled file must contain a "data" list, or
		/// ProcessHardShopData throws before the event is sent.
		/// </summary>
		void CheckHardCurrencyShopData()
        {
            if (HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_HARD_CURRENCY_SHOP_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH);

                WWW request = new WWW(url);
                StartCoroutine(
                        ProcessRequest(request, (WWW result) =>
                        {
                            if (result.error != null)
                            {
                                ProcessHardShopData(CheckLocalHardSHop());
                                fsm.SendEvent(CONTINUE);
                            }
                            else
                            {
                                var retrieveData = Json.Deserialize(request.text) as Dictionary<string, object>;
                                ProcessHardShopData(retrieveData);
                                fsm.SendEvent(CONTINUE);
                            }
                        }
                   ));
            }
            else
            {
                ProcessHardShopData(CheckLocalHardSHop());
                fsm.SendEvent(CONTINUE);
            }
        }

		/// <summary>
		/// ProcessShopData sends CONTINUE itself, so no branch here sends an event. The server
		/// reply wins; the bundled RESOURCE_DEFAULT JSON is used on error or when offline.
		/// </summary>
		void CheckSoftCurrencyShopData()
        {
            if (HasConnection == true && offlineMode == false)
            {
				var url = string.Format(GET_SOFT_ITEM_SHOP_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH);

                WWW request = new WWW(url);
				StartCoroutine(
						ProcessRequest(request, (WWW result) =>
                    {     
                        if (result.error != null)
                        {
							ProcessShopData(CheckLocalShopData());
                        }
                        else
                        {
							var retrieveData = Json.Deserialize(request.text) as Dictionary<string, object>;
                            ProcessShopData(retrieveData);

                        }
                    }
               ));
            }
            else
            {
				ProcessShopData(CheckLocalShopData());
            }
        }

		/// <summary>
		/// A request error is taken to mean the player was not found and sends UPDATE, as the
		/// offline branch does, leading to UpdatePlayer. On success the "data" object goes to
		/// UserDataHandler.LoadServerData and no event is sent here.
		/// </summary>
		void GetPlayerInformation()
        {
			Factory.Get<UserDataHandler>().StartUserData();

            if (HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_PLAYER_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);

                WWW request = new WWW(url);
                StartCoroutine(
                        ProcessRequest(request, (WWW result) =>
                        {

                            if (result.error != null)
                            {
                                Debug.LogError("Player Not Found: Ignore Log, Need to Login");
                                fsm.SendEvent(UPDATE);
                            }
                            else
                            {
                                var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
								Factory.Get<UserDataHandler>().LoadServerData((Dictionary<string, object>)retrieveData[DATA_KEY]);
                             }
                        }
                   ));
            }
            else
            {
				fsm.SendEvent(UPDATE);
            }
        }

        #endregion

        #region "Login Player Implementation"
		/// <summary>
		/// Asks the login endpoint for the stored player id. On success it keeps the returned auth
		/// token and id and sends FINISHED; on error it sends CONTINUE to try Facebook. Offline it
		/// sends FINISHED at once and keeps whatever id is stored.
		/// </summary>
		void LoginPlayerViaPlayerID()
        {
            if (HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_LOGIN_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);

                WWW request = new WWW(url);

                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                    {
                        if (result.error != null)
                        {
							fsm.SendEvent(CONTINUE);
                        }
                        else
                        {
                            var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
                            var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

                            // MiniJSON returns whole numbers as long, so the id goes through
                            // ToString and int.Parse instead of a direct cast to int. A value sent
                            // as the string "42" parses the same way.
                            var id = int.Parse((data[PLAYER_ID_KEY]).ToString());

                            ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

                            Factory.Get<PlayerData>().SetPlayerID(id);

                            fsm.SendEvent(FINISHED);
                        }
                    }
              ));
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }

		/// <summary>
		/// An empty Facebook id skips straight to email. On a match during the first pass the found
		/// id becomes the player id; after idle it is only kept in registeredID, with its token,
		/// and OVERRIDE opens the overwrite window so the player chooses between the accounts.
		/// </summary>
		void LoginPlayerViaFBID()
        {
            if (HasConnection == true && offlineMode == false)
            {
				if (ResolvedUserData().getfbID == string.Empty)
                {
					fsm.SendEvent (CONTINUE);
				} 
				else 
				{
					var url = string.Format(GET_LOGIN_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, FB_ID, ResolvedUserData().getfbID);
					WWW request = new WWW(url);

					StartCoroutine(
						ProcessRequest(request, (WWW result) =>
					{
						if (result.error != null)
						{
								Debug.Log("Error! Error Information: " + result.error);
								fsm.SendEvent(CONTINUE);

						}
						else
						{
								if (idleDone == false)
								{
									var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
									var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

									var id = int.Parse((data[PLAYER_ID_KEY]).ToString());

									ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

									Factory.Get<PlayerData>().SetPlayerID(id);

									fsm.SendEvent(FINISHED);
								}
								else
								{
									var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
									var data = (Dictionary<string, object>)retrieveData[DATA_KEY];
									registeredID = int.Parse((data[PLAYER_ID_KEY]).ToString());

									ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

									fsm.SendEvent(OVERRIDE);
								}
						}
					}
					));
				}
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }

		/// <summary>
		/// A Google id lookup error does not change state first; it calls LoginPlayerViaEmail
		/// directly while the FSM is still in the Google state. A match always replaces the player
		/// id and sends FINISHED, with no idleDone check and no override prompt.
		/// </summary>
		void LoginPlayerViaGoogleID()
        {
            if (HasConnection == true && offlineMode == false)
            {
				if (ResolvedUserData().getGoogleID == string.Empty)
                {
					fsm.SendEvent(CONTINUE);
				} 
				else 
				{
					var url = string.Format(GET_LOGIN_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, USER_GOOGLE_ID, ResolvedUserData().getGoogleID);
					WWW request = new WWW(url);

					StartCoroutine(
						ProcessRequest(request, (WWW result) =>
					{
						if (result.error != null)
						{
								Debug.Log("Error! Error Information: " + result.error);
								LoginPlayerViaEmail();
						}
						else
						{
								var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
								var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

								var id = int.Parse((data[PLAYER_ID_KEY]).ToString());

								Factory.Get<PlayerData>().SetPlayerID(id);

								ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

								fsm.SendEvent(FINISHED);
						}
					}
					));
				}
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }

		/// <summary>
		/// Same flow as the Google login, keyed by the Apple id: an empty id sends CONTINUE to the
		/// email state, an error calls LoginPlayerViaEmail directly, and a match replaces the
		/// player id and sends FINISHED.
		/// </summary>
		void LoginPlayerViaAppleID()
        {
            if (HasConnection == true && offlineMode == false)
            {
				if (ResolvedUserData().getAppleID == string.Empty)
                {
					fsm.SendEvent(CONTINUE);
				} 
				else 
				{
					var url = string.Format(GET_LOGIN_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, USER_APPLE_ID, ResolvedUserData().getAppleID);
					WWW request = new WWW(url);

					StartCoroutine(
						ProcessRequest(request, (WWW result) =>
					{
						if (result.error != null)
						{
								Debug.Log("Error! Error Information: " + result.error);
								LoginPlayerViaEmail();
						}
						else
						{
								var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
								var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

								var id = int.Parse((data[PLAYER_ID_KEY]).ToString());

								Factory.Get<PlayerData>().SetPlayerID(id);

								ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

								fsm.SendEvent(FINISHED);
						}
					}
					));
				}
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }

        /// <summary>
        /// An empty email sends CONTINUE, which leads to registration. A failed lookup registers on
        /// the first pass; after idle it sends UPDATE and sets UpdateUser so the current profile is
        /// pushed with the new email. A match signs in on the first pass, or after idle stores
        /// registeredID and asks via OVERRIDE.
        /// </summary>
        void LoginPlayerViaEmail()
        {
            if (HasConnection == true && offlineMode == false)
            {
				if (ResolvedUserData().getEmail == string.Empty)
                {
					fsm.SendEvent (CONTINUE);
				} 
				else 
				{
					var url = string.Format(GET_LOGIN_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, USER_EMAIL, ResolvedUserData().getEmail);
					WWW request = new WWW(url);

					StartCoroutine(
						ProcessRequest(request, (WWW result) =>
					{
						if (result.error != null)
						{
                                if (idleDone == false)
                                {
                                fsm.SendEvent(CONTINUE);
                            }
                            else
                            {
                                // myStatus is set after UPDATE is sent; the branches that read
                                // UpdateUser run later, in UpdatePlayer's response callback and in
                                // idle.
                                fsm.SendEvent(UPDATE); //skip register process
                                myStatus = StatusUpdate.UpdateUser;
                            }
						}
						else
						{
                                if (idleDone == false)
                                {
								var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
								var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

								var id = int.Parse((data[PLAYER_ID_KEY]).ToString());

								Factory.Get<PlayerData>().SetPlayerID(id);

								ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

								fsm.SendEvent(FINISHED);
                            }
                            else
                            {
                                var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
                                var data = (Dictionary<string, object>)retrieveData[DATA_KEY];
                                registeredID = int.Parse((data[PLAYER_ID_KEY]).ToString());

                                ResolvedUserData().setAuthenticationToken((string)data[USER_AUTH_TOKEN]);

                                fsm.SendEvent(OVERRIDE);
                            }
						}
					}
					));
				}
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }
        #endregion

        #region "Level Progress Implementation"
        /// <summary>
        /// Loads stats, energy, currencies and equipped ball. CompilePlayerData turns the server
        /// names into PlayerData keys and returns null when "data" has fewer than two entries.
        /// CONTINUE follows an error, success or offline, so the flow always moves on to
        /// updatePlayerGameData.
        /// </summary>
        void GetGameData()
        {
            if (HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_GAME_PLAYER_DATA, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);

                WWW request = new WWW(url);
                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                    {
                        if(result.error != null)
                        {
                            Debug.Log("Error, Error information: " + result.error);
                            fsm.SendEvent(CONTINUE);
                        }
                        else
                        {
                            var data = Json.Deserialize(result.text) as Dictionary<string,object>;
                            var dataConvert = (Dictionary<string, object>)data[DATA_KEY];
                            Factory.Get<PlayerData>().LoadServerData(CompilePlayerData(dataConvert));

                            fsm.SendEvent(CONTINUE);
                        }
                    }
                   ));
            }
            else
            {
                fsm.SendEvent(CONTINUE);
            }
        }

        /// <summary>
        /// Turns the server's progress list into a dictionary keyed by level name, or passes null
        /// when the list is empty, on error or offline. Duplicate names keep the later entry: two
        /// "level003" entries with status 1 and then 3 leave the status-3 one.
        /// </summary>
        void GetLevelProgress()
        {
            if (HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_LEVEL_PROGRESS, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);

                WWW request = new WWW(url);
                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                    {
                        if (result.error != null)
                        {
                            Debug.Log("Error, Error information: " + result.error);
                            Factory.Get<PlayerData>().LoadServerLevelProgress(null);
                            fsm.SendEvent(CONTINUE);
                        }
                        else
                        {
                            var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
                            var dataDict = new Dictionary<string, object>();

                            var data = (List<object>)retrieveData[DATA_KEY];

                            if (data.Count > 0)
                            {
                                for (int i = 0; i < data.Count; i++)
                                {
                                    Dictionary<string, object> dict = (Dictionary<string, object>)data[i];

                                    if (dataDict.ContainsKey((string)dict[LEVEL_NAME_KEY]))
                                    {
                                        dataDict.Remove((string)dict[LEVEL_NAME_KEY]);
                                    }

                                    dataDict.Add((string)dict[LEVEL_NAME_KEY], addLevelProgressionData(dict));
                                }

                                Factory.Get<PlayerData>().LoadServerLevelProgress(dataDict);
                            }
                            else
                            {
                                Factory.Get<PlayerData>().LoadServerLevelProgress(null);
                            }

                            // Only the override pass diverts to DISABLE here; every other pass
                            // goes to idle.
                            if (myStatus != StatusUpdate.Overwrite)
                            {
                                fsm.SendEvent(CONTINUE);
                            }
                            else
                            {
                                fsm.SendEvent(DISABLE);
                            }
                        }
                    }
                   ));
            }
            else
            {
                Factory.Get<PlayerData>().LoadServerLevelProgress(null);
                fsm.SendEvent(CONTINUE);
            }

            // This check runs right after the request is started, not when it answers, so the
            // Settings buttons are re-enabled and the overwrite panel fades before the progress
            // data arrives.
            if(idleDone == true)
            {
                if(QuerySystem.Query<EScene>("CurrentScene") == EScene.Settings)
                {
                    Factory.Get<SettingManager>().EnableFBButton(true);
                    Factory.Get<SettingManager>().IsConnected(true);
                    Factory.Get<OverwriteManager>().FadeOut();
                }
            }
        }

        void GetDate()
        {
            var url = string.Format(GET_DATE, API_URL);
            WWW request = new WWW(url);
            StartCoroutine(
                ProcessRequest(request, (WWW result) =>
                    {
                        if (result.error != null)
                        {
                            Debug.Log("Error, Error information: " + result.error);
                        }
                        else
                        {
                            var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
                        }
                    }
               ));
        }

        /// <summary>
        /// The bundled DefaultLevelData JSON is the fallback on error or when offline.
        /// ProcessLevelData sends CONTINUE on to getLevelProgression.
        /// </summary>
        void GetGameLevels()
        {
            if(HasConnection == true && offlineMode == false)
            {
                var url = string.Format(GET_GAME_LEVELS,API_URL,API_KEY,API_KEY_VALUE,X_AUTHORIZATION,X_AUTH);

                WWW request = new WWW(url);
                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                        {
                            if(result.error != null)
                            {
                                Debug.Log("Error, Error information: " + result.error);
                                ProcessLevelData(CheckLocalLevelData());
                            }
                            else
                            {
                                var retrieveData = Json.Deserialize(result.text) as Dictionary<string, object>;
                                ProcessLevelData(retrieveData);
                            }
                        }
                       ));
            }
            else
            {
                ProcessLevelData(CheckLocalLevelData());
            }
        }
        #endregion

        #region "Registration Implementation"
        /// <summary>
        /// Without a server the only test is whether an id was ever stored. -1 sends CONTINUE to
        /// register; any other id, including OFFLINE_ID, sends FINISHED to loginPlayerID.
        /// </summary>
        void LoginOffline()
        {
            if (ResolvedPlayerData().PlayerID == nullID)
            {
                fsm.SendEvent(CONTINUE);
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }

        /// <summary>
        /// Registration mode follows the same two flags as every request: both must allow the
        /// server, otherwise the player gets the OFFLINE_ID sentinel.
        /// </summary>
        public void RegisterPlayer()
        {
            if (HasConnection == true && offlineMode == false)
            {
                RegisterOnline();
            }
            else
            {
                RegisterOffline();
            }
        }

        /// <summary>
        /// Posts the key and device id and expects a new player id under "data". On error it
        /// switches the session to offline and registers offline instead. On success, a stored
        /// OFFLINE_ID causes the offline user file to be deleted before the new id is stored.
        /// UPDATE then sends the new id through loginPlayerID.
        /// </summary>
        void RegisterOnline()
        {
            if (HasConnection == true && offlineMode == false)
            {
                WWWForm form = new WWWForm();
                form.AddField(API_KEY, API_KEY_VALUE);
                form.AddField(DEVICE_ID, getDeviceId);

                var url = string.Format(POST_REGISTER_PLAYER_DATA, API_URL, X_AUTHORIZATION, X_AUTH);
                WWW request = new WWW(url, form);

                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                    {
                        if (result.error != null)
                        {
                            Debug.LogWarning("Error: " + result.error);
                            offlineMode = true;
                            RegisterOffline();
                        }
                        else
                        {
                            // Check Before Process
                            if (ResolvedPlayerData().PlayerID == nullID || ResolvedPlayerData().PlayerID == OFFLINE_ID)
                            {
                                Debug.LogWarning(ResolvedPlayerData().PlayerID);

                                if (ResolvedPlayerData().PlayerID == OFFLINE_ID)
                                {
                                    if (File.Exists(Factory.Get<UserDataHandler>().getOfflinePath))
                                    {
                                        File.Delete(Factory.Get<UserDataHandler>().getOfflinePath);
                                    }
                                }
                            }

                            var retrieveData = Json.Deserialize(request.text) as Dictionary<string, object>;
                            var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

                            var id = int.Parse((data[PLAYER_ID_KEY]).ToString());
                            Factory.Get<PlayerData>().SetPlayerID(id);
                            fsm.SendEvent(UPDATE);
                        }
                    }
                   ));
            }
        }

        /// <summary>
        /// Sends no FSM event, so what follows depends on UserDataHandler.CreateDefaultUserData or
        /// a later signal.
        /// </summary>
        void RegisterOffline()
        {
            Factory.Get<PlayerData>().SetPlayerID(OFFLINE_ID);
            Factory.Get<UserDataHandler>().CreateDefaultUserData();
        }

        /// <summary>
        /// Pushes the whole profile (names, email, social ids, nickname, photo, version, status
        /// "active") for the current id. On the first pass it takes the id echoed back, marks the
        /// session logged in and sends CONTINUE to the inventory load, but only if the session was
        /// not logged in already. After idle, UpdateUser goes on to game data; otherwise CONTINUE.
        /// </summary>
        void UpdatePlayer()
        {
            if (HasConnection == true && offlineMode == false)
            {
                if (ResolvedPlayerData().PlayerID != nullID)
                {
                    WWWForm form = new WWWForm();
                    form.AddField(USER_LAST_NAME, ResolvedUserData().getLastName);
                    form.AddField(USER_FIRST_NAME, ResolvedUserData().getFirstName);
                    form.AddField(USER_EMAIL, ResolvedUserData().getEmail);
                    form.AddField(FB_ID, ResolvedUserData().getfbID);
                    form.AddField(USER_APPLE_ID, ResolvedUserData().getAppleID);
                    form.AddField(USER_GOOGLE_ID, ResolvedUserData().getGoogleID);
                    form.AddField(USER_NICKNAME, ResolvedUserData().getNickName);
                    form.AddField(USER_PROFILE_PHOTO, ResolvedUserData().getProfilePhoto);
                    form.AddField(VERSION_KEY, QuerySystem.Query<string>("InternalVersion"));
                    form.AddField(PLAYER_STATUS_KEY, "active");
                    string url = string.Format(POST_UPDATE_REGISTER_PLAYER, API_URL, API_KEY, API_KEY_VALUE, X_AUTHORIZATION, X_AUTH, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);


                    WWW request = new WWW(url, form);
                    StartCoroutine(
                        ProcessRequest(request, (WWW result) =>
                        { 
                            if (result.error != null)
                            {
                                Debug.LogError(string.Format("Error: {0}", result.error));
                                fsm.SendEvent(CONTINUE);
                            }
                            else
                            {
                                if(idleDone == false)
                                {
                                    var retrieveData = Json.Deserialize(request.text) as Dictionary<string, object>;
                                    var data = (Dictionary<string, object>)retrieveData[DATA_KEY];

                                    var id = int.Parse((data[PLAYER_ID_KEY]).ToString());
                                    Factory.Get<PlayerData>().SetPlayerID(id);

                                    if(Factory.Get<SessionData>().getUserLogin == false)
                                    {
                                        Factory.Get<SessionData>().SetUserLoginStatus(true);
                                        fsm.SendEvent(CONTINUE);
                                    }
                                }
                                else
                                {
                                    if(myStatus == StatusUpdate.UpdateUser)
                                    {
                                        fsm.SendEvent(UPDATE_PLAYER_DATA);
                                    }
                                    else
                                    {
                                        fsm.SendEvent(CONTINUE);
                                    }

                                }
                            }
                        }
                       ));
                }
            }
                else
                {
                // Offline, the session is marked logged in and the loads continue with bundled
                // data; if it was already marked, no event is sent.
                if(Factory.Get<SessionData>().getUserLogin == false)
                {
                    Factory.Get<SessionData>().SetUserLoginStatus(true);
                    fsm.SendEvent(CONTINUE);
                }
            }
        }

        /// <summary>
        /// Sends the local stats, energy, cash, pearls and equipped ball to the server. The next
        /// event follows idleDone and myStatus: the first pass and override passes send CONTINUE on
        /// to the level reload, ordinary saves after idle send FINISHED back to idle. Errors and
        /// offline use the same idleDone choice.
        /// </summary>
        public void PostUpdatePlayerData()
        {
            if (HasConnection == true && offlineMode == false)
            {
                PlayerData player = Factory.Get<PlayerData>();

                WWWForm form = new WWWForm();
                form.AddField(API_KEY, API_KEY_VALUE);
                form.AddField(PLAYER_ID_KEY, ResolvedPlayerData().playerID);
                form.AddField(USER_AUTH_TOKEN, ResolvedUserData().getAuthToken);
                form.AddField(PLAYER_DRIBBLING_KEY, ResolvedPlayerData().PlayerStats.Dribbling);
                form.AddField(PLAYER_SHOOTING_KEY, ResolvedPlayerData().PlayerStats.Shooting);
                form.AddField(PLAYER_DUNKING_KEY, ResolvedPlayerData().PlayerStats.Dunking);
                form.AddField(PLAYER_DEFENSE_KEY, ResolvedPlayerData().PlayerStats.Defense);
                form.AddField(PLAYER_MOVEMENT_KEY, ResolvedPlayerData().PlayerStats.movementSpeed);
                form.AddField(PLAYER_ENERGY_KEY, ResolvedPlayerData().Energy.Value);
                form.AddField(PLAYER_MAX_ENERGY_KEY, ResolvedPlayerData().MaxEnergy.Value);
                form.AddField(PLAYER_CASH_KEY, ResolvedPlayerData().Cash.Value);
                form.AddField(PLAYER_PEARL_KEY, ResolvedPlayerData().Pearls.Value);
                // BallEquipped is cast to int, so the server receives the enum's numeric value,
                // not its name.
                form.AddField(PLAYER_BALL_EQUIPPED_KEY, (int)ResolvedPlayerData().BallEquipped);

                var url = string.Format(POST_UPDATE_PLAYER_DATA, API_URL, X_AUTHORIZATION, X_AUTH);
                WWW request = new WWW(url, form);

                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                       {
                           if (result.error != null)
                           {
                               Debug.LogError("Error!, Information: " + result.error);
                               fsm.SendEvent(idleDone ? FINISHED : CONTINUE);
                           }
                           else
                           {
                                if (idleDone == true)
                                {
                                    if (myStatus != StatusUpdate.Overwrite)
                                    {
                                        fsm.SendEvent(FINISHED);
                                    }
                                    else
                                    {
                                        fsm.SendEvent(CONTINUE);
                                    }
                                }
                                else
                                {
                                    fsm.SendEvent(CONTINUE);
                                }

                           }
                       }
                ));
            }
            else
            {
                fsm.SendEvent(idleDone ? FINISHED : CONTINUE);
            }
        }

        /// <summary>
        /// Saves the current level's progress when a record exists, with level001 used when
        /// SessionData has no current level. levelDataDict must hold that level name, or the lookup
        /// throws KeyNotFoundException. The stats travel in the query string while the form carries
        /// only the credential. Success, error and skip all send CONTINUE back to idle.
        /// </summary>
        public void PostUpdateLevelProgress()
        {
            LevelProgressionData levelProgress = null;

            string currentLevelName = Factory.Get<SessionData>().CurrentLevel;

            currentLevelName = !string.IsNullOrEmpty(currentLevelName) ? currentLevelName : "level001";

            bool hasProgressExist = Factory.Get<PlayerData>().HasProgression(currentLevelName);

            if (HasConnection == true && offlineMode == false && hasProgressExist == true)
            {
                WWWForm form = new WWWForm();
                form.AddField(X_AUTHORIZATION, X_AUTH);

                levelProgress = Factory.Get<PlayerData>().GetProgressionData(currentLevelName);

                var levelData = levelDataDict[currentLevelName];

                string url = string.Format(POST_UPDATE_LEVEL_PROGRESS, API_URL, API_KEY, API_KEY_VALUE, PLAYER_ID_KEY, ResolvedPlayerData().PlayerID);
                url += string.Format("&{0}={1}", STATUS_KEY, levelProgress.starsAcquired.ToString());
                url += string.Format("&{0}={1}", USER_AUTH_TOKEN, ResolvedUserData().getAuthToken);
                url += string.Format("&{0}={1}", LEVEL_ID_KEY, levelData.levelID);
                // bool formats as "True" or "False": totalMatch 0 gives is_first_play=True, and
                // any other count gives False.
                url += string.Format("&{0}={1}", FIRST_PLAY_KEY, (levelProgress.totalMatch != 0) ? false : true);
                url += string.Format("&{0}={1}", TOTAL_WIN_KEY, levelProgress.totalWin);
                url += string.Format("&{0}={1}", TOTAL_LOSS_KEY, levelProgress.totalLoss);
                url += string.Format("&{0}={1}", TOTAL_MATCH_KEY, levelProgress.totalMatch);

                WWW request = new WWW(url, form);
                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                    {
                        if (result.error != null)
                        {
                            //wala kaming ginagawa narerecord ang user kapag hindi lumabas ang result. may karugtong ito sa server.
                            fsm.SendEvent(CONTINUE);
                        }
                        else
                        {
                            fsm.SendEvent(CONTINUE);
                        }
                    }
                ));
            }
            else
            {
                fsm.SendEvent(CONTINUE);
            }
        }

        /// <summary>
        /// Posts one unit of shopItemId to the server inventory for the current player and token.
        /// Every outcome sends FINISHED back to idle, and an error is only logged, so the local
        /// purchase state does not depend on the reply.
        /// </summary>
        void SaveItemToInventory()
        {
            if(HasConnection == true && offlineMode == false)
            {
                WWWForm form = new WWWForm();
                form.AddField(API_KEY, API_KEY_VALUE);
                form.AddField(PLAYER_ID_KEY, ResolvedPlayerData().playerID);
                form.AddField(USER_AUTH_TOKEN, ResolvedUserData().getAuthToken);
                form.AddField(ITEM_ID_KEY, shopItemId);
                form.AddField(ITEM_QUANTITY, 1);


                var newUrl = string.Format(POST_UPDATE_INVENTORY_DATA, API_URL, X_AUTHORIZATION, X_AUTH);

                WWW request = new WWW(newUrl, form);
                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                                   {
                            if(result.error != null)
                            {
                                Debug.Log("ERROR");
                                fsm.SendEvent(FINISHED);
                            }
                            else
                            {
                                fsm.SendEvent(FINISHED);
                            }
                        }
                   ));
            }
            else
            {
                fsm.SendEvent(FINISHED);
            }
        }
        #endregion

        #region "Process Request"
        /// <summary>
        /// Yielding a WWW suspends the coroutine until the download finishes; the handler then runs
        /// on the main thread with the same WWW object, whether the request succeeded or failed.
        /// Callers check result.error themselves.
        /// </summary>
        IEnumerator ProcessRequest(WWW request, Garneto.RequestHandler handler)
        {
            yield return request;
            handler(request);
        }
        #endregion

        #region "Signal Communication"
        /// <summary>
        /// Public entry points that only send an FSM event. Each one takes effect only if the
        /// current state has a transition for it: SignalUpdateLevelProgress and
        /// SignalUpdatePlayerUpdate, for example, act from idle.
        /// </summary>
        public void SignalUpdatePlayer()
        {
            fsm.SendEvent(UPDATE);
        }

        public void SignalUpdateContinue()
        {
            fsm.SendEvent(CONTINUE);
        }

        public void SignalLoginFB()
        {
            fsm.SendEvent(LOGIN_FB);
        }

        public void SignalUpdateLevelProgress()
        {
            fsm.SendEvent(UPDATE_PROGRESS);
        }

        public void SignalUpdatePlayerUpdate()
        {
            fsm.SendEvent(UPDATE_PLAYER_DATA);
        }

        //shop item id
        public void SignalUpdateInventory(int itemID)
        {
            // The id is stored before the event so that SaveItemToInventory, run on the
            // transition, reads this call's item.
            shopItemId = itemID;
            fsm.SendEvent(UPDATE_INVENTORY);
        }

        /// <summary>
        /// Answer to the overwrite window. Accepting keeps the old id for DisablePlayer, switches
        /// to the account found by the last login, sets Overwrite and reloads everything through
        /// getUserData, ending with the old id set inactive. Declining sends FINISHED back to idle
        /// and drops registeredID unused.
        /// </summary>
        public void SignalOverrideUpdate(bool isOverride)
        {
            if (isOverride == true)
            {
                disableID = ResolvedPlayerData().PlayerID;
                ResolvedPlayerData().SetPlayerID(registeredID);
                myStatus = StatusUpdate.Overwrite;
                fsm.SendEvent(UPDATE);
            }
            else
            {
                //continue with old id
                fsm.SendEvent(FINISHED);
            }
        }

        public void SignalResetGame()
        {
            fsm.SendEvent(RESET_GAME);
        }

        /// <summary>
        /// Marks the connection prompt as shown and resumes the flow from wherever it was waiting
        /// for CONTINUE.
        /// </summary>
        public void ContinueOfflineMode()
        {
            isShown = true;
            fsm.SendEvent(CONTINUE);
        }
        #endregion

        #region "Accessible Variables"
        /// <summary>
        /// Filled by ProcessHardShopData; null before the hard shop has loaded. UnityIAP is
        /// initialized only after the list is complete.
        /// </summary>
        public List<ProductItem> getProductItem
        {
            get{ return products; }
        }
        public Dictionary<string, BBShopItemData> getSoftCurrencyItem
        {
            get{ return softCurrencyItemData;}
        }

        public Dictionary<string, ShopItemData> getHardCurrencyItem
        {
            get{ return hardCurrencyItemData; }
        } 
        /// <summary>
        /// On Android each access queries Settings.Secure for "android_id" through JNI and caches
        /// the result in uniqueDeviceId. On other platforms nothing fills the field, so it returns
        /// its initial value.
        /// </summary>
        string getDeviceId
        {
            get{
                if (Platform.IsAndroid()) {
                    AndroidJavaClass androidPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject currentActivity = androidPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
                    AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject> ("getContentResolver");
                    AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
                    uniqueDeviceId = secure.CallStatic<string>("getString", contentResolver, "android_id");
                } 
    
            return uniqueDeviceId;
            }
        }

        /// <summary>
        /// Reports the session mode, not the link: it stays false after offlineMode is set even if
        /// the probe later succeeds. internetStatus below gives the probe result.
        /// </summary>
        public bool getConnection
        {
            get{return !offlineMode;}
        }

        public bool internetStatus
        {
            get{return HasConnection;}
        }

        public bool getIdle
        {
            get{ return idleDone; }
        }
        #endregion

        /// <summary>
        /// The comparison with false uses UnityEngine.Object's bool conversion, which is false for
        /// a missing asset. The asset is loaded a second time for its text, and null is returned
        /// when the file is absent.
        /// </summary>
        Dictionary<string,object> CheckLocalShopData ()
		{
            if (Resources.Load<TextAsset>(RESOURCE_DEFAULT) != false)
            {
                var defaultJsonString = Resources.Load<TextAsset>(RESOURCE_DEFAULT).text;
                return Json.Deserialize(defaultJsonString) as Dictionary<string, object>;

            }

            Debug.LogError("Error :  default shop data not in resources");
            return null;
        }

        Dictionary<string, object> CheckLocalHardSHop()
        {
            if (Resources.Load<TextAsset>(RESOURCE_DEFAULT_HARD) != false)
            {
                var defaultJsonString = Resources.Load<TextAsset>(RESOURCE_DEFAULT_HARD).text;
                var defaultDataDict = Json.Deserialize(defaultJsonString) as Dictionary<string, object>;

                return defaultDataDict;
            }

            Debug.LogError("Error :  default shop data not in resources");
            return null;
        }

        /// <summary>
        /// A saved inventory file takes priority and is stored encrypted, so it goes through
        /// Formatter.DecryptData before parsing. The bundled default is plain JSON. Returns null
        /// only when neither exists.
        /// </summary>
        Dictionary<string, object> CheckLocalInventory()
        {
            if (File.Exists(SHOP_DATA_PATH))
            {
                var jsonString = File.ReadAllText(SHOP_DATA_PATH);
                var retrieveDecryptedString = Garrovio.Formatter.DecryptData(jsonString);

                return Json.Deserialize(retrieveDecryptedString) as Dictionary<string, object>;
            }
            else
            {
                if(Resources.Load<TextAsset>(RESOURCE_DEFAULT_INVENTORY) != null)
                {
                    var defaultJsonString = Resources.Load<TextAsset>(RESOURCE_DEFAULT_INVENTORY).text;
                    return Json.Deserialize(defaultJsonString) as Dictionary<string, object>;
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps only id and name for each owned item. Entries are added with Dictionary.Add, which
        /// throws ArgumentException on an id already present, so ids must be unique within the list
        /// and against items kept from an earlier load; only an override pass after idle clears
        /// them first.
        /// </summary>
        void ProcessShopInventory(Dictionary<string, object> p_retrieveData)
        {
            if(idleDone == true && myStatus == StatusUpdate.Overwrite)
            {
                inventoryItemData.Clear();
            }
            
            var items = (List<object>)p_retrieveData[DATA_KEY];
            for (int i = 0; i < items.Count; i++)
            {
                var item = (Dictionary<string, object>)items[i];

                //process dictionary
                BBShopItemData myItem = new BBShopItemData();
                myItem.itemID = int.Parse(item[ITEM_ID_KEY].ToString());
                myItem.itemName = (string)item[ITEM_NAME_KEY];

                inventoryItemData.Add(myItem.itemID.ToString(), myItem);
            }

            fsm.SendEvent(CONTINUE);
        }

		/// <summary>
		/// Builds the hard-currency catalogue and the matching store product list in one pass, then
		/// starts UnityIAP once products is complete. ItemValue is rounded up ("12.5" becomes 13)
		/// while ItemPrice stays a string. Android and iOS store ids are read as strings, so both
		/// fields must be present in every item.
		/// </summary>
		void ProcessHardShopData (Dictionary<string, object> retrieveData)
		{
            var hardData = (List<object>)retrieveData[DATA_KEY];

            hardCurrencyItemData = new Dictionary<string, ShopItemData>(hardData.Count);

            products = new List<ProductItem>(hardData.Count); 
            for (int i = 0; i < hardData.Count; i++)
			{
				var item = (Dictionary<string,object>)hardData[i];

                //Process Dict
                ShopItemData myItem = new ShopItemData();

                myItem.ItemId           = item[ITEM_ID_KEY].ToString();

                myItem.currency         = ((string)item[ITEM_CURRENCY_KEY]).ToEnum<BBShopItemData.Currency>();

                myItem.ItemName         = (string)item[ITEM_NAME_KEY];

                myItem.ItemValue        = Mathf.CeilToInt(float.Parse(item[ITEM_VALUE_KEY].ToString()));

                myItem.ItemPrice        = item[ITEM_PRICE_KEY].ToString();

                myItem.equipmentType    = ((string)item[ITEM_EQUIPMENT_TYPE_KEY]).ToEnum<BBShopItemData.EquipmentType>();

                hardCurrencyItemData.Add(myItem.ItemId , myItem);

                ProductItem myProduct = new ProductItem();

                myProduct.Product = myItem.ItemName;

                myProduct.ProductIdAndroid = (string)item[ITEM_ANDROID_STORE_ID_KEY];

                myProduct.ProductIdIOS = (string)item[ITEM_IOS_STORE_ID_KEY];

                products.Add(myProduct);
            }

            //call MonoFact to initialize IAP Data
            Factory.Get<UnityIAP>().InitializeIAPData();
		}

		/// <summary>
		/// Rebuilds the soft-currency catalogue from scratch each call, unlike the inventory cache.
		/// Status comes from the inventory: with "7" in inventoryItemData, item 7 is Bought and
		/// item 8 Unlocked. The item named exactly "Bolang 143" is always Bought, whatever the
		/// inventory holds. Price and value must be whole numbers here, since int.Parse is used.
		/// </summary>
		void ProcessShopData (Dictionary<string,object> retrieveData)
		{
			var shopData = (List<object>)retrieveData[DATA_KEY];

            softCurrencyItemData = new Dictionary<string, BBShopItemData>(shopData.Count);

			for (int i = 0; i < shopData.Count; i++) 
			{
				var item = (Dictionary<string,object>)shopData[i];

                //PROCESS Dict
                BBShopItemData myItem = new BBShopItemData();

                myItem.itemID               = int.Parse(item[ITEM_ID_KEY].ToString());

                myItem.currency             = ((string)item[ITEM_CURRENCY_KEY]).ToEnum<BBShopItemData.Currency>();

                myItem.itemName             = (string)item[ITEM_NAME_KEY];

                myItem.itemDescription      = (string)item[ITEM_DESCRIPTION_KEY];

                myItem.itemPrice            = int.Parse(item[ITEM_PRICE_KEY].ToString());

                myItem.itemEquipmentType    = ((string)item[ITEM_EQUIPMENT_TYPE_KEY]).ToEnum<BBShopItemData.EquipmentType>();

                myItem.itemValue            = int.Parse(item[ITEM_VALUE_KEY].ToString());

                if(myItem.itemName != "Bolang 143")
                {
                    if (inventoryItemData != null)
                    {
                        myItem.status = (inventoryItemData.ContainsKey(myItem.itemID.ToString())) ? BBShopItemData.itemStatus.Bought : BBShopItemData.itemStatus.Unlocked;
                    }
                }
                else
                {
                    myItem.status = BBShopItemData.itemStatus.Bought;
                }

				softCurrencyItemData.Add (myItem.itemID.ToString() , myItem);
			}

			fsm.SendEvent (CONTINUE);
		}

        /// <summary>
        /// Bundled level list used when the server cannot be reached. Returns null when the
        /// resource is missing.
        /// </summary>
        Dictionary<string,object> CheckLocalLevelData()
        {
            if(Resources.Load<TextAsset>(RESOURCE_DEFAULT_LEVELDATA) !=  null)
            {
                var defaultJsonString = Resources.Load<TextAsset>(RESOURCE_DEFAULT_LEVELDATA).text;
                return Json.Deserialize(defaultJsonString) as Dictionary<string, object>;
            }

            return null;
        }

        /// <summary>
        /// Adds each level under its name with its numeric id and environment; level_difficulty is
        /// not read. The dictionary is cleared only on an override pass, so level names must not
        /// repeat across loads, as Dictionary.Add throws on a duplicate.
        /// </summary>
        void ProcessLevelData(Dictionary<string,object> retrieveData)
        {
            if (idleDone == true && myStatus == StatusUpdate.Overwrite)
            {
                levelDataDict.Clear();
            }

            var levelData = (List<object>)retrieveData[DATA_KEY];

            for(int i = 0; i < levelData.Count; i++)
            {
                var item = (Dictionary<string,object>)levelData[i];
                GameLevelData levelItem = new GameLevelData();
                levelItem.levelID = int.Parse(item[LEVEL_ID_KEY].ToString());
                levelItem.levelName = (string)item[LEVEL_NAME_KEY];
                levelItem.levelEnvironment = (string)item[LEVEL_ENVIRONMENT_KEY];

                levelDataDict.Add(levelItem.levelName , levelItem);
            }

            fsm.SendEvent(CONTINUE);
        }


        #region "Linking of UserDataHandler and PlayerData"
        /// <summary>
        /// Looks the holder up once and caches it; later calls return the cached instance even if
        /// Factory registers a new one.
        /// </summary>
        UserDataHandler ResolvedUserData()
        {
            if (userData == null)
			{
				userData = Factory.Get<UserDataHandler>();
            }

            return userData;
        }

        PlayerData ResolvedPlayerData()
        {
            if(playerData == null)
			{
				playerData = Factory.Get<PlayerData>();
			}
			return playerData;
        }
        #endregion

        #region "Internet Connectivity"
        /// <summary>
        /// Probes the GARROVIO_SERVER address, or a public site when it is unset. It does nothing
        /// while offlineMode is true, and with offlineDebug it reports no connection without
        /// asking. The callback only sets HasConnection and sends no FSM event, so the states that
        /// read the flag may run before it is answered.
        /// </summary>
        public void InternetConnection()
        {
            WWW request = new WWW(Environment.GetEnvironmentVariable("GARROVIO_SERVER") ?? "http://google.com");
            if(offlineMode == false)
            {

            if(offlineDebug == false)
            {

                StartCoroutine(
                    ProcessRequest(request, (WWW result) =>
                    {
                        if(result.error != null)
                        {
                            HasConnection = false;
                        }
                        else
                        {
                            HasConnection = true;
                        }
                    }
                    ));
            }
            else
            {
                HasConnection = false;
            }
        }
        }

        /// <summary>
        /// Shows the ConnectionLost popup once per session: isShown is set as soon as the popup
        /// load starts, so repeated calls while offline do nothing.
        /// </summary>
        public void CheckConnectionPrompt()
        {
            if (HasConnection == false && isShown == false)
            {
                Factory.Get<SessionData>().UpdatePopUp(Popup.Invalid);
                
                SystemRoot sys = S88Scene.GetScene<SystemRoot>(EScene.System);
                var loadPopCollection = sys.LoadAdditivePromise<PopUpCollectionRoot>(EScene.PopUpCollection);

                Promise.All(loadPopCollection).Then(_ =>
                {
                    S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Show(Popup.ConnectionLost);
                });

                isShown = true;
            }
        }
        #endregion

        /// <summary>
        /// Translates server field names into the keys PlayerData reads. The five stats become
        /// ints, and the other values are kept as strings (energy 5 becomes "5"). Data with fewer
        /// than two entries, or null, gives null.
        /// </summary>
        Dictionary<string,object> CompilePlayerData(Dictionary<string,object> p_data)
        {
            if (p_data != null && p_data.Count > 1)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();

                // Declaring stats without new is allowed only for a struct, and C# then requires
                // every field to be assigned before the value is used, so the five assignments
                // below cover all of CharacterData's fields.
                CharacterData stats;

                stats.Dribbling = int.Parse(p_data[PLAYER_DRIBBLING_KEY].ToString());
                stats.Shooting = int.Parse(p_data[PLAYER_SHOOTING_KEY].ToString());
                stats.Defense = int.Parse(p_data[PLAYER_DEFENSE_KEY].ToString());
                stats.Dunking = int.Parse(p_data[PLAYER_DUNKING_KEY].ToString());
                stats.movementSpeed = int.Parse(p_data[PLAYER_MOVEMENT_KEY].ToString());

                dict.Add(PLAYER_STATS_KEY, stats);                                  // stats
                dict.Add(ENERGY_KEY, p_data[PLAYER_ENERGY_KEY].ToString());         //energy
                dict.Add(MAX_ENERGY_KEY, p_data[PLAYER_MAX_ENERGY_KEY].ToString()); //max energy
                dict.Add(CASH_KEY, p_data[PLAYER_CASH_KEY].ToString());             // cash
                dict.Add(PEARLS_KEY, p_data[PLAYER_PEARL_KEY].ToString());          // pearl
                dict.Add(BALL_KEY, p_data[PLAYER_BALL_EQUIPPED_KEY].ToString());    //ball equipped
                return dict;
            }

            return null;
        }

        /// <summary>
        /// Copies the six progress fields under PlayerData's key names without converting them, so
        /// values keep MiniJSON's types (whole numbers as long). Any missing field throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, object> addLevelProgressionData(Dictionary<string, object> p_dict)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add(LEVEL_NAME, p_dict[LEVEL_NAME_KEY]);
            dict.Add(FIRST_PLAY, p_dict[FIRST_PLAY_KEY]);
            dict.Add(ACQUIRE_STAR, p_dict[STATUS_KEY]);
            dict.Add(TOTAL_WIN, p_dict[TOTAL_WIN_KEY]);
            dict.Add(TOTAL_LOSS, p_dict[TOTAL_LOSS_KEY]);
            dict.Add(TOTAL_MATCH, p_dict[TOTAL_MATCH_KEY]);

            return dict;
        }

        /// <summary>
        /// Clears PlayerData, user data, session and all caches, then restores every flag and field
        /// to its startup value, including OFFLINE_ID and the shop file path. FINISHED then returns
        /// the FSM to initialize, so the whole startup chain, probe included, runs again.
        /// </summary>
        void ResetAllGameData()
        {
            ResolvedPlayerData().ResetPlayerData();
            ResolvedUserData().ResetData();
            SessionData sessionData = Factory.Get<SessionData>();
            sessionData.SetUserLoginStatus(false);
            sessionData.ResetSessionData();
            ClearDictionary();

            myStatus = StatusUpdate.Normal;
            HasConnection = false;
            InternetConnectionTest = false;
            offlineMode = false;
            idleDone = false;
            OFFLINE_ID = -22143;
            shopItemId = 0;
            registeredID = 0;
            loginPage = false;
			SHOP_DATA_PATH = string.Empty;
			SHOP_DATA_PATH = string.Format(string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, FILE_FOLDER, FILE_NAME, FILE_FORMAT));

            fsm.SendEvent(FINISHED);
        }

        /// <summary>
        /// Calls Clear on each cache in turn; the shop dictionaries are filled only once their
        /// shops have loaded.
        /// </summary>
        void ClearDictionary()
        {
            softCurrencyItemData.Clear();
            hardCurrencyItemData.Clear();
            inventoryItemData.Clear();
            levelDataDict.Clear();
        }
    }
}
