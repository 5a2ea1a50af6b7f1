/*
 * Popup scene for buying pearls with real money. After start it asks IAPManager for the store
 * products and copies each product's localized price into the matching ShopItemData. It then
 * instantiates a tile for every pearl-currency item. Currency data comes from the hard-currency
 * table cached in Awake, keyed by item id, so every id in items must exist there. The coin and
 * pearl labels follow PlayerData's reactive balances while the popup is enabled, and without a
 * connection the store is skipped and the no-internet panel appears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Purchasing;
using Common.Utils;
using Common.Signal;
using Common.Analytics;
using Common.Query;
using Garrovio;
using Garrovio.Data;
using Garneto;
using Common.Extensions;
using UniRx;


namespace Garneto
{
    //This is really intercepting of data from the Unity Payment Solution
    public class PopupIAPScript :  S88Scene
    {
		[SerializeField] Canvas topbarCanvas;
        [SerializeField] GameObject template;
		[SerializeField] Transform parent;
		/// <summary>
		/// Entries are matched against store products by ItemId and updated in place.
		/// </summary>
		[SerializeField] List<ShopItemData> items;
		[SerializeField] Text textCoins;
		[SerializeField] GameObject NoInternet;
		[SerializeField] Text textPearls;

		#region Declarations
		PlayerData playerData;
		Dictionary<string, ShopItemData> hardCurrencyItem;
		#endregion


		#region Unity Events

        protected override void Awake()
        {
            Assertion.AssertNotNull(canvas);
            Assertion.AssertNotNull(canvas);

            // sceneType is set before base.Awake runs.
            sceneType = EScene.PopupIAP;
			base.Awake ();
			hardCurrencyItem = Factory.Get<BarangayDataHandler> ().getHardCurrencyItem;
        }

        protected override void Start()
        {
            base.Start();

			// The connection flag is read once; the store is not retried if the flag changes
			// later.
			if (Factory.Get<BarangayDataHandler> ().getConnection)
				StartCoroutine (ProcessStoreItems ());
			else
				NoInternet.SetActive (true);
            
            AddButtonHandler(EButtonType.ShopItem, (ISignalParameters parameters) =>
            {
                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick,1.0f);
                // The button data is expected to be a ShopItem; its Purchase call starts the
                // transaction, and the button is then tracked in analytics.
                ShopItem button = (ShopItem)parameters.GetParameter("ButtonData");
                button.Purchase();
                Factory.Get<UnityAnalytics>().Track(button);
            });

            AddButtonHandler(EButtonType.UnloadIAP, (ISignalParameters parameters) =>
            {
                S88Scene.UnloadScene(EScene.PopupIAP);
            });

        }

		protected override void OnEnable(){

			base.OnEnable ();

			// TakeUntilDisable ends both subscriptions when this component is disabled, so each
			// OnEnable creates fresh ones.
			ResolvedPlayerData ().Cash.TakeUntilDisable (this).Subscribe (UpdateCoins);
			ResolvedPlayerData ().Pearls.TakeUntilDisable (this).Subscribe (UpdateGems);
		}

        protected override void OnDisable()
        {
            base.OnDisable();

            // Restores the system camera depth to 1 when the popup is disabled.
            QuerySystem.Query<Camera>("SystemCamera").depth = 1.0f;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

		#endregion;

		void UpdateGems(int p_gem){
			textPearls.text = p_gem.ToString ();
		}

		void UpdateCoins(int p_coins){
			textCoins.text = p_coins.ToString ();
		}

		IEnumerator ProcessStoreItems()
		{
			
			foreach (Product product in Factory.Get<IAPManager>().GetProductsInfo())
			{
				// A realtime wait, so the pacing of 0.25 s per product holds even when the time
				// scale is zero.
				yield return new WaitForSecondsRealtime (0.25f);
				ProductMetadata productMeta = new ProductMetadata();
				ProductDefinition productDef = new ProductDefinition();
				if (productMeta != null)
				{
					productMeta = (product.metadata);
					productDef = product.definition;
					// Products without a matching item are skipped.
					ShopItemData item = items.Find((p) => p.ItemId.Equals(productDef.id));
					if (item != null)
					{
						// Produces text such as "0.99 USD" from the localized price and the ISO
						// currency code.
						item.ItemRealMoneyCost = productMeta.localizedPrice.ToString() + " " + productMeta.isoCurrencyCode;
						item.currency = hardCurrencyItem[item.ItemId].currency;
					}
				}
			}
			// Tiles are built only after every product has been processed.
			PopulateItems ();
		}

		public void PopulateItems(){

			int count = items.Count;
			int pcount = 0;
			int ccount = 0;


			for (int a = 0; a < count; a++) {
				ShopItemData myData = null;
				GameObject myObj = null;
				ShopItem _item = null;

				// Only items whose hard-currency entry is priced in pearls get a tile; the rest
				// are skipped.
				if (hardCurrencyItem[items[a].ItemId].currency == BBShopItemData.Currency.pearls) {
					try
					{

						myData = items[a];
						GameObject go = Instantiate(template, this.transform.position, Quaternion.identity) as GameObject;
						_item = go.GetComponent<ShopItem>();

						myData.currency = hardCurrencyItem[items[a].ItemId].currency;
						myData = SetData(hardCurrencyItem[items[a].ItemId] ,myData);

						if(myData.currency == BBShopItemData.Currency.cash)
							pcount += 1;
						else
							ccount += 1;

						go.transform.SetParent (parent);
						go.transform.localScale = Vector3.one;

					}
					catch (UnityException)
					{
						// On a UnityException the entry is rebuilt from the same data, and a
						// template copy is made without parent or scale changes.
						myData = items[a];
						myData = SetData(hardCurrencyItem[items[a].ItemId] ,myData);

						myObj = Instantiate(template);
						_item = myObj.GetComponent<ShopItem>();
					}

					// The tile receives the merged data, including the localized price set
					// earlier.
					_item.UpdateData (myData);

				}

			}
		}

		/// <summary>
		/// Copies name, value, price and currency from the table entry into myData, stores the
		/// source ItemId as ItemStoreId, and returns the same myData instance.
		/// </summary>
		ShopItemData SetData(ShopItemData p_data, ShopItemData myData){
			myData.ItemName = p_data.ItemName;
			myData.ItemValue = p_data.ItemValue;
			myData.ItemStoreId = p_data.ItemId;
			myData.ItemPrice = p_data.ItemPrice;
			myData.currency = p_data.currency;

			return myData;
		}

		PlayerData ResolvedPlayerData()
		{
			// Fetched from Factory on first use and cached afterwards.
			if(playerData == null)
			{		
				playerData = Factory.Get<PlayerData>();
			}

			return playerData;
		}

    }
}
