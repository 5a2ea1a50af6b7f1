/*
 * The scenes of the game. Each value's name is the Unity scene's name (EScene.VisualNovel.ToString() is
 * loaded as "VisualNovel"), and the key a scene root registers under.
 */
namespace Garneto
{
    public enum EScene
    {
        System,
        Splash,
        Login,
        TitleScreen,
        MainMenu,
        LevelMapSelection,
        Topbar,
        Settings,
        Shop,
        PopupIAP,
        PopUpCollection,
        Preloader,
        VisualNovel,
        CharacterAction,
        BGCollection,
        Cinematic,
        GameKernel,
        Result,
        Home,
        Currency,
        Back,
    }
}
