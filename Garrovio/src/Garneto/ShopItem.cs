/*
 * One entry of the currency shop: shows its ShopItemData, and when pressed sends the ShopItem
 * button signal with itself as the button's data, so the open shop scene (PopupIAPScript) buys it.
 * Purchase asks the billing service (IAPManager) for the product; only a paid answer grants the
 * currency, through ON_STORE_ITEM_PURCHASE_SUCCESSFUL (PlayerData adds it).
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Signal;
using Common.Utils;

namespace Garneto
{
    public class ShopItem : MonoBehaviour
    {
        #region Serialized Variables
        [SerializeField] private ShopItemData itemData;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemValue;
        [SerializeField] private Text itemPrice;
        #endregion

        #region Properties
        public ShopItemData ItemData
        {
            get { return itemData; }
        }
        #endregion

        #region Public Functions
        public void UpdateData(ShopItemData data)
        {
            itemData = data;

            itemName.text = data.ItemName;
            itemValue.text = data.ItemValue.ToString();
            itemPrice.text = string.IsNullOrEmpty(data.ItemRealMoneyCost) ? data.ItemPrice : data.ItemRealMoneyCost;
        }

        /// <summary>
        /// The entry's button: the scene's ShopItem handler reads this entry under "ButtonData".
        /// </summary>
        public void OnClicked()
        {
            Signal signal = S88Signals.ON_CLICKED_BUTTON;
            signal.ClearParameters();
            signal.AddParameter("ButtonType", EButtonType.ShopItem);
            signal.AddParameter("ButtonData", this);
            signal.Dispatch();
        }

        public void Purchase()
        {
            Debug.LogFormat("[GARNETO] ShopItem::Purchase Item:{0}", itemData.ItemId);
            Factory.Get<IAPManager>().Purchase(itemData.ItemId, OnPurchaseAnswered);
        }
        #endregion

        #region Local Functions
        private void OnPurchaseAnswered(bool paid)
        {
            if (!paid)
            {
                Debug.LogFormat("[GARNETO] ShopItem::OnPurchaseAnswered Item:{0} not paid, nothing granted", itemData.ItemId);
                return;
            }

            Signal signal = S88Signals.ON_STORE_ITEM_PURCHASE_SUCCESSFUL;
            signal.ClearParameters();
            signal.AddParameter("itemCurrency", (int)itemData.currency);
            signal.AddParameter("itemValue", itemData.ItemValue);
            signal.Dispatch();
        }
        #endregion
    }
}
