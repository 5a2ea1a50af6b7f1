/*
 * Turns TouchKit swipe, tap, pinch and long-press recognitions into game signals. Once enabled, it
 * waits until the System scene reports loaded, then creates or reuses one recognizer of each kind,
 * subscribes the handlers and adds the recognizers to TouchKit. Disabling clears TouchKit and
 * unsubscribes the handlers. Each handler refills a shared GameSignals signal with a GestureType
 * and positions before dispatching it, and swipes also carry an accuracy from CalculateAccuracy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Garrovio;
using Garneto;

namespace Garrovio {
  public class GestureHandler : MonoBehaviour {

    /// <summary>
    /// Largest angle, in degrees, that a swipe may lean off its axis. It both caps the measured
    /// angle and scales accuracy into the 0..1 range.
    /// </summary>
    public const float ANGLE_THRESHOLD = 35f;

    private TKSwipeRecognizer swipeRecognizer;
    private TKTapRecognizer tapRecognizer;
    private TKPinchRecognizer pinchRecognizer;
    private TKLongPressRecognizer longPressRecognizer;

    private void Awake()
    {
      Common.Utils.Factory.Register<GestureHandler>(this);
    }

    private void OnDestroy()
    {
      Common.Utils.Factory.Clean<GestureHandler>();
    }

    private void OnEnable()
    {
      StartCoroutine(WaitScene(EScene.System, InitializeRecognizers));
      DebugExt.DebugNote("GestureHandler::OnEnable Enabled.");
    }

    private void OnDisable() {
      DisableRecognizers();
      DebugExt.DebugNote("GestureHandler::OnDisable Disabled.");
    }

    /// <summary>
    /// Waits one frame, then polls every frame until the scene is loaded and runs action once. If
    /// the coroutine is stopped first, action never runs.
    /// </summary>
    private IEnumerator WaitScene(EScene scene, System.Action action)
    {
      yield return null;
      while(S88Scene.IsLoaded(scene) == false)
      {
        yield return null;
      }
      action.Invoke();
    }

		/// <summary>
		/// The ?? keeps the same recognizer objects across enable cycles. Handlers are added again
		/// each time, and this stays balanced only because DisableRecognizers detaches them.
		/// </summary>
		private void InitializeRecognizers() {
			swipeRecognizer = swipeRecognizer ?? new TKSwipeRecognizer();
			swipeRecognizer.gestureRecognizedEvent += OnSwipeRecognized;
      TouchKit.addGestureRecognizer(swipeRecognizer);

			tapRecognizer = tapRecognizer ?? new TKTapRecognizer();
			tapRecognizer.gestureRecognizedEvent += OnTapRecognized;
      TouchKit.addGestureRecognizer(tapRecognizer);

			pinchRecognizer = pinchRecognizer ?? new TKPinchRecognizer();
			pinchRecognizer.gestureRecognizedEvent += OnPinchRecognized;
      TouchKit.addGestureRecognizer(pinchRecognizer);

      longPressRecognizer = longPressRecognizer ?? new TKLongPressRecognizer();
      longPressRecognizer.gestureRecognizedEvent += OnLongTapRecognized;
      longPressRecognizer.gestureCompleteEvent += OnLongTapFinished;
      TouchKit.addGestureRecognizer(longPressRecognizer);
		}

    private void DisableRecognizers()
    {
      // Empties TouchKit's recognizer list, then detaches the handlers so the next
      // InitializeRecognizers does not subscribe them twice.
      TouchKit.removeAllGestureRecognizers();
      if (swipeRecognizer == null) return;
      swipeRecognizer.gestureRecognizedEvent -= OnSwipeRecognized;
			tapRecognizer.gestureRecognizedEvent -= OnTapRecognized;
			pinchRecognizer.gestureRecognizedEvent -= OnPinchRecognized;
      longPressRecognizer.gestureRecognizedEvent -= OnLongTapRecognized;
      longPressRecognizer.gestureCompleteEvent -= OnLongTapFinished;
    }

    private void OnSwipeRecognized(TKSwipeRecognizer r) {
      float _accuracy = CalculateAccuracy(r.completedSwipeDirection, r.endPoint, r.startPoint);
      Common.Signal.Signal _signal = GameSignals.OnSwipeRecognized;
      // Signals are shared objects, so parameters from the previous dispatch are cleared before
      // the new ones are added.
      _signal.ClearParameters();
      _signal.AddParameter("GestureType", GestureType.SWIPE);
      _signal.AddParameter("SwipeHeadPosition", r.endPoint);
      _signal.AddParameter("SwipeTailPosition", r.startPoint);
      _signal.AddParameter("SwipeAccuracy", _accuracy);
      _signal.AddParameter("SwipeDirection", r.completedSwipeDirection);
      _signal.Dispatch();
    }

    private void OnTapRecognized(TKTapRecognizer r)
    {
      Common.Signal.Signal _signal = GameSignals.OnTapRecognized;
      _signal.ClearParameters();
      _signal.AddParameter("GestureType", GestureType.TAP);
      _signal.AddParameter("TapPosition", r.touchLocation());
      _signal.Dispatch();
    }

    /// <summary>
    /// Nothing is sent here. The long-press signal goes out from OnLongTapFinished when the press
    /// completes.
    /// </summary>
    private void OnLongTapRecognized(TKLongPressRecognizer r)
    {
    }

    private void OnLongTapFinished(TKLongPressRecognizer r)
    {
      Common.Signal.Signal _signal = GameSignals.OnLongPressRecognized;
      _signal.ClearParameters();
      _signal.AddParameter("GestureType", GestureType.LONG_PRESS);
      _signal.AddParameter("TapPosition", r.touchLocation());
      _signal.Dispatch();
    }

    private void OnPinchRecognized(TKPinchRecognizer r) {
      Common.Signal.Signal _signal = GameSignals.OnPinchedRecognized;
      _signal.ClearParameters();
      _signal.AddParameter("GestureType", GestureType.PINCH);
      _signal.AddParameter("PinchPosition", r.touchLocation());
      _signal.Dispatch();
    }

    /// <summary>
    /// Measures how far a swipe leans off its axis. Up/Down swipes are compared with a purely
    /// vertical vector of the same length, and Left/Right swipes with a purely horizontal one. The
    /// angle is clamped to 0..35 and mapped to 1 - angle/35. Example: an Up swipe from tail (0,0)
    /// to head (10,100) is about 5.7 degrees off, giving accuracy ≈ 0.84. Any other direction gives
    /// 0.
    /// </summary>
    private float CalculateAccuracy(TKSwipeDirection direction, Vector2 head, Vector2 tail)
    {
      float _accuracy = 0f;
      float _angle = ANGLE_THRESHOLD;
      switch(direction)
      {
        case TKSwipeDirection.Up:
        case TKSwipeDirection.Down:
          Vector2 _vertical = head - tail;
          // (tail.x, head.y) - tail keeps only the vertical part of the swipe. Normalizing it and
          // scaling by the swipe length gives a vertical vector as long as the swipe, and the
          // +tail/-tail cancel out.
          Vector2 _upward = tail + (new Vector2(tail.x, head.y) - tail).normalized * _vertical.magnitude - tail;
          _angle = Vector3.Angle(_vertical, _upward);
          _angle = Mathf.Clamp(_angle, 0f, ANGLE_THRESHOLD);
        break;
        case TKSwipeDirection.Left:
        case TKSwipeDirection.Right:
          Vector2 _horizontal = head - tail;
          Vector2 _leftward = tail + (new Vector2(head.x, tail.y) - tail).normalized * _horizontal.magnitude - tail;
          _angle = Vector3.Angle(_horizontal, _leftward);
          _angle = Mathf.Clamp(_angle, 0f, ANGLE_THRESHOLD);
        break;
        default:
          _angle = ANGLE_THRESHOLD;
        break;
      }
      _accuracy = 1f - (_angle / ANGLE_THRESHOLD);
      return _accuracy;
    }
  }
}
