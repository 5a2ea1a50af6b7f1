/*
 * The loading screens; each name is the scene the Preloader shows.
 */
namespace Garrovio.Kernel
{
    public enum LoadingImages
    {
        Loading001,
        Loading002,
        Loading003,
        Loading004,
    }
}
