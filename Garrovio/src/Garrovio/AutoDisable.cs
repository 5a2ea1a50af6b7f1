/*
 * Deactivates its object about one second after every enable, through the registered
 * CoroutineHelper.
 */
using UnityEngine;
using Factory = Common.Utils.Factory;
namespace Garrovio {
    public class AutoDisable : MonoBehaviour {
        void OnEnable() => Factory.Get<CoroutineHelper>().StartProcess(1f,()=> gameObject.SetActive(false),this.gameObject);
    }
}
