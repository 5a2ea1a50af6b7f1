/*
 * Drives the shop pop-up windows for a selected item. Awake registers this instance in Factory and
 * builds a BallType-to-icon lookup from the inspector array. ShowWindow reads the item's data and
 * either fills the purchase view or shows a status message. ConfirmPurchase forwards to the item
 * stored by the last ShowWindow call, so ShowWindow must run first.
 */
using System.Collections.Generic;
using Garrovio;
using Garneto;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindowManager : MonoBehaviour
{
    const string TRANSACTION_SUCCESS = "Transaction Success";
    const string TRANSACTION_INSUFFICIENT = "Insufficient Funds";
    const string TRANSACTION_LOCKED = "Item Locked";

    [SerializeField]
    private GameObject windowTransaction;
    [SerializeField]
    private GameObject windowPurchase;
    [SerializeField]
    private GameObject windowSuccess;
    [SerializeField]
    private BallItemIcon[] itemIcons;
    [SerializeField]
    private Image iconDisplay;
    [SerializeField]
    private Text labelPrice;
    [SerializeField]
    private Text itemName;
    [SerializeField]
    private GameObject[] currency;

    private GameObject selectedItem;

    private BBShopItemData myData;

    private Dictionary<BallType, BallItemIcon> itemIconDictionary;

    private void Awake()
    {
        Common.Utils.Factory.Register<ShopWindowManager>(this);
        itemIconDictionary = new Dictionary<BallType, BallItemIcon>();
        foreach (var iconItem in itemIcons)
        {
            // Dictionary.Add throws ArgumentException if two icons share a Type.
            itemIconDictionary.Add(iconItem.Type, iconItem);
        }
    }

    private void OnDestroy()
    {
        Common.Utils.Factory.Clean<ShopWindowManager>();
        itemIconDictionary.Clear();
    }
    /// <summary>
    /// Reflects the item from the most recent ShowWindow call.
    /// </summary>
    public BBShopItemData.Currency getItemCurrency
    {
        get { return myData.currency; }
    }
    public void ShowWindow(WindowType windowSelected, GameObject p_selectedItem)
    {
        myData = p_selectedItem.GetComponent<BBShopItem>().getItemData;

        if (windowSelected == WindowType.Transaction || windowSelected == WindowType.Purchase)
        {
            windowTransaction.SetActive(true);
            labelPrice.text = myData.itemPrice.ToString();
            itemName.text = myData.itemName.ToString();
            // The ball type comes from BallDataManager by item ID. A type with no icon entry
            // throws KeyNotFoundException.
            iconDisplay.sprite = itemIconDictionary[Common.Utils.Factory.Get<BallDataManager>().GetBallType(myData.itemID.ToString())].Icon;
            windowPurchase.SetActive(true);
            // currency[0] marks cash prices and currency[1] any other currency, so the array needs
            // at least two entries.
            if(myData.currency == BBShopItemData.Currency.cash)
            {
                currency[0].gameObject.SetActive(true);
                currency[1].gameObject.SetActive(false);
            }else
            {
                currency[1].gameObject.SetActive(true);
                currency[0].gameObject.SetActive(false);
            }
        }
        else
        {
            windowTransaction.SetActive(true);
            // Insufficient and Locked get their own messages. Every other type shows the success
            // text.
            itemName.text = windowSelected == WindowType.Insufficient ? TRANSACTION_INSUFFICIENT : windowSelected == WindowType.Locked ? TRANSACTION_LOCKED : TRANSACTION_SUCCESS;
            windowSuccess.SetActive(true);
            windowPurchase.SetActive(false);
        }

        selectedItem = p_selectedItem;
        // Enables the top bar's shop back action while a window is open.
        Common.Utils.Factory.Get<TopBarRoot>().SetShopBack(true);
    }

    /// <summary>
    /// Does nothing unless the transaction window is open. Otherwise it hides all three windows.
    /// </summary>
    public void Back()
    {
        if (windowTransaction.activeSelf)
        {
            windowTransaction.SetActive(false);
            windowSuccess.SetActive(false);
            windowPurchase.SetActive(false);
        }
    }

    public void ConfirmPurchase()
    {
        selectedItem.GetComponent<BBShopItem>().ProcessPurchase();
    }

    /// <summary>
    /// Pairs a ball type with its icon so the lookup can be set up in the inspector.
    /// </summary>
    [System.Serializable]
    public struct BallItemIcon
    {
        public BallType Type;
        public Sprite Icon;
    }
}
