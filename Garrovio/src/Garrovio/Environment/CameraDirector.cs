/*
 * Drives the gameplay camera by reparenting one Camera under per-phase animator rigs, so each
 * rig's animation moves it, and by firing triggers and integer parameters on those animators for
 * phase events. A phase change zeroes the camera's local position and rotation either at once or
 * behind a fade queued on TransitionWindow, which applies the zero pose when the fade-in ends. Two
 * flags carry state between calls: fromIntro, set by PlayIntro and consumed by the next dribbling
 * or blocking switch or DunkReset, and fadeNextSwitchPhase, set by ShootingEnd and consumed by a
 * one-versus-one blocking switch.
 */
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class CameraDirector : MonoBehaviour
    {
        #region Const

        const string CAM_INTRO_TRIGGER = "PlayIntro";
        /// <summary>
        /// Seconds PlayIntro waits before it dispatches OnIntroCameraEnded.
        /// </summary>
        const float CAM_INTRO_DURATION = 1.5f;

        /// <summary>
        /// Dunking and shooting both use a trigger named Reset, each on its own animator.
        /// </summary>
        const string CAM_DUNK_RESET = "Reset";
        const string CAM_DUNK_RUNINTRO = "StartDunkIntro";
        const string CAM_DUNK_AIRTIME = "StartAirTime";
        const string CAM_DUNK_SUCCESS = "DunkingSuccess";
        const string CAM_DUNK_FAIL = "DunkingFailed";

        /// <summary>
        /// Integer states set by the blocking methods: 1 idle, 2 waiting for input, 3 blocked or
        /// shot.
        /// </summary>
        const string CAM_BLOCK_CHANGESTATE = "CameraPositionState";
        const string CAM_BLOCK_RANDOMPARAM = "RandomActionParam";

        const string CAM_SHOOT_FOCUSFORWARD = "Forward";
        const string CAM_SHOOT_FOCUSSHORT = "Forward_Short";
        const string CAM_SHOOT_RESET = "Reset";

        const float FADE_TIME = 0.15f;

        #endregion

        #region Unitiy Editor-Based Variables

        [SerializeField]
        private Camera camera;

        [SerializeField]
        private Animator dribblingCamAnim;

        [SerializeField]
        private Animator shootingCamAnim;

        [SerializeField]
        private Animator dunkingCamAnim;

        [SerializeField]
        private Animator blockingCamAnim;

        /// <summary>
        /// SetBlockingShot picks one of these at random, so the array needs at least one entry by
        /// then; an empty array leaves index 0 out of range.
        /// </summary>
        [SerializeField]
        private Transform[] shotCameras;

        [SerializeField]
        private Transform missCamera;

        [SerializeField]
        private Transform offensiveIntroPos;

        [SerializeField]
        private Transform defensiveIntroPos;

        #endregion

        #region Non-Unity-Editor Variables

        private Animator activeAnimator;
        /// <summary>
        /// Set by SetBlockingInputWait and cleared by SetBlockingIdle, so the idle state is only
        /// entered after an input wait.
        /// </summary>
        private bool blockingIsWaitingInput;
        /// <summary>
        /// Set by PlayIntro so the next dribbling or blocking switch, or DunkReset, cuts instead of
        /// fading; shooting and dunking switches leave it set.
        /// </summary>
        private bool fromIntro;
        /// <summary>
        /// Set by ShootingEnd; the next one-versus-one blocking switch fades once and clears it.
        /// </summary>
        private bool fadeNextSwitchPhase;
        /// <summary>
        /// Stored by SwitchPhase; SetBlockingShot acts only while it is BLOCKING.
        /// </summary>
        private Gameplay.GamePhase currentPhase;

        #endregion

        #region External Methods

        /// <summary>
        /// E.g. PlayIntro(DUNKING): SwitchPhase cuts to the dunking rig with fromIntro still true,
        /// the intro trigger fires, OnIntroCameraEnded dispatches 1.5 s later, and the next
        /// DunkReset clears fromIntro without a fade.
        /// </summary>
        public void PlayIntro(Garrovio.Gameplay.GamePhase phase)
        {
            fromIntro = true;
            // Training is passed so shooting cuts and blocking takes its fromIntro branch,
            // whatever the real level type.
            SwitchPhase(phase, LevelType.Training);

            switch (phase)
            {
                case Gameplay.GamePhase.DRIBBLING:
                {
                        dribblingCamAnim.SetTrigger(CAM_INTRO_TRIGGER);
                        break;
                }
                case Gameplay.GamePhase.SHOOTING:
                    {
                        shootingCamAnim.SetTrigger(CAM_INTRO_TRIGGER);
                        break;
                    }
                case Gameplay.GamePhase.BLOCKING:
                    {
                        blockingCamAnim.SetTrigger(CAM_INTRO_TRIGGER);
                        break;
                    }
                case Gameplay.GamePhase.DUNKING:
                {
                    dunkingCamAnim.SetTrigger(CAM_INTRO_TRIGGER);
                    break;
                }
            }

            // the intro clip's end event, sent when the clip would end
            Factory.Get<CoroutineHelper>().StartProcess(CAM_INTRO_DURATION, GameSignals.OnIntroCameraEnded.Dispatch, gameObject);
        }

        public void SetIntroPosition (bool offensive)
        {
            // SetParent keeps the world pose, so zeroing the local pose afterwards puts the camera
            // exactly on the chosen anchor.
            camera.transform.SetParent(offensive ? offensiveIntroPos : defensiveIntroPos);
            camera.transform.localPosition = Vector3.zero;
            camera.transform.localEulerAngles = Vector3.zero;
        }

        public void SwitchPhase(Gameplay.GamePhase phase, LevelType currentLevelType)
        {
            currentPhase = phase;

            switch (phase)
            {
                case Garrovio.Gameplay.GamePhase.DRIBBLING:
                {
                    // Each case reparents first; the camera keeps its world pose until its local
                    // pose is zeroed, either now or when a fade-in ends.
                    camera.transform.SetParent(dribblingCamAnim.transform);

                    if (fromIntro == true)
                    {
                        fromIntro = false;
                        camera.transform.localPosition = Vector3.zero;
                        camera.transform.localEulerAngles = Vector3.zero;
                    }
                    else
                    {
                        FadeMoveCamera(Vector3.zero, Vector3.zero);
                    }
                    break;
                }
                case Garrovio.Gameplay.GamePhase.SHOOTING:
                    {
                        camera.transform.SetParent(shootingCamAnim.transform);
                        // Only one-versus-one levels fade into the shooting rig; others cut
                        // straight to it.
                        if (currentLevelType == LevelType.OneVersusOne)
                        {
                            FadeMoveCamera(Vector3.zero, Vector3.zero);
                        }
                        else
                        {
                            camera.transform.localPosition = Vector3.zero;
                            camera.transform.localEulerAngles = Vector3.zero;
                        }
                        break;
                    }
                case Garrovio.Gameplay.GamePhase.BLOCKING:
                    {
                        camera.transform.SetParent(blockingCamAnim.transform);
                        if (currentLevelType == LevelType.OneVersusOne)
                        {
                            // One-versus-one blocking fades only right after ShootingEnd;
                            // otherwise it cuts.
                            if (fadeNextSwitchPhase == true)
                            {
                                fadeNextSwitchPhase = false;
                                FadeMoveCamera(Vector3.zero, Vector3.zero);
                        
                            }
                            else
                            {
                                camera.transform.localPosition = Vector3.zero;
                                camera.transform.localEulerAngles = Vector3.zero;
                            }
                        }
                        else if (fromIntro == true)
                        {
                            fromIntro = false;
                            camera.transform.localPosition = Vector3.zero;
                            camera.transform.localEulerAngles = Vector3.zero;
                        } 
                        else
                        {
                        
                            FadeMoveCamera(Vector3.zero, Vector3.zero);
                        }
                        break;
                    }
                case Garrovio.Gameplay.GamePhase.DUNKING:
                    {
                        // Dunking always cuts here; its fade comes from DunkReset.
                        camera.transform.SetParent(dunkingCamAnim.transform);
                        camera.transform.localPosition = Vector3.zero;
                        camera.transform.localEulerAngles = Vector3.zero;
                        break;
                    }
                default:
                    break;
            }
        }

        #region Phase-Specific

        #region Dunking

        /// <summary>
        /// After an intro the first reset only clears fromIntro; later resets fade and fire the
        /// Reset trigger when the fade-in ends.
        /// </summary>
        public void DunkReset()
        {
            if (fromIntro == true)
            {
                fromIntro = false;
            }
            else
            {
                FadeDunkCamera();
            }
        }

        public void DunkRunIntro()
        {
            dunkingCamAnim.SetTrigger(CAM_DUNK_RUNINTRO);
        }

        public void DunkAirTime()
        {
            dunkingCamAnim.SetTrigger(CAM_DUNK_AIRTIME);
        }

        public void DunkEnd(bool success)
        {
            if (success == true)
            {
                dunkingCamAnim.SetTrigger(CAM_DUNK_SUCCESS);
            }
            else
            {
                dunkingCamAnim.SetTrigger(CAM_DUNK_FAIL);
            }
        }

        private void FadeDunkCamera()
        {
            // onFadeInEnd is assigned with =, so this handler takes the place of one set earlier,
            // such as FadeMoveCamera's.
            Factory.Get<TransitionWindow>().onFadeInEnd = () => {
                dunkingCamAnim.SetTrigger (CAM_DUNK_RESET);
            };
            Factory.Get<TransitionWindow>().Queue(TransitionAnimationType.FADE);
        }

        #endregion

        #region Blocking

        public void SetBlockingIdle()
        {
            if (blockingIsWaitingInput == true)
            {
                // Random.Range with ints excludes the upper bound, so the action parameter is 1, 2
                // or 3.
                blockingCamAnim.SetInteger(CAM_BLOCK_RANDOMPARAM, UnityEngine.Random.Range(1, 4));
                blockingCamAnim.SetInteger(CAM_BLOCK_CHANGESTATE, 1);
                blockingIsWaitingInput = false;
            }
        }

        public void SetBlockingInputWait()
        {
            blockingIsWaitingInput = true;
            blockingCamAnim.SetInteger(CAM_BLOCK_CHANGESTATE, 2);
        }

        public void SetBlockingBlocked()
        {
            blockingCamAnim.SetInteger(CAM_BLOCK_CHANGESTATE, 3);
        }

        public void SetBlockingShot()
        {
            if (currentPhase == Gameplay.GamePhase.BLOCKING)
            {
                blockingCamAnim.SetInteger(CAM_BLOCK_CHANGESTATE, 3);

                // Timeline: state 3 at once, a cut to a random shot camera after 0.25 s, and a cut
                // back to the blocking rig after 2.25 s, so the shot view lasts 2 s.
                Factory.Get<CoroutineHelper>().StartProcess(0.25f, () => {
                    camera.transform.SetParent(shotCameras[UnityEngine.Random.Range(0, shotCameras.Length)]);
                    camera.transform.localPosition = Vector3.zero;
                    camera.transform.localEulerAngles = Vector3.zero;
                }, gameObject);

                Factory.Get<CoroutineHelper>().StartProcess(2.25f, () => {
                    camera.transform.SetParent(blockingCamAnim.transform);
                    camera.transform.localPosition = Vector3.zero;
                    camera.transform.localEulerAngles = Vector3.zero;
                }, gameObject);
            }
        }

        #endregion

        #region Shooting

        /// <summary>
        /// One-versus-one uses the short forward move; other levels use the full forward move.
        /// </summary>
        public void SwitchToShotCamera(bool isOneVsOne)
        {
            shootingCamAnim.SetTrigger(isOneVsOne ? CAM_SHOOT_FOCUSSHORT : CAM_SHOOT_FOCUSFORWARD);
        }

        public void SwitchToMissCamera()
        {
            // A miss uses the same Forward trigger as a shot outside one-versus-one.
            shootingCamAnim.SetTrigger(CAM_SHOOT_FOCUSFORWARD);
        }

        public void ResetShootingCamera()
        {
            shootingCamAnim.SetTrigger(CAM_SHOOT_RESET);
        }

        #endregion

        public void ShootingEnd()
        {
            // Arms a single fade for the next one-versus-one blocking switch.
            fadeNextSwitchPhase = true;
        }

        /// <summary>
        /// The pose is applied only when the fade-in ends, so the cut is hidden behind the fade.
        /// </summary>
        private void FadeMoveCamera (Vector3 position, Vector3 eulerAngle)
        {
            Factory.Get<TransitionWindow> ().onFadeInEnd = () => {
                camera.transform.localPosition = position;
                camera.transform.localEulerAngles = eulerAngle;
            };

            Factory.Get<TransitionWindow> ().Queue (TransitionAnimationType.FADE);
        }

        #endregion

        #endregion
    }
}
