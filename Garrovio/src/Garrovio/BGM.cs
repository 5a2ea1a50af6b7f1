/*
 * The game's music tracks, played through AudioPlayer; cut-scene data names them (BGM = "LevelMap").
 */
namespace Garrovio
{
    public enum BGM
    {
        MainTheme001,
        LevelMap,
        Dribbling,
        Shooting,
        Blocking,
        Dunking,
        OneOnOne,
    }
}
