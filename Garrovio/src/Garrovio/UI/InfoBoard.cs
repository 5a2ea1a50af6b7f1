/*
 * Slides a RectTransform panel along x between hidden (858) and shown (0) in 0.1 seconds. Show and
 * Hide record the current x as the start, set the target and reset the timer; FixedUpdate then
 * interpolates linearly each physics step and snaps to the target when time is up. IsShown flips
 * as soon as a slide starts, while IsMoving stays true until it ends.
 */
using UnityEngine;

namespace Garrovio.UI {
  public class InfoBoard : MonoBehaviour {
    public static readonly float DISTANCE_TRAVEL = 858f;

    public static readonly Vector3 HIDDEN = new Vector3(DISTANCE_TRAVEL, 0.0f, 83.3f);

    public static readonly Vector3 SHOWN = new Vector3(0.0f, 0.0f, 83.3f);

    public static readonly float DURATION = 0.1f;

    [SerializeField]
    bool isShown = false;

    public bool IsShown {
      get {
        return isShown;
      }
    }

    [SerializeField]
    bool isMoving = false;

    public bool IsMoving {
      get {
        return isMoving;
      }
    }

    float targetAnchorPositionX;

    float anchorOriginalPosX;

    // cache
    Vector2 anchoredPostionCache;

    float movementTimeElapsed;

    void Start() {
      isShown = false;
      isShown = false;
      ((RectTransform)transform).anchoredPosition = HIDDEN;
    }

    void FixedUpdate() {
      if(isMoving) {
        movementTimeElapsed += Time.fixedDeltaTime;

        // Example, showing from 858: after 0.05 s x = 858 + (0 − 858) × 0.5 = 429; from 0.1 s on
        // it snaps to exactly 0.
        if(movementTimeElapsed >= DURATION) {
          isMoving = false;
          anchoredPostionCache.x = targetAnchorPositionX;
          ((RectTransform)transform).anchoredPosition = anchoredPostionCache;
        } else {
          // use linear
          anchoredPostionCache.x = anchorOriginalPosX +
            ((targetAnchorPositionX - anchorOriginalPosX) * (movementTimeElapsed / DURATION));
          ((RectTransform)transform).anchoredPosition = anchoredPostionCache;
        }
      }
    }

    public void Show() {
      if(isShown) {
        return;
      }

      targetAnchorPositionX = SHOWN.x;

      // Starting from the current x lets a Hide called mid-slide reverse from wherever the panel
      // is.
      anchoredPostionCache = ((RectTransform)transform).anchoredPosition;
      anchorOriginalPosX = anchoredPostionCache.x;

      movementTimeElapsed = 0.0f;
      isMoving = true;
      isShown = true;
    }

    public void Hide() {
      if(!isShown) {
        return;
      }

      targetAnchorPositionX = HIDDEN.x;
      anchoredPostionCache = ((RectTransform)transform).anchoredPosition;
      anchorOriginalPosX = anchoredPostionCache.x;

      movementTimeElapsed = 0.0f;
      isMoving = true;
      isShown = false;
    }
  }
}
