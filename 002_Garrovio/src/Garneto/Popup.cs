/*
 * The pop-ups of PopUpCollectionRoot; each name is the scene it loads. None, the default, is no pop-up
 * pending; Invalid is what callers set before they show one themselves.
 */
namespace Garneto
{
    public enum Popup
    {
        None,
        Invalid,
        QuitWindow,
        RefillWindow,
        SecondWind,
        ConnectionLost,
        InternetBlocker,
        VersionBlocker,
    }
}
