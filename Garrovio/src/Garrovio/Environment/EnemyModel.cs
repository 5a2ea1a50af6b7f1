/*
 * Inspector data on each enemy model prefab, read by Enemy: the EnemyType key used for lookup, the
 * object marking the ball's hold point, and the joint the shadow follows.
 */
namespace Garrovio.Environment
{
    using UnityEngine;
    using UnityEngine.UI;

    public class EnemyModel : MonoBehaviour
    {
        [SerializeField] EnemyType type;
        public EnemyType Type 
        {   get 
            {   return type; }
        }

        [SerializeField] GameObject ballPosition;
        public GameObject BallPosition
        {
            get
            { return ballPosition; }
        }

        [SerializeField] Transform mainBodyJoint;
        public Transform MainBodyJoint
        {
            get
            { return mainBodyJoint; }
        }

    }
}
