/*
 * Sets up the main menu scene. Awake points every listed canvas at the "SystemCamera" camera in
 * camera-space mode. Start then wires the buttons: Settings, Shop and Play each play a sound and
 * dispatch a navigation signal. The main theme is started only when AudioPlayer reports it is not
 * already playing, so returning to this menu does not restart the track.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;
using Common.Signal;
using Common.Query;
using Garrovio;
using Garrovio.Data;

namespace Garneto
{
    public class MainMenuRoot : S88Scene
    {

        [SerializeField]
        List<Canvas> canvasList;

        protected override void Awake()
        {
            Assertion.AssertNotNull(canvasList.Count > 0);

            // Both the camera lookup and sceneType happen before base.Awake, whereas
            // LevelSelectionRoot sets sceneType after base.Start.
            var camera = QuerySystem.Query<Camera>("SystemCamera");

            sceneType = EScene.MainMenu;

            // Only the render mode and camera change here; plane distance and scaler settings keep
            // their scene values.
            canvasList.ForEach((Canvas c) => {
                c.renderMode = RenderMode.ScreenSpaceCamera;
                c.worldCamera = camera;
            });

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            AddButtonHandler(EButtonType.Settings, (ISignalParameters parameters) =>
            {

                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1f);
                S88Signals.ON_OPEN_SETTINGS.Dispatch();

            });

            // The Balls shop type is recorded on SessionData after ON_OPEN_SHOP has been
            // dispatched, not before.
            AddButtonHandler(EButtonType.Shop, (ISignalParameters parameters) => {

                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1f);
                S88Signals.ON_OPEN_SHOP.Dispatch();
                Factory.Get<SessionData>().SetShop(ShopType.Balls);

            });

            // Play uses the PlayClick effect rather than the ButtonClick used by the other
            // buttons.
            AddButtonHandler(EButtonType.Play, (ISignalParameters parameters) => {

                Factory.Get<AudioPlayer>().PlaySFX(SFX.PlayClick, 1f);
                S88Signals.ON_MAIN_MENU_DONE.Dispatch();

            });

            AddButtonHandler(EButtonType.Refresh, (ISignalParameters parameters) => {

                canvasList.FindAll(c => c.GetComponent<RatioFilter>()).ForEach((c) => {
                });

            });

            // For example, coming back while MainTheme001 is still playing gives check true, so
            // PlayBgm is skipped.
            bool check = Factory.Get<AudioPlayer>().IsBGMPlaying(BGM.MainTheme001);

            if (check == false)
            {

                Factory.Get<AudioPlayer>().PlayBgm(BGM.MainTheme001, 1f);

            }

        }

    }

}
