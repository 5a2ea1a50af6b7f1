/*
 * The buttons a scene root handles: a pressed button sends S88Signals.ON_CLICKED_BUTTON with its type under
 * the "ButtonType" parameter, and S88Scene.AddButtonHandler picks the handler by that type.
 */
namespace Garneto
{
    public enum EButtonType
    {
        Play,
        Settings,
        Shop,
        Refresh,
        Back,
        Next,
        Home,
        Coins,
        Pearls,
        AddEnergy,
        Pause,
        Share,
        ShopItem,
        UnloadIAP,
        Score,
        Ads,
        Leaderboard,
        Upload,
        Edit,
    }
}
