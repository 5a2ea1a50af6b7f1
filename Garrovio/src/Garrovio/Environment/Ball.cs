/*
 * Controls a thrown ball. The ball stays kinematic until Shoot, Release or ShootAt hands it to
 * physics, and Stop makes it kinematic again and resets the ring. Initialize has to run after
 * Awake and before any shot: it stores the ring that Shoot and Stop use, and it spawns the mesh
 * that Explode hides and SetParent shows again. Shot velocities come from CalculateVelocity, which
 * solves for a fixed flight time. Effects are looked up by ShotVFXType, and a bounce-signal
 * listener plays a sound until the object is destroyed.
 */
using Garrovio.Data;
using Garrovio.Ring;
using Garrovio.VFX;
using Common.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Garrovio.Environment
{
    /// <summary>
    /// Awake also needs a TrailRenderer on the same object, and this attribute does not add one.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Ball : MonoBehaviour
    {
        /// <summary>
        /// Pairs a shot outcome with the particle system played for it. The pairs are filled in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public struct ShotVFX
        {
            public ShotVFXType Type;
            public ParticleSystem VFX;
        }

        public enum ShotVFXType {SUCCESS, SUCCESS_CLEAN, MISS, DUNK_EXPLOSION}



        /// <summary>
        /// Launch-angle bounds in degrees for BallisticVelocity, which doubles the aiming angle
        /// before clamping it into this range.
        /// </summary>
        [SerializeField]
        float minAngle = 40;
        [SerializeField]
        float maxAngle = 70;
        [SerializeField]
        float angle;

        GameObject activeBallMesh;

        [SerializeField]
        ParticleSystem explosion;

        [SerializeField]
        ParticleSystem blocked;

        [SerializeField]
        ShotVFX[] shotVFXs;
        Dictionary<ShotVFXType, ShotVFX> shotVFXDictionary;

        Rigidbody rigidbody;
        Ring ring;
        TrailRenderer trail;

        Vector3 baseScale;

        //Timed 
        float time = 1.2f;

        /// <summary>
        /// True while physics moves the ball, from a Shoot, Release or ShootAt until the next Stop
        /// or Explode.
        /// </summary>
        public bool IsActive
        {
            get 
            { 
                return !rigidbody.isKinematic;
            }
        }


        void Awake()
        {
            rigidbody = GetComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            trail = GetComponent<TrailRenderer>();
            trail.enabled = false;

            //Initialize VFX
            shotVFXDictionary = new Dictionary<ShotVFXType, ShotVFX>();
            // Dictionary.Add throws on a repeated Type, so each ShotVFXType may appear once in
            // shotVFXs. A type left out makes PlayShotVFX throw KeyNotFoundException.
            foreach(ShotVFX vfx in shotVFXs)
            {
                shotVFXDictionary.Add(vfx.Type, vfx);
            }
        }

        /// <summary>
        /// Each call spawns another mesh and more effect objects and adds another bounce listener,
        /// so a second call leaves two meshes and two sounds per bounce.
        /// </summary>
        public void Initialize(Ring ring, BallType ballType)
        {
            this.ring = ring;

            BallData ballData = Factory.Get<BallDataManager>().GetBallData(ballType);

            //Create Ball Mesh 
            activeBallMesh = GameObject.Instantiate(ballData.BallPrefab);
            activeBallMesh.transform.SetParent(transform);
            activeBallMesh.transform.localPosition = Vector3.zero;
            activeBallMesh.transform.localEulerAngles = Vector3.zero;

            //Balls Trail

            if (ballData.DribbleVFX != null)
            {
                // The dribble effect rides along as a child of the ball and plays on each bounce
                // signal.
                BallHitParticle dribbleVFX = GameObject.Instantiate(ballData.DribbleVFX);
                dribbleVFX.Initialize();
                dribbleVFX.transform.SetParent(transform);
                dribbleVFX.transform.localPosition = Vector3.zero;
            }

            //Ball Shot VFX
            if (ballData.ShotVFX != null && ring.NetAnimation != null)
            {
                // The shot effect is parented to the ring's net rather than the ball, so it plays
                // at the net on the shoot signal. It is skipped when the ring has no net
                // animation.
                BallShotParticle shotVFX = GameObject.Instantiate(ballData.ShotVFX);
                shotVFX.Initialize();
                shotVFX.transform.SetParent(ring.NetAnimation.transform);
                shotVFX.transform.localPosition = Vector3.zero;
                shotVFX.transform.localEulerAngles = Vector3.zero;
            }

            // SetParent keeps world scale, so reparenting changes localScale; SetParent with
            // resetScale puts this value back.
            baseScale = transform.localScale;

            //Listeners
            GameSignals.OnBallBounce.AddListener(PlayBounceSFX);
        }

        private void OnDestroy()
        {
            GameSignals.OnBallBounce.RemoveListener(PlayBounceSFX);
        }

        /// <summary>
        /// A made shot aims at ring.Target and a miss at ring.MissTarget. Either way the ball
        /// reaches its point after the fixed flight time, and ring.Shooting is told before the
        /// velocity is set.
        /// </summary>
        public void Shoot(bool success)
        {
            rigidbody.isKinematic = false;

            ring.Shooting();

            if (success)
                rigidbody.velocity = CalculateVelocity(ring.Target.position);
            else
                rigidbody.velocity = CalculateVelocity(ring.MissTarget);
        }

        public void Release()
        {
            rigidbody.isKinematic = false;
        }

        public void ShootAt(Vector3 targetPosition)
        {
            rigidbody.isKinematic = false;

            
            // Unlike Shoot, this applies a one-frame force scaled by distance with the default
            // ForceMode.Force. A target 2 units away gives a force of magnitude 200.
            rigidbody.AddForce((targetPosition - transform.position) * 100);
        }

        public void Stop()
        {
            rigidbody.isKinematic = true;
            ring.Reset();
        }

        /// <summary>
        /// Hides the mesh while the explosion plays; it stays hidden until SetParent shows it
        /// again. The miss signal is sent last.
        /// </summary>
        public void Explode()
        {
            Stop();

            Factory.Get<AudioPlayer>().PlaySFX(SFX.Gunshot, 1f);

            explosion.Play();
            activeBallMesh.SetActive(false);

            GameSignals.OnBallMiss.Dispatch();
        }

        public void PlayBlocked()
        {
            blocked.transform.position = transform.position;
            blocked.Play();
        }

        public void PlayShotVFX(ShotVFXType type)
        {
            shotVFXDictionary[type].VFX.Play();
        }

        public void PlayBounceSFX(Common.Signal.ISignalParameters parameters)
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.BallBounce1, 1f);
        }

        /// <summary>
        /// Also re-shows the mesh that Explode hid.
        /// </summary>
        public void SetParent(Transform parent, bool resetScale)
        {
            activeBallMesh.SetActive(true);
            transform.SetParent(parent);
            if(resetScale)
                transform.localScale = baseScale;
        }

        /// <summary>
        /// Solves p = p0 + v·t + ½·g·t² for v, with t = time (1.2 s) and no drag. Example: a target
        /// 6 units ahead on z at the same height, with gravity (0, −9.81, 0), gives v = (0, 5.886,
        /// 5).
        /// </summary>
        Vector3 CalculateVelocity(Vector3 targetPosition)
        {
            Vector3 targetPos = targetPosition;
            Vector3 startPos = transform.position;
            Vector3 gravity = Physics.gravity;

            Vector3 v = (targetPos - startPos) / time - 0.5f * gravity * time;
            return v;
        }

        /// <summary>
        /// Finds the launch speed for a given elevation using the range formula v = √(d·g / sin
        /// 2θ), with the distance adjusted by h / tan θ for height. Aim angles of 25° and 10° give
        /// 50° and 40° after the clamp. At 50° with a horizontal distance of 5 and no height
        /// difference, the speed is √(49.05 / 0.985) ≈ 7.06.
        /// </summary>
        Vector3 BallisticVelocity(Transform targetTransform, float targetAngle)
        {
            float theta = Mathf.Clamp(targetAngle * 2, minAngle, maxAngle);

            Vector3 dir = targetTransform.position - transform.position;  // get target direction
            float h = dir.y;  // get height difference
            dir.y = 0;  // retain only the horizontal direction
            float dist = dir.magnitude;  // get horizontal distance
            float a = theta * Mathf.Deg2Rad;  // convert angle to radians
            dir.y = dist * Mathf.Tan(a);  // set dir to the elevation angle
            dist += h / Mathf.Tan(a);  // correct for small height differences

                                       // calculate the velocity magnitude
            float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
            return vel * dir.normalized;
        }

        float TargetAngle(Transform targetTransform)
        {
            Vector3 toTarget = targetTransform.position - transform.position;
            Vector3 forwardDir = transform.forward;

            // The angle is unsigned, in degrees from 0 to 180, so left and right look the same.
            return Vector3.Angle(toTarget, forwardDir);
        }
    }
}
