/*
 * The entries of the settings screen.
 */
namespace Garrovio.UI
{
    public enum SettingsItemType
    {
        Bgm,
        Sfx,
        Alarm,
        Facebook,
        RestorePurchase,
    }
}
