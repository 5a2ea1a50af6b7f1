/*
 * Registers this level's waypoint manager and ring with Factory as the EnvironmentLevel on Awake
 * and clears that registration on OnDestroy, so other code can reach both through Factory while
 * the object lives.
 */
using System;
using Common.Utils;
using UnityEngine;

namespace Garrovio.Environment
{
    public class EnvironmentLevel : MonoBehaviour
    {
        #region Unity Editor-Based Variables

        [SerializeField]
        private WaypointManager waypointManager;

        [SerializeField]
        private Ring ring;

        #endregion

        #region Properties

        public WaypointManager WaypointManager { get { return waypointManager; } }
        public Ring Ring { get { return ring;} }

        #endregion

        #region Unity Instantiated Methods

        private void Awake()
        {
            Factory.Register<EnvironmentLevel>(this);
        }

        private void OnDestroy()
        {
            Factory.Clean<EnvironmentLevel>();
        }

        #endregion
    }
}
