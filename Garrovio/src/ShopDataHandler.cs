/*
 * Loads the ball shop catalogue, spawns a BBShopItem tile per item and writes status changes back
 * to disk. CheckShopData reads the JSON file saved under the persistent data folder when it
 * exists, and otherwise the default TextAsset in Resources. LoadData turns each item object into a
 * BBShopItemData stored in shopItems under its JSON key. Tiles are created in key order "Ball1",
 * "Ball2" and so on, and SaveItemDataChange finds an entry by "Ball" plus itemID, so keys and item
 * ids must follow that pattern. Saving rebuilds the whole catalogue under "BallShop" and
 * overwrites the file.
 */
using System.Collections.Generic;
using Common.Signal;
using UnityEngine;
using MiniJSON;
using System.IO;
using System;
using Common.Extensions;
using Common.Utils;
using Garneto;

public class ShopDataHandler : MonoBehaviour {

	const string ITEMID_KEY = "ItemID";
	const string ITEM_STATUS_KEY = "Status";
	const string ITEM_CURRENCY_KEY = "Currency";
	const string ITEM_PRICE_KEY = "ItemPrice";
	const string ITEM_NAME_KEY = "ItemName";
	const string ITEM_DESCRIPTION_KEY = "ItemDescription";
	const string ITEM_REQUIREMENT_KEY = "ItemRequirement";
	/// <summary>
	/// Top-level key under which the whole item table is written.
	/// </summary>
	const string BALL_SHOP_KEY = "BallShop";

	const string FILE_FOLDER = "ShopData";
	const string FILE_FORMAT = "json";
	const string FILE_NAME = "ShopDataFile";

	const string RESOURCE_DEFAULT = "Shop/ShopDataDefault";

	/// <summary>
	/// Filled in by ResolvePath on each save.
	/// </summary>
	string SHOP_DATA_PATH = string.Empty;

	[SerializeField] GameObject template;
	[SerializeField] Transform parentTab;

	/// <summary>
	/// Keyed by the item's JSON key, for example "Ball3".
	/// </summary>
	Dictionary<string, BBShopItemData> shopItems = new Dictionary<string, BBShopItemData>();

	// Use this for initialization
	void Awake () {
		Factory.Register<ShopDataHandler> (this);
	}

	void OnDestroy(){
		Factory.Clean<ShopDataHandler> ();
	}

   /// <summary>
   /// Only the two listed exception types are caught; if one occurs, items parsed before it stay in
   /// shopItems.
   /// </summary>
   void CheckShopData()
    {
        try
        {
            if (File.Exists(SHOP_DATA_PATH))
            {
                var shopData = File.ReadAllText(SHOP_DATA_PATH);
                LoadData(shopData);
            }

            else
            {
                LoadDefaultDataFile();
            }
        }

        catch (IndexOutOfRangeException)
        {
        }

        catch (DirectoryNotFoundException)
        {
        }
    }


    void LoadData(string shopData)
    {
        // Expected shape: an object of sections, each mapping item keys to item objects whose
        // numbers are stored as strings, hence the casts to string before int.Parse.
        Dictionary<string, object> shopDoc = (Dictionary<string, object>)Json.Deserialize(shopData);

        foreach (KeyValuePair<string, object> context in shopDoc)
        {
            Dictionary<string, object> shopContext = (Dictionary<string, object>)context.Value;

            foreach (KeyValuePair<string, object> d in shopContext)
            {
                String _type = d.Key;
                Dictionary<string, object> itemDoc = (Dictionary<string, object>)d.Value;
                BBShopItemData shopItem = new BBShopItemData();

				shopItem.itemID = int.Parse((string)itemDoc [ITEMID_KEY]);
                shopItem.status = (itemDoc[ITEM_STATUS_KEY].ToString()).ToEnum<BBShopItemData.itemStatus>();
				shopItem.currency = (itemDoc[ITEM_CURRENCY_KEY].ToString()).ToEnum<BBShopItemData.Currency>();
				shopItem.itemPrice = int.Parse((string)itemDoc[ITEM_PRICE_KEY]);
				shopItem.itemName = (string)itemDoc [ITEM_NAME_KEY];
				shopItem.itemDescription = (string)itemDoc [ITEM_DESCRIPTION_KEY];
				shopItem.itemRequirement = int.Parse((string)itemDoc[ITEM_REQUIREMENT_KEY]);
                // Add throws on a key that is already present, so loading the same data twice
                // fails on the first repeated key.
                shopItems.Add(_type, shopItem);


            }
		
			// Runs once per section, after that section's items are added; each run spawns tiles
			// for every item in shopItems so far.
			PopulateItem ();

        }
    }

	void PopulateItem(){
		// Keys are built from the loop index: with three items it looks up "Ball1", "Ball2" and
		// "Ball3", so a gap in the numbering throws KeyNotFoundException.
		for (int a = 0; a < shopItems.Count; a++) {
			GameObject myObj = Instantiate (template, this.transform.position, this.transform.rotation) as GameObject;
			myObj.transform.SetParent (parentTab);
			myObj.transform.localScale = Vector3.one;
			myObj.GetComponent<BBShopItem> ().SetItemData (shopItems [string.Format ("Ball{0}", a + 1)]);
		}

		// Tiles already have their data before this broadcast, so each one draws itself on
		// receipt.
		S88Signals.ON_UPDATE_DISPLAY.ClearParameters ();
		S88Signals.ON_UPDATE_DISPLAY.Dispatch ();

	}

    void LoadDefaultDataFile()
    {
        try
        {
			// Resources.Load returns null when the asset is missing, and then nothing loads.
			if (Resources.Load<TextAsset> (RESOURCE_DEFAULT)) {
				string shopData = Resources.Load<TextAsset> (RESOURCE_DEFAULT).text;
				LoadData (shopData);
			}
        }

        catch (IndexOutOfRangeException)
        {
        }

        catch (DirectoryNotFoundException)
        {
        }
    }

	public void SaveItemDataChange(BBShopItemData p_data){
		// Only status is copied into the stored entry; an item with itemID 3 updates key "Ball3".
		shopItems [string.Format ("Ball{0}", p_data.itemID)].status = p_data.status;
		SaveToJSON ();
	}

	void SaveToJSON(){
		Dictionary<string, object> data = new Dictionary<string, object>();

		data.Add (BALL_SHOP_KEY, DictionaryToObject (shopItems));
		SavePlayerData(data);

	}

	void SavePlayerData(Dictionary<string, object> p_data){
		ResolvePath ();
		CreateFolder ();

		var jsonData = Json.Serialize(p_data);

		SaveData (jsonData, SHOP_DATA_PATH);
	}

	void ResolvePath(){
		// Gives persistentDataPath/ShopData/ShopDataFile.json.
		SHOP_DATA_PATH = string.Format (string.Format ("{0}/{1}/{2}.{3}", Application.persistentDataPath, FILE_FOLDER, FILE_NAME, FILE_FORMAT));
	}

	void CreateFolder(){
		string folderPath = string.Format ("{0}/{1}/", Application.persistentDataPath, FILE_FOLDER);

		// Creates the folder on the first save so StreamWriter can open the file.
		if (!Directory.Exists (folderPath)) {
			Directory.CreateDirectory (folderPath);
		}

	}

	public static void SaveData(string jsonData, string path)
	{
		// StreamWriter overwrites any existing file, and using closes it even when writing throws.
		using (var streamWriter = new StreamWriter(path))
		{
			streamWriter.WriteLine(jsonData);
		}
	}

	Dictionary<string, object> DictionaryToObject(Dictionary<string, BBShopItemData> p_dict){

		Dictionary<string, object> data = new Dictionary<string, object> ();

		foreach (KeyValuePair<string, BBShopItemData> d in p_dict) {
			string myKey = d.Key;
			BBShopItemData myItemData = d.Value;

			Dictionary<string, object> item = new Dictionary<string, object> ();
			// Numbers are written as strings so that LoadData's string casts and int.Parse can
			// read them back.
			item.Add (ITEMID_KEY, myItemData.itemID.ToString());
			item.Add (ITEM_STATUS_KEY, myItemData.status);
			item.Add (ITEM_CURRENCY_KEY, myItemData.currency);
			item.Add (ITEM_PRICE_KEY, myItemData.itemPrice.ToString());
			item.Add (ITEM_NAME_KEY, myItemData.itemName);
			item.Add (ITEM_DESCRIPTION_KEY, myItemData.itemDescription);
			item.Add (ITEM_REQUIREMENT_KEY, myItemData.itemRequirement.ToString());

			data.Add (myKey, item);
		}

		return data;
	}


}
