/*
 * Drives one ball shop entry: it holds a BBShopItemData, redraws its tile whenever
 * ON_UPDATE_DISPLAY fires, and routes a tap to the locked, purchase, insufficient-funds or equip
 * flow based on the item's status and the player's balance. Every tile listens to the same two
 * signals while enabled. A purchase or equip on one tile dispatches ON_UPDATE_DISPLAY, so all
 * tiles recompute their price colours, "In Use"/"Equip" labels and highlights. Player balances,
 * the equipped ball and the previewed ball live in objects fetched from Factory, so those must be
 * registered before the tile reacts. A completed purchase sets the status to Bought, charges the
 * matching currency, equips and previews the ball, and saves.
 */
using Garrovio;
using Garrovio.Data;
using Common.Extensions;
using Common.Query;
using Common.Signal;
using Common.Utils;
using Common.MVC;
using Garneto;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BBShopItem : MonoBehaviour
{
	/// <summary>
	/// Data is injected by SetItemData after instantiation; until then itemID stays 0 and
	/// UpdateDisplay leaves the tile untouched.
	/// </summary>
	[SerializeField] BBShopItemData itemData;
	[SerializeField] Image itemIcon;
	[SerializeField] Text itemName;
	[SerializeField] Text itemPrice;
	/// <summary>
	/// Index 0 is the cash icon and index 1 the pearls icon, matching the currency checks below.
	/// </summary>
	[SerializeField] GameObject[] itemCurrency;
	[SerializeField] List<itemIcon> iconList;
	/// <summary>
	/// Index 0 is the for-sale view and index 1 the owned view.
	/// </summary>
	[SerializeField] GameObject[] itemDisplay;
	/// <summary>
	/// Index 0 is used for affordable and owned items, index 1 for items the player cannot afford.
	/// </summary>
	[SerializeField] Sprite[] buttonSprite;
	[SerializeField] GameObject highLight;

	[SerializeField] Text itemStatus;
	[SerializeField] Image button;

	/// <summary>
	/// Listeners are added here and removed in OnDisable, so inactive tiles ignore refresh and
	/// preview broadcasts.
	/// </summary>
	void OnEnable(){
		S88Signals.ON_UPDATE_DISPLAY.AddListener (UpdateDisplay);
		S88Signals.ON_CLICK_PREVIEW.AddListener (highlightItem);
	}

	void OnDisable(){
		S88Signals.ON_UPDATE_DISPLAY.RemoveListener (UpdateDisplay);
		S88Signals.ON_CLICK_PREVIEW.RemoveListener (highlightItem);
	}
		

	public BBShopItemData getItemData {
		get { return itemData; }
	}

	public void SetItemData(BBShopItemData p_data){
		itemData = p_data;
	}

	bool isEquipped {

		get {
			// True when the ball type derived from itemID (converted to a string) matches the
			// player's equipped ball.
			return Factory.Get<PlayerData> ().BallEquipped == Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()) ? true : false;
		}
	}

	bool canAfford {
		get{ 
			// Reads the pearls or cash balance according to the item's currency and returns false
			// only when it is below the price; for a 500 pearl item, 499 pearls gives false and
			// 500 gives true.
			return (itemData.currency == BBShopItemData.Currency.pearls ? Factory.Get<PlayerData> ().pearls.Value : Factory.Get<PlayerData> ().cash.Value) < itemData.itemPrice ? false : true;
		}
	}

	void UpdateDisplay(ISignalParameters param) {
		// itemID 0 marks a tile with no data yet, so nothing is drawn. Locked items only get name,
		// price, highlight and icon, because neither status branch below runs for them.
		if (itemData.itemID != 0) {
			itemName.text = itemData.itemName;
			itemPrice.text = itemData.itemPrice.ToString ();

			// The highlight follows the ball currently shown in BallShopPreview, not the equipped
			// one.
			highLight.SetActive (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()) == Factory.Get<BallShopPreview> ().CurrentBall ? true : false);

			if (itemData.status == BBShopItemData.itemStatus.Unlocked) {
				itemDisplay [1].SetActive (false);
				itemDisplay [0].SetActive (true);

				if (canAfford) {
					button.sprite = buttonSprite [0];
					button.color = Color.white;
					itemPrice.color = Color.white;

					// Tints whichever currency icon is already active; the icon for this item's
					// currency is switched on only afterwards, at the end of the Unlocked branch.
					if (itemCurrency [0].activeSelf) {
						itemCurrency [0].GetComponent<Image> ().color = Color.white;
					} else {
						itemCurrency [1].GetComponent<Image> ().color = Color.white;
					}

					((Component)button).gameObject.GetComponent<UnityEngine.UI.Button> ().interactable = true;
				} else {
					button.sprite = buttonSprite [1];
					button.color = Color.gray;
					itemPrice.color = Color.gray;

					if (itemCurrency [0].activeSelf) {
						itemCurrency [0].GetComponent<Image> ().color = Color.gray;
					} else {
						itemCurrency [1].GetComponent<Image> ().color = Color.gray;
					}

					((Component)button).gameObject.GetComponent<UnityEngine.UI.Button> ().interactable = false;
				}

				if (itemData.currency == BBShopItemData.Currency.cash) {
					itemCurrency [0].SetActive (true);
				} else {
					itemCurrency [1].SetActive (true);
				}

			} else if (itemData.status == BBShopItemData.itemStatus.Bought) {
				itemDisplay [1].SetActive (true);
				itemDisplay [0].SetActive (false);

				button.sprite = buttonSprite [0];

				// The equipped ball gets a disabled grey "In Use" button; other owned balls can be
				// equipped.
				if (isEquipped) {
					((Component)button).gameObject.GetComponent<UnityEngine.UI.Button> ().interactable = false;
					button.color = Color.gray;
					itemStatus.text = "In Use";
				} else {
					((Component)button).gameObject.GetComponent<UnityEngine.UI.Button> ().interactable = true;
					button.color = Color.white;
					itemStatus.text = "Equip";
				}
			}
				
			// An entry whose itemName equals the data's itemName must exist in iconList, otherwise
			// Find returns null and reading Icon throws.
			this.itemIcon.sprite = iconList.Find((itemIcon _name) => _name.itemName == itemData.itemName).Icon;
		}
	}
		

	/// <summary>
	/// Repeats the canAfford comparison (price at or below balance) to choose between the Purchase
	/// and Insufficient windows, passing this tile's GameObject along.
	/// </summary>
	void CheckTransaction(){
		if (itemData.currency == BBShopItemData.Currency.pearls) {
			if (itemData.itemPrice <= Factory.Get<PlayerData> ().pearls.Value) {
				Factory.Get<ShopWindowManager> ().ShowWindow (WindowType.Purchase, this.gameObject);
			} else {
				Factory.Get<ShopWindowManager> ().ShowWindow (WindowType.Insufficient, this.gameObject);
			}
		} else {
			if (itemData.itemPrice <= Factory.Get<PlayerData> ().cash.Value) {
				Factory.Get<ShopWindowManager> ().ShowWindow (WindowType.Purchase, this.gameObject);
			} else {
				Factory.Get<ShopWindowManager> ().ShowWindow (WindowType.Insufficient, this.gameObject);
			}
		}
	}

	void CheckEquipped(){
		// Does nothing if this ball is already equipped. Otherwise it previews and equips the
		// ball, signals the player update, then broadcasts so every tile relabels its button.
		if (Factory.Get<PlayerData> ().BallEquipped != Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ())) {
			Factory.Get<BallShopPreview> ().BallPreview (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()));
			Factory.Get<PlayerData> ().SetBallType (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()));
			Factory.Get<BarangayDataHandler> ().SignalUpdatePlayerUpdate ();
			S88Signals.ON_UPDATE_DISPLAY.ClearParameters ();
			S88Signals.ON_UPDATE_DISPLAY.Dispatch ();
		}
	}

	/// <summary>
	/// Entry point for the tile's button: Locked shows the locked window, Unlocked checks funds,
	/// and Bought falls through to equipping.
	/// </summary>
	public void Purchase(){
		if (itemData.status == BBShopItemData.itemStatus.Locked) {
			Factory.Get<ShopWindowManager>().ShowWindow(WindowType.Locked, this.gameObject);
		} else if (itemData.status == BBShopItemData.itemStatus.Unlocked) {
			CheckTransaction ();
		} else {
			CheckEquipped ();
		}
			
	}

	void highlightItem(ISignalParameters param){
		highLight.SetActive (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()) == Factory.Get<BallShopPreview> ().CurrentBall ? true : false);
	}

	/// <summary>
	/// A locked item shows the locked window and leaves the preview unchanged. The preview signal
	/// is still dispatched, so all highlights are recomputed against the current preview.
	/// </summary>
	public void PreviewItem(){
		if (itemData.status == BBShopItemData.itemStatus.Locked) {
			Factory.Get<ShopWindowManager>().ShowWindow(WindowType.Locked, this.gameObject);
		} else {
			Factory.Get<BallShopPreview> ().BallPreview (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()));
		}

		S88Signals.ON_CLICK_PREVIEW.ClearParameters ();
		S88Signals.ON_CLICK_PREVIEW.Dispatch ();
	}

	public void ProcessPurchase(){

		// Status is set before saving and before the display broadcast, so both see the item as
		// owned and it renders in the owned view.
		itemData.status = BBShopItemData.itemStatus.Bought;

		if (itemData.currency == BBShopItemData.Currency.cash) {
			Factory.Get<PlayerData> ().DeductCash (itemData.itemPrice);
		} else {
			Factory.Get<PlayerData> ().DeductPearls (itemData.itemPrice);
		}

		Factory.Get<PlayerData> ().SetBallType (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()));
		Factory.Get<BallShopPreview> ().BallPreview (Factory.Get<BallDataManager> ().GetBallType (itemData.itemID.ToString ()));
		// Saves the changed status through ShopDataRetriever.
		Factory.Get<ShopDataRetriever> ().SaveItemDataChange (itemData);
		StartCoroutine (DelaySignalData ());

		Factory.Get<ShopWindowManager> ().ShowWindow (WindowType.Success, this.gameObject);
		S88Signals.ON_UPDATE_DISPLAY.ClearParameters ();
		S88Signals.ON_UPDATE_DISPLAY.Dispatch ();

	}

	/// <summary>
	/// Sends the inventory signal immediately and the player update half a second later. The
	/// coroutine runs on this tile, so it stops if the tile is disabled or destroyed before the
	/// wait ends.
	/// </summary>
	IEnumerator DelaySignalData(){
		Factory.Get<BarangayDataHandler> ().SignalUpdateInventory (itemData.itemID);
		yield return new WaitForSeconds (0.5f);
		Factory.Get<BarangayDataHandler> ().SignalUpdatePlayerUpdate ();
	}

}
