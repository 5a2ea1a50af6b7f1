/*
 * Gets a finished request to the game's server (BarangayDataHandler.ProcessRequest).
 */
namespace Garneto
{
    public delegate void RequestHandler(UnityEngine.WWW request);
}
