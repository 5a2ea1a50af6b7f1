/*
 * The loading screen shown between scenes (Preloader).
 */
namespace Garrovio.Kernel
{
    public interface IPreloader
    {
    }
}
