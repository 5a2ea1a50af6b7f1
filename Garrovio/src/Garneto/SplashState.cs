/*
 * The states SplashRoot steps each image through.
 */
namespace Garneto
{
    public enum SplashState
    {
        HIDDEN,
        FADE_IN,
        STAY,
        FADE_OUT,
    }
}
