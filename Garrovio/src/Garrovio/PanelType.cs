/*
 * The kinds of in-game UI panel: the heads-up display and the overlays.
 */
namespace Garrovio
{
    public enum PanelType
    {
        Hud,
        Overlay,
    }
}
