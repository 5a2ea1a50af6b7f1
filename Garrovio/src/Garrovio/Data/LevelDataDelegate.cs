/*
 * Changes a level's saved progress (PlayerData.UpdateProgress).
 */
namespace Garrovio.Data
{
    public delegate void LevelDataDelegate(Garneto.LevelProgressionData data);
}
