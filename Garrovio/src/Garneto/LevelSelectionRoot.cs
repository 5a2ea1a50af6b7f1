/*
 * Sets up the level map scene: its canvases render through a camera, the Back button asks to
 * return to the main menu, and the level map music starts. Awake prepares every listed canvas
 * before base.Awake runs. Start, after base.Start, attaches the canvases to the camera found under
 * "SystemCamera" and changes how they scale. The music request is deferred through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Query;
using Common.Utils;
using Common.Signal;
using Garrovio;

namespace Garneto{

    public class LevelSelectionRoot : S88Scene {

        [SerializeField]
        List<Canvas> canvasList;

        protected override void Awake(){

            Assertion.AssertNotNull(canvas);
            Assertion.AssertNotNull(canvasList.Count > 0);
            base.Awake();

            // Every canvas in the list needs a CanvasScaler; without one, GetComponent returns
            // null and the assignment throws.
            canvasList.ForEach((Canvas canvas) => {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.planeDistance = 100.0f;
                canvas.GetComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            });
        }

        protected override void Start () {

            base.Start();

            sceneType = EScene.LevelMapSelection;

            var systemCam = QuerySystem.Query<Camera>("SystemCamera");
            canvasList.ForEach((Canvas canvas) => {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = systemCam;
                canvas.planeDistance = 100.0f;
                // This replaces the ConstantPixelSize set in Awake, so from Start onward the
                // canvases scale with the screen.
                canvas.GetComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            });

            // Unlike the main menu buttons, Back plays no click sound and ignores its parameters.
            AddButtonHandler(EButtonType.Back, (ISignalParameters parameters) => {

                S88Signals.ON_LOAD_MAIN_MENU_FROM_LEVEL_SELECTION.Dispatch();
            });

            StartCoroutine(PlayBGM());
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

        /// <summary>
        /// The coroutine waits until the end of the current frame, then asks AudioPlayer for the
        /// LevelMap track with 1f.
        /// </summary>
        IEnumerator PlayBGM(){

            yield return new WaitForEndOfFrame();

            Factory.Get<AudioPlayer>().PlayBgm(BGM.LevelMap, 1f);
        }

    }
}
