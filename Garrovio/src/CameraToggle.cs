/*
 * Requires three lights, each asserted as assigned at Awake. The toggle handlers only log the
 * value they receive and change no light; the left handler takes a bool and the other two take an
 * int.
 */
using UnityEngine;
public class CameraToggle : MonoBehaviour {
    [SerializeField] private    Light spotLeft      = null;
    [SerializeField] private    Light spotRight     = null;
    [SerializeField] private    Light directional   = null;
    private void Awake() {
        Assertion.AssertNotNull(spotLeft);
        Assertion.AssertNotNull(spotRight);
        Assertion.AssertNotNull(directional);
    }
    public void OnToggleSpotLeft(bool toggle) {
        Debug.LogFormat("Toggle A :{0}\n",toggle);
    }
    public void OnToggleSpotRight(int toggle) {
        Debug.LogFormat("Toggle B :{0}\n",toggle);
    }
    public void OnToggleDirectional(int toggle) {
        Debug.LogFormat("Toggle C :{0}\n",toggle);
    }
}
