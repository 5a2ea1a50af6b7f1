/*
 * Plays the splash images one after another with a per-frame state machine. Each image is switched
 * on, faded in over fadeIn seconds, held for stay seconds, then faded out over fadeOut seconds.
 * Update advances the shared timer and currentState, StartFade selects the image, and SetState
 * resets the timer on every transition. After the last image is hidden, the splash-done signal is
 * sent once and Update stops.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Common.Query;
using Common.Event;
using Common.UI;
using Common.Sound;


namespace Garneto
{
    public class SplashRoot : S88Scene
    {
        [SerializeField]
        private List<Image> images;
        [SerializeField]
        private float fadeIn = 1.5f;
        [SerializeField]
        private float stay = 0.5f;
        [SerializeField]
        private float fadeOut = 1.5f;

        private float currentAlpha;
        /// <summary>
        /// Seconds spent in the current state; SetState zeroes it so each phase is measured against
        /// its own duration.
        /// </summary>
        private float timer;
        /// <summary>
        /// Index into images of the image being faded; SetAlpha writes only to this one.
        /// </summary>
        private int currentSplash;

        /// <summary>
        /// Color of the current image, cached by StartFade so SetAlpha changes only the alpha and
        /// keeps the RGB.
        /// </summary>
        private Color tempColor;

        private SplashState currentState;
        /// <summary>
        /// Set once the last image is hidden; Update then returns at once, so the signal is
        /// dispatched only once and later clicks are ignored.
        /// </summary>
        private bool end = false;

        protected override void Awake()
        {
            Assertion.AssertNotNull(canvas);
            // Renders the canvas through the camera found under the query key SystemCamera.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = QuerySystem.Query<Camera>("SystemCamera");

            sceneType = EScene.Splash;

            base.Awake();

            // At least one image is required, since Start calls StartFade(0) and indexes the first
            // one.
            Assertion.Assert(images.Count > 0);
        }

        protected override void Start()
        {
            // check for null object in scene
            Assertion.Assert(!images.Find(s => s == null));

            // find active images
            List<Image> activeSplash = images.FindAll(s => s.gameObject.activeSelf);
            
            // set image alpha 
            foreach (Image image in activeSplash)
            {
                // reset visiblity
                image.gameObject.SetActive(false);

                // reset alpha
                tempColor = image.color;
                // Every active image starts hidden and fully transparent; StartFade turns each one
                // on only when its turn comes.
                tempColor.a = 0f;
                image.color = tempColor;
            }         
            
            // start loading
            StartFade(0);
        }

        /// <summary>
        /// A left click in any state forces the current image to alpha 0 and HIDDEN, so the next
        /// frame moves on to the next image or ends the scene.
        /// </summary>
        private void Update()
        {
            // this scene has ended
            if(end)
            {
                return;
            }

            timer += Time.deltaTime;

            // RUN!
            switch(currentState)
            {
                // HIDDEN lasts a single frame: it either starts the next image or, when
                // currentSplash is the last index, ends the scene. With three images, the scene
                // ends after index 2 is hidden.
                case SplashState.HIDDEN:
                    // no more splash to display
                    if(currentSplash >= (images.Count - 1))
                    {
                        // this scene is done
                        end = true;

                        // trigger done signal
                        S88Signals.ON_SPLASH_DONE.Dispatch();
                    }
                    else
                    {
                        // load next splash
                        StartFade(currentSplash + 1);
                    }
                    break;

                case SplashState.FADE_IN:
                    if (timer >= fadeIn)
                    {
                        // set to highest visiblity
                        SetAlpha(1);

                        // set state
                        SetState(SplashState.STAY);
                    }
                    else
                    {
                        // Linear ramp: with fadeIn 1.5 and timer 0.75, the alpha is 0.5.
                        SetAlpha(timer / fadeIn);
                    }
                    break;

                case SplashState.STAY:
                    if (timer >= stay)
                    {
                        // set state
                        SetState(SplashState.FADE_OUT);
                    }
                    break;

                case SplashState.FADE_OUT:
                    if (timer >= fadeOut)
                    {
                        // set to lowest visiblity
                        SetAlpha(0);

                        // set state
                        SetState(SplashState.HIDDEN);
                    }
                    else
                    {
                        // Mirror of the fade-in: with fadeOut 1.5 and timer 0.3, the alpha is 1 -
                        // 0.2 = 0.8.
                        SetAlpha(1 - (timer / fadeOut));
                    }
                    break;
            }

            // can be skipped, for testing purpose
            if (Input.GetMouseButtonDown(0))
            {
                // set to lowest visiblity
                SetAlpha(0);

                // set state
                SetState(SplashState.HIDDEN);
            }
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


        /// <summary>
        /// Activates the image at index, caches its color and enters FADE_IN with the timer reset;
        /// earlier images stay active but at alpha 0.
        /// </summary>
        private void StartFade(int index)
        {
            // load next image
            images[index].gameObject.SetActive(true);

            // cache image color
            tempColor = images[index].color;

            // set current index
            currentSplash = index;

            // start loading
            SetState(SplashState.FADE_IN);
        }

        private void SetAlpha(float a)
        {
            // set alpha value to 0 - 1
            tempColor.a = a;

            // set image alpha
            images[currentSplash].color = tempColor;
        }

        private void SetState(SplashState state)
        {
            // set state
            currentState = state;

            // reset timer
            timer = 0;
        }
    }
}
