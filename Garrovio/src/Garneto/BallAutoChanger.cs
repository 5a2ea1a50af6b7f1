/*
 * Shows the equipped ball under this object. Start reads the equipped ball type from player data,
 * and SetBall destroys any ball it spawned earlier before adding a fresh copy of that type's
 * prefab as a child.
 */
using Garrovio;
using Garrovio.Data;
using Garrovio.Ring;
using Common.UI.Widget;
using Common.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Garneto
{
    public class BallAutoChanger : MonoBehaviour
    {
        GameObject myBall;

        private void Start()
        {
            SetBall(Factory.Get<PlayerData>().BallEquipped);
        }

        public void SetBall(Garrovio.BallType ballType)
        {
            if (myBall != null)
            {
                Destroy(myBall.gameObject);
            }
            myBall = Instantiate(Factory.Get<BallDataManager>().GetBallData(ballType).BallPrefab, transform.position, Quaternion.identity) as GameObject;

            myBall.transform.SetParent(transform);
            // Only the spawned root gets this object's layer; child objects inside the prefab keep
            // their own layers.
            myBall.layer = transform.gameObject.layer;
            
        }
    }
}
