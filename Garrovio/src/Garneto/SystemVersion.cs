/*
 * Shows a serialized version string in a UI Text label and answers "InternalVersion" queries with
 * the same string while the component exists.
 */
namespace Garneto
{
    using Common.Debug;
    using Common.Query;
    using UnityEngine;
    using UnityEngine.UI;

    public class SystemVersion : MonoBehaviour
    {
        [SerializeField]
        private string version;
        
        [SerializeField]
        private Text labelVersion;

        private void Awake()
        {
            Assertion.AssertNotNull(labelVersion);
            // OnDestroy removes this resolver under the same key, so the two key strings must
            // match.
            QuerySystem.RegisterResolver("InternalVersion", (request, result) => { result.Set(version); });
        }
        
        private void OnDestroy()
        {
            QuerySystem.RemoveResolver("InternalVersion");
        }
        
        private void Start()
        {
            UpdateLabel();
        }

        public void Hide()
        {
            labelVersion.gameObject.SetActive(false);
        }

        /// <summary>
        /// Start calls this once, and each later call rewrites the label from the current field.
        /// </summary>
        public void UpdateLabel()
        {
            labelVersion.text = version;
        }

    }
}
