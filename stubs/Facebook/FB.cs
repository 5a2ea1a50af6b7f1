// Stand-in for the Facebook SDK's FB class: only the members the game calls. No Facebook sign-in
// exists here, so nobody is ever logged in, and FeedShare only reports what it would have shared.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Always false: there is no sign-in.</summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>
        /// Writes one line to standard output describing the post, and shares nothing. The callback
        /// (the game passes null) is never invoked, as no share ever completes.
        /// </summary>
        public static void FeedShare(
            string toId,
            Uri link,
            string linkName,
            string linkCaption,
            string linkDescription,
            Uri picture,
            string mediaSource,
            Action<object> callback)
        {
            UnityEngine.Debug.LogFormat(
                "FB.FeedShare (not shared: no Facebook sign-in): to={0} link={1} name={2} caption={3} description={4} picture={5} mediaSource={6}",
                toId, link, linkName, linkCaption, linkDescription, picture, mediaSource);
        }
    }
}
