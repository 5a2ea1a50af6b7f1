// Stand-in for the Unity Ads package (UnityEngine.Advertisements): only the members the game calls.
// No ad service exists here, so no ad is ever showing.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>Always false: no ad ever shows.</summary>
        public static bool isShowing
        {
            get { return false; }
        }
    }
}
