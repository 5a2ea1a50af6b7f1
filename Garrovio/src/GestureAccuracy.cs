/*
 * Compares the direction of two segments, red and blue, each spanned by two objects. Both segments
 * start on the same vertical line across the screen. Each frame, red is re-anchored at blue's
 * start and scaled to blue's length. The angle between the segments and its cosine are then
 * measured and logged whenever the value changes.
 */
using Common.Query;
using UnityEngine;
using System.Collections.Generic;


//GestureAccuracy.cs : a script used to visualize the accuracy result of the gestures
public class GestureAccuracy : MonoBehaviour 
{
    public float Accuracy;
    public float Angle;

    public Camera Camera;
    public List<GameObject> Red;
    public List<GameObject> Blue;

    private float OldAccuracy;

    public void Awake()
    {
        // The camera is fetched before InitialPosition, which needs it to turn screen points into
        // world points.
        Camera = QuerySystem.Query<Camera>("SystemCamera");
        InitialPosition();
    }

	void Start () 
    {
        Assertion.AssertNotNull(Camera);
	}

    void LateUpdate()
    {
        Vector3 redVector = Red[1].transform.position - Red[0].transform.position;
        Vector3 blueVector = Blue[1].transform.position - Blue[0].transform.position;

        //scale red to the length of blue
        Red[1].transform.position = Blue[0].transform.position + redVector.normalized * blueVector.magnitude;

        // Accuracy is the cosine of the angle between the segments: 1 when they are aligned, 0
        // when perpendicular (Angle 90), and -1 when opposite (Angle 180).
        Accuracy = Vector3.Dot(redVector.normalized, blueVector.normalized);
        Angle = Vector3.Angle(blueVector, redVector);

        // This is an exact float comparison, so any tiny drift logs again. The message goes out as
        // an error-level log.
        if (!Accuracy.Equals(OldAccuracy))
        {
            OldAccuracy = Accuracy;
            Debug.LogErrorFormat("Angle:{0} Accuracy:{1}\n", Angle, Accuracy);
        }
    }

    void InitialPosition()
    {
        //anchor positions to screen
        Vector3 anchor1 = Camera.ScreenToWorldPoint(new Vector3(Screen.width * .5f, Screen.height * .15f, 10f));
        // Both anchors sit at the horizontal centre, at 15% and 85% of screen height, 10 units in
        // front of the camera.
        Vector3 anchor2 = Camera.ScreenToWorldPoint(new Vector3(Screen.width * .5f, Screen.height * .85f, 10f));

        Red[0].transform.position = anchor1;
        Red[1].transform.position = anchor2;

        Blue[0].transform.position = anchor1;
        Blue[1].transform.position = anchor2;
    }
}
