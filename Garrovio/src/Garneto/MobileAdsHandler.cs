/*
 * Handles in-app purchases by finishing every result it receives and accepting only SKUs from a
 * fixed list; no Android public key is supplied.
 */
namespace Garneto
{
    using GoogleMobileAds.Api;
    using UnityEngine;

    public class MobileAdsHandler : IInAppPurchaseHandler
    {
        private readonly string[] validSkus = {
            "android.test.purchased",
        };

        public string AndroidPublicKey
        {
            get
            {
                return null;
            }
        }

        public void OnInAppPurchaseFinished(IInAppPurchaseResult result)
        {
            result.FinishPurchase();
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so a null or unlisted SKU returns false.
        /// </summary>
        public bool IsValidPurchase(string sku)
        {
            foreach (string s in validSkus)
            {
                if (sku == s) return true;
            }

            return false;
        }
    }
}
