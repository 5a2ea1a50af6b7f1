/*
 * One item of the shop's real-money (hard currency) catalogue: what the server lists (id, name,
 * how much currency it gives, its price and currency) and what the store adds for display (its
 * store id and the localized price text).
 */
using System;

namespace Garneto
{
    [Serializable]
    public class ShopItemData
    {
        /// <summary>
        /// The item's id; for a store product, the product's store-independent id.
        /// </summary>
        public string ItemId;
        public string ItemName;

        /// <summary>
        /// How much cash or pearls the item gives.
        /// </summary>
        public int ItemValue;

        public string ItemPrice;
        public int itemPriceValue;
        public BBShopItemData.Currency currency;
        public BBShopItemData.EquipmentType equipmentType;
        public string ItemStoreId;

        /// <summary>
        /// The store's price text: localized price and currency code.
        /// </summary>
        public string ItemRealMoneyCost;
    }
}
