/*
 * Calls a supplied callback when one given object enters this trigger collider. Setup must run
 * first, and other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Garrovio.Environment
{
    public class EnvironmentTrigger : MonoBehaviour
    {
        public delegate void EnvironmentEvent();

        EnvironmentEvent customEvent;
        GameObject referenceObject;

        public void Setup(GameObject refObejct, EnvironmentEvent retEvent)
        {
            this.referenceObject = refObejct;
            this.customEvent = retEvent;
        }

        void OnTriggerEnter(Collider other)
        {
            if (referenceObject == other.gameObject)
            {
                customEvent();
            }
        }
    }
}
