/*
 * Sets up the title scene. Its canvas is rendered through the SystemCamera, and the scene type is
 * recorded before base initialisation. In Start, the Play button is wired to load the level
 * selection.
 */
using UnityEngine;
using Common;
using Common.Query;
using Common.Event;
using Common.UI;


namespace Garneto
{
    public class TitleRoot : S88Scene
    {
        protected override void Awake()
        {
            // get references
            Assertion.AssertNotNull(canvas);
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = QuerySystem.Query<Camera>("SystemCamera");

            // set scene type
            sceneType = EScene.TitleScreen;

            // call base awake
            base.Awake();
        }

        protected override void Start()
        {
            // call base start
            base.Start();

            // scene listener
            AddButtonHandler(EButtonType.Play, (parameters) =>
            {
                // Pressing Play loads the LevelSelectionRoot scene under the MainMenu scene type;
                // the handler's parameters are not used.
                LoadScene<LevelSelectionRoot>(EScene.MainMenu);
            });
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
