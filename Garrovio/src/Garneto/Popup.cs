/*
 * The pop-ups of PopUpCollectionRoot; each name is the scene it loads. None, the default, is no pop-up
 * pending; Invalid, what callers set before they show one themselves, is the same: nothing to auto-show.
 */
namespace Garneto
{
    public enum Popup
    {
        None,
        Invalid = None,
        QuitWindow,
        RefillWindow,
        SecondWind,
        ConnectionLost,
        InternetBlocker,
        VersionBlocker,
    }
}
