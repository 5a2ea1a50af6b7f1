/*
 * Plain holder for one inventory entry; the defaults are the first ItemType and EquipmentType
 * values, an empty id and zero quantity.
 */
using UnityEngine;

public class PlayerInventory{

	public BBShopItemData.ItemType ITEM_TYPE = new BBShopItemData.ItemType();
	public string ITEM_ID = string.Empty;
	public int ITEM_QUANTITY = new int();
	public BBShopItemData.EquipmentType ITEM_EQUIPMENT_TYPE = new BBShopItemData.EquipmentType();

}
