/*
 * The game's outside addresses: the link a shared post leads to, and the game's store page that
 * the update prompt opens. Placeholders: no real address is known here.
 */
namespace Garneto
{
    public static class Const
    {
        private const string REDIRECT_LINK = "https://example.com/redirect";
        private const string APP_LINK = "https://example.com/app";

        public static string getRedirectLink()
        {
            return REDIRECT_LINK;
        }

        public static string GetAppLink()
        {
            return APP_LINK;
        }
    }
}
