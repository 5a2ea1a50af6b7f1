/*
 * One ball of the ball catalogue (BallDataManager): its type, its database id, the model to
 * instantiate, and the optional dribble and shot effects that go with it.
 */
using System;
using UnityEngine;
using Garrovio.Environment;

namespace Garrovio
{
    [Serializable]
    public class BallData
    {
        [SerializeField] private BallType type;
        [SerializeField] private string dbId;
        [SerializeField] private GameObject ballPrefab;
        [SerializeField] private BallHitParticle dribbleVFX;
        [SerializeField] private BallShotParticle shotVFX;

        public BallType Type
        {
            get { return type; }
        }

        /// <summary>
        /// The ball's item id in the shop's database.
        /// </summary>
        public string DB_ID
        {
            get { return dbId; }
        }

        public GameObject BallPrefab
        {
            get { return ballPrefab; }
        }

        /// <summary>
        /// Null when the ball has no dribble effect.
        /// </summary>
        public BallHitParticle DribbleVFX
        {
            get { return dribbleVFX; }
        }

        /// <summary>
        /// Null when the ball has no shot effect.
        /// </summary>
        public BallShotParticle ShotVFX
        {
            get { return shotVFX; }
        }
    }
}
