/*
 * Builds the shop item list from the soft-currency item dictionary held by BarangayDataHandler and
 * persists which items are bought as encrypted JSON. Awake registers this instance in Factory and
 * starts waitSetup, which retries each frame until both BallShopPreview and the dictionary are
 * available, then saves and populates. Ball items become BBShopItem entries under parentTab, and
 * items with no equipment type become ShopItem cash entries under cashParent. Every save resolves
 * the path, creates the folder, serializes with MiniJSON and writes the file one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ShopDataRetriever : MonoBehaviour {
    #region Variables
    [SerializeField]
    private GameObject template;
    [SerializeField]
    private GameObject cashTemplate;

    [SerializeField]
    private Transform cashParent;
    [SerializeField]
    private Transform parentTab;

    /// <summary>
    /// Keyed by the item ID as a string, which SaveItemDataChange relies on.
    /// </summary>
    private Dictionary<string, BBShopItemData> softShopItems;
    #endregion

    #region Save/Load Constants

    const string FILE_FOLDER = "ShopData";
    const string FILE_FORMAT = "json";
    const string FILE_NAME = "ShopDataFile";
    const string RESOURCE_DEFAULT = "Shop/ShopDataDefault";

    const string ITEM_ID_KEY = "item_id";
    const string ITEM_TYPE_KEY = "item_type";
    const string ITEM_STORE_ID_KEY = "store_id";
    const string ITEM_CURRENCY_KEY = "currency";
    const string ITEM_NAME_KEY = "item_name";
    const string ITEM_DESCRIPTION_KEY = "item_description";
    const string ITEM_EQUIPMENT_TYPE_KEY = "equipment_type";
    const string ITEM_PRICE_KEY = "item_price";
    const string ITEM_VALUE_KEY = "item_value";
    const string ITEM_IMAGE = "item_image";
    const string ITEM_QUANTITY = "quantity";
    const string ITEM_IOS_STORE_ID_KEY = "item_android_id";
    const string ITEM_ANDROID_STORE_ID_KEY = "item_ios_id";

    public const string DATA_KEY = "data";

    /// <summary>
    /// Filled in by ResolvePath before each save.
    /// </summary>
    string SHOP_DATA_PATH = string.Empty;

    #endregion
    #region Core Unity Hooks and Override Functions

   

    private void Awake()
    {
        softShopItems = Common.Utils.Factory.Get<Garneto.BarangayDataHandler>().getSoftCurrencyItem;
        Common.Utils.Factory.Register<ShopDataRetriever>(this);
        StartCoroutine(waitSetup());
    }

    private void OnDestroy()
    {
        Common.Utils.Factory.Clean<ShopDataRetriever>();
    }

    /// <summary>
    /// Waits one frame and re-reads the dictionary. If either dependency is still missing, it
    /// starts a new copy of itself, so it retries once per frame with no limit.
    /// </summary>
    IEnumerator waitSetup()
    {
        yield return null;
        softShopItems = Common.Utils.Factory.Get<Garneto.BarangayDataHandler>().getSoftCurrencyItem;
        if (Common.Utils.Factory.Has<BallShopPreview>() && softShopItems != null)
        {
            SaveToJSON();
            PopulateItem();
        }
        else
        {
            StartCoroutine(waitSetup());
        }
    }

    /// <summary>
    /// Only ever incremented, once per ball item created.
    /// </summary>
    int itemCount;
    /// <summary>
    /// Items whose equipment type is neither Ball nor None are skipped. After instancing, the ball
    /// preview sets its index and ON_UPDATE_DISPLAY is dispatched with cleared parameters.
    /// </summary>
    private void PopulateItem()
    {
        foreach (var item in softShopItems)
        {
            if (item.Value.itemEquipmentType == BBShopItemData.EquipmentType.Ball)
            {
                var instance = Instantiate(template, transform.position, transform.rotation) as GameObject;
                instance.transform.SetParent(parentTab);
                // SetParent keeps world position and scale by default, so the local scale is reset
                // to match the template's intended size under the tab.
                instance.transform.localScale = Vector3.one;
                BBShopItemData myitem = item.Value;
                instance.GetComponent<BBShopItem>().SetItemData(myitem);
                itemCount++;
            }
            else if (item.Value.itemEquipmentType == BBShopItemData.EquipmentType.None)
            {

                var instance = Instantiate(cashTemplate, transform.position, transform.rotation) as GameObject;
                instance.transform.SetParent(cashParent);
                instance.transform.localScale = Vector3.one;
                Garneto.ShopItemData itemData = setCashData(item.Value);
                instance.GetComponent<Garneto.ShopItem>().UpdateData(itemData);
            }
        }
        Common.Utils.Factory.Get<BallShopPreview>().SetBallIndex();
        Common.Signal.Signal signal = Garneto.S88Signals.ON_UPDATE_DISPLAY;
        signal.ClearParameters();
        signal.Dispatch();
    }

    /// <summary>
    /// Keeps the price twice: as a display string and as its numeric value.
    /// </summary>
    Garneto.ShopItemData setCashData(BBShopItemData p_data)
    {
        Garneto.ShopItemData p_item = new Garneto.ShopItemData();
        p_item.ItemId = p_data.itemID.ToString();
        p_item.ItemName = p_data.itemName;
        p_item.ItemValue = p_data.itemValue;
        p_item.ItemPrice = p_data.itemPrice.ToString();
        p_item.itemPriceValue = p_data.itemPrice;
        return p_item;
    }

    /// <summary>
    /// Only the status is copied, and the whole bought list is rewritten. An ID that is not in the
    /// dictionary throws KeyNotFoundException.
    /// </summary>
    public void SaveItemDataChange(BBShopItemData p_data)
    {
        softShopItems[p_data.itemID.ToString()].status = p_data.status;

        SaveToJSON();
    }

    #endregion

    #region Save/Load Methods
    private void SaveToJSON()
    {
        Dictionary<string, object> playerData = new Dictionary<string, object>();

        // The bought-item list is wrapped under the "data" key.
        playerData.Add(DATA_KEY, DictionaryToObject(softShopItems));
        SavePlayerData(playerData);
    }


    private void SavePlayerData(Dictionary<string, object> p_data)
    {
        ResolvePath();
        CreateFolder();

        string jsonString = MiniJSON.Json.Serialize(p_data);

        // The JSON text is fixed now and written a second later, so each scheduled save writes its
        // own snapshot.
        StartCoroutine(StartSaving(jsonString, SHOP_DATA_PATH));
    }

    private void ResolvePath()
    {
        SHOP_DATA_PATH = string.Format(string.Format("{0}/{1}/{2}.{3}", 
            Application.persistentDataPath, FILE_FOLDER, FILE_NAME, FILE_FORMAT));
    }

    private void CreateFolder()
    {
        string folderPath = string.Format("{0}/{1}/", Application.persistentDataPath, FILE_FOLDER);

        if (!System.IO.Directory.Exists(folderPath))
        {
            System.IO.Directory.CreateDirectory(folderPath);
        }
    }

    /// <summary>
    /// Encrypts the JSON and writes it as one line. StreamWriter replaces any existing file at the
    /// path.
    /// </summary>
    public static void SaveData(string jsonData, string path)
    {
        string encryptedJson = Garrovio.Formatter.EncryptData(jsonData);

        using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(path))
        {
            outputFile.WriteLine(encryptedJson);
        }
    }


    /// <summary>
    /// Static, so it must be run through a MonoBehaviour's StartCoroutine.
    /// </summary>
    public static IEnumerator StartSaving(string p_data, string p_path)
    {
        yield return new WaitForSeconds(1.0f);

        SaveData(p_data, p_path);
    }
    #endregion

    #region Utility Methods

    /// <summary>
    /// Only Bought items are kept, each as an id/name map. For example, three items with one bought
    /// give a list of one entry.
    /// </summary>
    List<Dictionary<string, object>> DictionaryToObject(Dictionary<string, BBShopItemData> p_dict)
    {
        List<Dictionary<string, object>> temp = new List<Dictionary<string, object>>();
        foreach (var item in p_dict)
        {
            string key = item.Key;
            BBShopItemData value = item.Value;

            Dictionary<string, object> itemData = new Dictionary<string, object>();

            if (value.status == BBShopItemData.itemStatus.Bought)
            {
                itemData.Add(ITEM_ID_KEY, value.itemID.ToString());
                itemData.Add(ITEM_NAME_KEY, value.itemName);

                temp.Add(itemData);
            }
        }

        return temp;
    }
    #endregion
}
