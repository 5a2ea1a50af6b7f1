/*
 * Called when the preloader is done (Preloader.OnPreloaderCompleted, which calls nothing yet).
 */
namespace Garrovio.Kernel
{
    public delegate void OnLoadHandler();
}
