// Stand-in for the Google Mobile Ads plugin's in-app purchase interfaces: only the members the game
// uses (Garneto.MobileAdsHandler implements IInAppPurchaseHandler and calls FinishPurchase).
namespace GoogleMobileAds.Api
{
    /// <summary>The game's side of an in-app purchase started from an ad.</summary>
    public interface IInAppPurchaseHandler
    {
        /// <summary>Key used to verify purchases on Android; null when none is set.</summary>
        string AndroidPublicKey { get; }

        /// <summary>Called when a purchase has gone through; the handler finishes it.</summary>
        void OnInAppPurchaseFinished(IInAppPurchaseResult result);

        /// <summary>Whether the product with this SKU may be bought.</summary>
        bool IsValidPurchase(string sku);
    }

    /// <summary>A completed purchase handed to IInAppPurchaseHandler.OnInAppPurchaseFinished.</summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>Marks the purchase as handled by the game.</summary>
        void FinishPurchase();
    }
}
