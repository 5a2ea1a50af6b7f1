/*
 * Shows a gesture path on a Bezier curve using balls, and hands the result to a recorder. Every
 * frame, the assigned ball slides to the point fraction of the curve length. Clones of it are
 * added or destroyed until there are numberOfBalls, then spread evenly from the curve's start to
 * its end. Draw exports the curve under gestureName through a BezierExporter on the same object
 * and passes this drawer to the recorder. The recorder can then read the clone positions in order
 * through Track.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common.Utils;
namespace Garrovio {
    public class GestureDrawer : MonoBehaviour {
        [SerializeField] private GestureRecorder    recorder        = null;
        [SerializeField] private BezierCurve        drawer          = null;
        [SerializeField] private GameObject         ball            = null;
        [Range(0f,1f)]   [SerializeField] private float point       = 0f;
        [Range(10,40)]   [SerializeField] private int numberOfBalls = 10;
        [SerializeField] private string gestureName = string.Empty;

        private List<GameObject> balls = new List<GameObject>();
        public  string GestureName  => gestureName;
        void Awake() {
            Assertion.AssertNotNull(recorder);
            Assertion.AssertNotNull(drawer);
            Assertion.AssertNotNull(ball);
            Assertion.Assert(drawer.pointCount > 0);
        }
        void Update() {
            SliderBalls();
            GenerateBalls();
        }
        void SliderBalls() {
             ball.transform.position = drawer.GetPointAtDistance(drawer.length * point);
        }
        void GenerateBalls() {
           if(balls.Count < numberOfBalls) {
               while(balls.Count < numberOfBalls) balls.Add(Instantiate(ball));
           }
           else if (balls.Count > numberOfBalls) {
               while(balls.Count > numberOfBalls) {
                   // Removes from the front of the list, so the oldest clones go first.
                   Destroy(balls[0]);
                   balls.RemoveAt(0);
               }
           }

           if(numberOfBalls == balls.Count && numberOfBalls == 0) {   
               return;
           }
            float l = drawer.length;
            // Spaces the balls evenly with both ends included: for 10 balls p is 1/9, so ball i
            // sits at length·i/9, the first at the start and the last at the end.
            float p = 1f / (balls.Count - 1);
            for (int i = 0, numBalls = balls.Count; i < numBalls; i++)
            {
                balls[i].transform.position = drawer.GetPointAtDistance(l * p * i);
            }
        }
        public void Draw() {
            Assertion.Assert(balls.Count > 0);
            Assertion.AssertNotEmpty(gestureName);
            // Needs a BezierExporter on the drawer's object, because GetComponent returns null
            // otherwise.
            drawer.GetComponent<BezierExporter>().Export(gestureName);
            recorder.Record(this);
        }
        public void Track(Action<Vector3> TrackPoint) {
            foreach(GameObject ball in balls) TrackPoint(ball.transform.position);
        }
    }
}
