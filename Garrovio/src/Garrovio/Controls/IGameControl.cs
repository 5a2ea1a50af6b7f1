/*
 * A module's controls (GameControls and the dribbling, shooting, dunking and blocking ones).
 */
namespace Garrovio.Controls
{
    public interface IGameControl
    {
    }
}
