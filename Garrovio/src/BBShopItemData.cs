/*
 * Serializable record of one shop item, together with the enums the shop uses for status,
 * currency, item type and equipment slot, and a ToDictionary that maps the fields to string keys.
 */
using UnityEngine;
using System.Collections.Generic;
using Garrovio;

[System.Serializable]
public class BBShopItemData {

	public int itemID;
	public itemStatus status;
	public Currency currency;
	public int itemPrice;
	public string itemName;
	public string itemDescription;
	public int itemRequirement;
	public int itemValue;
	public EquipmentType itemEquipmentType;

	/// <summary>
	/// These key strings match those in ShopDataHandler, which writes and parses the saved shop
	/// file.
	/// </summary>
	private const string ITEMID_KEY = "ItemID";
	private const string ITEM_STATUS_KEY = "Status";
	private const string ITEM_CURRENCY_KEY = "Currency";
	private const string ITEM_PRICE_KEY = "ItemPrice";
	private const string ITEM_NAME_KEY = "ItemName";
	private const string ITEM_DESCRIPTION_KEY = "ItemDescription";
	private const string ITEM_REQUIREMENT_KEY = "ItemRequirement";
	private const string ITEM_VALUE_KEY = "ItemValue";

	public enum itemStatus{
		Locked,
		Unlocked,
		Bought
	}

	public enum Currency{
		cash,
		pearls
	}

	public enum ItemType{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum EquipmentType{
		Ball,
		Jersey,
		Shoes,
		None
	}
		
	/// <summary>
	/// Includes every field except itemEquipmentType; status and currency go in as enum values and
	/// the numbers as ints.
	/// </summary>
	public Dictionary<string, object> ToDictionary()
	{
		var results = new Dictionary<string, object> ();
		results.Add (ITEMID_KEY, itemID);
		results.Add (ITEM_STATUS_KEY, status);
		results.Add (ITEM_CURRENCY_KEY, currency);
		results.Add (ITEM_PRICE_KEY, itemPrice);
		results.Add (ITEM_NAME_KEY, itemName);
		results.Add (ITEM_DESCRIPTION_KEY, itemDescription);
		results.Add (ITEM_REQUIREMENT_KEY, itemRequirement);
		results.Add (ITEM_VALUE_KEY, itemValue);

		return results;
	}


}
