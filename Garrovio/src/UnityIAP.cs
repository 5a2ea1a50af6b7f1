/*
 * Hands the server's real-money products to the billing service once BarangayDataHandler has
 * read the hard-currency shop (InitializeIAPData). The billing service (IAPManager) is a stand-in
 * for the app store: it lists the products and never takes payment.
 */
using Common.Utils;
using Garneto;

public class UnityIAP
{
    public void InitializeIAPData()
    {
        BarangayDataHandler handler = Factory.Get<BarangayDataHandler>();
        Factory.Get<IAPManager>().SetProducts(handler.getProductItem, handler.getHardCurrencyItem);
    }
}
