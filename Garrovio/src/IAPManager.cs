/*
 * STAND-IN for the app store's billing service: there is no store here, so no purchase is ever
 * paid. It keeps the product catalogue UnityIAP gives it (GetProductsInfo) and answers every
 * purchase request "not paid", so nothing is granted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Common.Utils;

public class IAPManager
{
    #region Local Variables
    private readonly List<Product> products = new List<Product>();
    private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();
    #endregion

    /// <summary>
    /// Replaces the catalogue: one product a ProductItem, priced from the hard-currency item of the
    /// same name. The store's currency code is unknown here, hence "XXX" (ISO 4217: no currency).
    /// </summary>
    public void SetProducts(List<ProductItem> items, Dictionary<string, Garneto.ShopItemData> hardCurrencyItems)
    {
        products.Clear();
        storeIds.Clear();

        foreach (ProductItem item in items)
        {
            decimal price = 0m;
            Garneto.ShopItemData data;
            if (hardCurrencyItems != null && hardCurrencyItems.TryGetValue(item.Product, out data))
            {
                decimal.TryParse(data.ItemPrice, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out price);
            }

            products.Add(new Product(new ProductDefinition(item.Product), new ProductMetadata(price, "XXX")));
            storeIds[item.Product] = Platform.IsAndroid() ? item.ProductIdAndroid : item.ProductIdIOS;
        }

        Debug.LogFormat("[IAPManager] {0} products", products.Count);
    }

    public IEnumerable<Product> GetProductsInfo()
    {
        return products;
    }

    /// <summary>
    /// Asks for the product to be bought. The stand-in store never takes payment: the answer is
    /// always false (not paid).
    /// </summary>
    public void Purchase(string productId, Action<bool> onAnswered)
    {
        string storeId;
        storeIds.TryGetValue(productId, out storeId);
        Debug.LogFormat("[IAPManager] Purchase {0} (store id {1}): not paid, billing is a stand-in", productId, storeId);
        onAnswered(false);
    }
}
