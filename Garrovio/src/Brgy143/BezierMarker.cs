/*
 * Editor-facing components that hold a normalized 0..1 time: BezierMarker keeps a list of marker
 * objects and only logs how many it has on Awake, while Marker exposes its time as a public field.
 */
using UnityEngine;
using Garrovio;

namespace Brgy143
{


    public class BezierMarker : MonoBehaviour
    {

        [Range(0, 1)]
        [SerializeField] private float time = 0;
        [SerializeField] private GameObject[] markers = new GameObject[0];

        void Awake()
        {
            Debug.LogFormat("BezierMarker::Awake MarkersLength:{0}\n", markers.Length);
        }


        void OnEnable()
        {

        }

        void OnDisable()
        {

        }
    }


    public class Marker : MonoBehaviour
    {

        [Range(0, 1)] public float Time = 0;

    }


}
