using Garrovio.Common.Singleton;
using Garrovio.Control;
using UnityEngine;
using UnityEngine.Advertisements;
public class FloorTrigger : MonoBehaviour
{
    public FloorCollisionTrigger Floor;

    private void OnTriggerEnter(Collider other)
    {
        if (Floor != null)
            Floor.Invoke();
    }
}
