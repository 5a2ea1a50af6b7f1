/*
 * The signals the scenes and the system send one another (navigation, buttons, login, shop, cut scenes).
 */
using Common.Signal;

namespace Garneto
{
    /// <summary>
    /// Each signal is one shared static instance, so its parameters are whatever the last sender
    /// set. Senders such as ShopItem and SystemRoot call ClearParameters, then AddParameter, then
    /// Dispatch, so a listener should read the parameters during its own call.
    /// </summary>
    public static class S88Signals
    {
        /// <summary>
        /// SystemRoot answers this with ON_FACEBOOK_LOGIN_SUCCESSFUL or ON_FACEBOOK_LOGIN_FAILED,
        /// chosen by the SDK's current logged-in state. Neither answer carries parameters.
        /// </summary>
        public static readonly Signal FACEBOOK_LOGIN_REQUESTED = new Signal("FACEBOOK_LOGIN_REQUESTED");
        /// <summary>
        /// Every S88Scene root listens to this from Awake until OnDestroy. A root runs a handler
        /// only while it is active and enabled, and only for the EButtonType under "ButtonType", so
        /// one press can reach several roots. ShopItem also adds itself under "ButtonData".
        /// </summary>
        public static readonly Signal ON_CLICKED_BUTTON = new Signal("ON_CLICKED_BUTTON");
        public static readonly Signal ON_CLICK_PREVIEW = new Signal("ON_CLICK_PREVIEW");
        public static readonly Signal ON_CLOSE_POPUP_SETTINGS = new Signal("ON_CLOSE_POPUP_SETTINGS");
        public static readonly Signal ON_EXIT_CINEMATIC = new Signal("ON_EXIT_CINEMATIC");
        public static readonly Signal ON_EXIT_RESULT = new Signal("ON_EXIT_RESULT");
        public static readonly Signal ON_EXIT_SETTINGS = new Signal("ON_EXIT_SETTINGS");
        public static readonly Signal ON_EXIT_SHOP = new Signal("ON_EXIT_SHOP");
        public static readonly Signal ON_FACEBOOK_LOGIN_FAILED = new Signal("ON_FACEBOOK_LOGIN_FAILED");
        public static readonly Signal ON_FACEBOOK_LOGIN_SUCCESSFUL = new Signal("ON_FACEBOOK_LOGIN_SUCCESSFUL");
        public static readonly Signal ON_LOAD_LEVEL_FROM_CUT_SCENE = new Signal("ON_LOAD_LEVEL_FROM_CUT_SCENE");
        /// <summary>
        /// SystemRoot handles this the same way as ON_SHOW_POST_CUT_SCENE: both show the
        /// VisualNovel scene.
        /// </summary>
        public static readonly Signal ON_LOAD_LEVEL_FROM_LEVEL_SELECTION = new Signal("ON_LOAD_LEVEL_FROM_LEVEL_SELECTION");
        public static readonly Signal ON_LOAD_MAIN_MENU_FROM_LEVEL_SELECTION = new Signal("ON_LOAD_MAIN_MENU_FROM_LEVEL_SELECTION");
        public static readonly Signal ON_LOGIN_PROCESS = new Signal("ON_LOGIN_PROCESS");
        /// <summary>
        /// SystemRoot answers this, ON_EXIT_RESULT and UNLOAD_LEVEL the same way, by showing
        /// LevelMapSelection.
        /// </summary>
        public static readonly Signal ON_MAIN_MENU_DONE = new Signal("ON_MAIN_MENU_DONE");
        public static readonly Signal ON_OPEN_SETTINGS = new Signal("ON_OPEN_SETTINGS");
        public static readonly Signal ON_OPEN_SHOP = new Signal("ON_OPEN_SHOP");
        public static readonly Signal ON_POPUP_SHOP_IAP = new Signal("ON_POPUP_SHOP_IAP");
        public static readonly Signal ON_SHOW_POST_CUT_SCENE = new Signal("ON_SHOW_POST_CUT_SCENE");
        public static readonly Signal ON_SHOW_RESULT_FROM_CUT_SCENE = new Signal("ON_SHOW_RESULT_FROM_CUT_SCENE");
        public static readonly Signal ON_SHOW_UNITY_ADS = new Signal("ON_SHOW_UNITY_ADS");
        public static readonly Signal ON_SPLASH_DONE = new Signal("ON_SPLASH_DONE");
        public static readonly Signal ON_START_PRELOAD = new Signal("ON_START_PRELOAD");
        /// <summary>
        /// Carries "itemCurrency" (the currency cast to int) and "itemValue" (the amount). ShopItem
        /// dispatches it only after a paid answer.
        /// </summary>
        public static readonly Signal ON_STORE_ITEM_PURCHASE_SUCCESSFUL = new Signal("ON_STORE_ITEM_PURCHASE_SUCCESSFUL");
        public static readonly Signal ON_UPDATE_CUT_SCENE = new Signal("ON_UPDATE_CUT_SCENE");
        public static readonly Signal ON_UPDATE_DISPLAY = new Signal("ON_UPDATE_DISPLAY");
        /// <summary>
        /// Handled like ON_LOAD_LEVEL_FROM_CUT_SCENE: the loading screen comes up, then GameKernel
        /// is shown through Show.
        /// </summary>
        public static readonly Signal RETRY_GAME = new Signal("RETRY_GAME");
        public static readonly Signal UNLOAD_LEVEL = new Signal("UNLOAD_LEVEL");
    }
}
