/*
 * Shows the dunking gesture. Draw loads a shape into the BezierExporter, starts and clears the
 * BezierFollow, hides both result markers and shows or hides the tutorial gesture. ShowWin and
 * ShowLose end the follow and reveal one marker, and enabling or disabling the component also
 * switches the camera. It registers itself in Factory on Awake and removes itself on OnDestroy, so
 * Factory.Get<TrailDrawer> only finds it while it exists.
 */
using UnityEngine;
using UnityEngine.UI;

using Common.Utils;

namespace Garrovio.Kernel {
	public class TrailDrawer : MonoBehaviour {

		[SerializeField] Camera camera;
		[SerializeField] BezierExporter exporter;
		[SerializeField] BezierFollow follow;
		[SerializeField] Text textGestureCount;

		[SerializeField] GameObject fail;
		[SerializeField] GameObject success;

		void Awake() {
			Assertion.AssertNotNull(camera);
			Assertion.AssertNotNull(exporter);
			Assertion.AssertNotNull(follow);
			Assertion.AssertNotNull(textGestureCount);
			Assertion.AssertNotNull(fail);
			Assertion.AssertNotNull(success);

			Factory.Register<TrailDrawer>(this);

			Debug.LogFormat("[CHECK] TrailDrawer::Awake\n");
		}

		void OnEnable() {
			fail.gameObject.SetActive(false);
			success.gameObject.SetActive(false);
			camera.enabled = true;

			Debug.LogFormat("[CHECK] TrailDrawer::OnEnable\n");

		}

		void OnDisable() {
			fail.gameObject.SetActive(false);
			success.gameObject.SetActive(false);
			camera.enabled = false;
			Debug.LogFormat("[CHECK] TrailDrawer::OnDisable\n");

		}

		void OnDestroy() {
			Factory.Clean<TrailDrawer>();
			Debug.LogFormat("[CHECK] TrailDrawer::OnDestroy\n");
		}

		public void Hide() {
			camera.enabled = false;
		}

		public void Show() {
			camera.enabled = true;
		}

		/// <summary>
		/// Only the tutorial's target level receives the shape. On any other level the gesture is
		/// hidden, so it doesn't linger.
		/// </summary>
		public void Draw(string shape) {
			Debug.LogFormat("[CHECK] TrailDrawer::Draw Shape:{0}\n", shape);
			exporter.Load(shape);
			follow.StartFsm();

			follow.Clear();
			success.gameObject.SetActive(false);
			fail.gameObject.SetActive(false);

			LevelManager lvlMgr = Factory.Get<LevelManager>();
			LevelData data = lvlMgr.Level;
			if(Tutorial.DunkingTutorial.IsTargetLevel()) {
				Tutorial.TutorialSignal.SHOW_DUNKING_GESTURE.ClearParameters();
				Tutorial.TutorialSignal.SHOW_DUNKING_GESTURE.AddParameter("GestureShape", shape);
				Tutorial.TutorialSignal.SHOW_DUNKING_GESTURE.Dispatch();
			}
			else {
				Tutorial.TutorialSignal.HIDE_DUNKING_GESTURE.Dispatch();
			}
		}

		public void UpdateCount(int count) {
			// Concatenating with an empty string turns the count into its decimal text.
			textGestureCount.text = string.Empty + count;
		}

		public void ShowWin() {
			follow.End();
			success.gameObject.SetActive(true);
		}

		public void ShowLose() {
			follow.End();
			fail.gameObject.SetActive(true);
		}
	}
}
