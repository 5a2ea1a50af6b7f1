/*
 * Calls Invoke on the assigned FloorCollisionTrigger whenever any collider enters this trigger;
 * with none assigned, nothing happens.
 */
using Common.Singleton;
using Garrovio.Controls;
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
