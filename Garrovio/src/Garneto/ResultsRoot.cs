/*
 * Wires the results screen's buttons to scene loads. The Home button loads the Home scene and then
 * adds the Currency scene on top of it. The Shop button loads the Shop scene and then layers the
 * Currency and Back scenes over it.
 */
using UnityEngine;
using Common.Signal;

namespace Garneto{
	public class ResultsRoot : S88Scene {

		protected override void Awake(){
			base.Awake();
		}

		protected override void Start () {
			base.Start();

			AddButtonHandler(EButtonType.Score, (ISignalParameters parameters) => {
			
			});

			AddButtonHandler(EButtonType.Home, (ISignalParameters parameters) => {
				
				// The order matters: the main scene is loaded first, and then the Currency overlay
				// is added alongside it.
				LoadScene<HomeRoot>(EScene.Home);
				LoadSceneAdditive<CurrencyRoot>(EScene.Currency);

			});

			AddButtonHandler(EButtonType.Ads, (ISignalParameters parameters) => {

			});

			AddButtonHandler(EButtonType.Leaderboard, (ISignalParameters parameters) => {
			
			});

			AddButtonHandler(EButtonType.Shop, (ISignalParameters parameters) => {
				
				// The Shop path adds two overlays, Currency and then Back, after the Shop scene
				// itself is loaded.
				LoadScene<ShopRoot>(EScene.Shop);
				LoadSceneAdditive<CurrencyRoot>(EScene.Currency);
				LoadSceneAdditive<BackRoot>(EScene.Back);

			});

			AddButtonHandler(EButtonType.Refresh, (ISignalParameters parameters) => {
			
			});

			AddButtonHandler(EButtonType.Upload, (ISignalParameters parameters) => {
				
			});

		}

		protected override void OnEnable(){
			base.OnEnable();
		}

		protected override void OnDisable(){
			base.OnDisable();
		}

		protected override void OnDestroy() {
			base.OnDestroy();
		}

	}
}
