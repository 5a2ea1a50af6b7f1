/*
 * An enemy character whose body is a model spawned at runtime. Awake indexes the inspector models
 * by EnemyType. SetEnemyModel spawns the chosen model and points the animator, ball position and
 * shadow at it, so it must run before any animation. Shots and long sidesteps are timed with
 * CoroutineHelper delays bound to this object.
 */
using Common.Utils;
using Common.Signal;
using UnityEngine;
using System.Collections.Generic;

namespace Garrovio.Environment
{
    public class Enemy : Character
    {
        const string ANIM_BLOCK_REACTION = "Block_React";
        const string ANIM_SHOOT_TRIGGER = "Shoot";

        [SerializeField]
        EnemyModel [] enemyPrefabs;

        Dictionary<EnemyType, EnemyModel> modelDictionary;
        EnemyModel activeModel;

        void Awake()
        {
            rigidbody = gameObject.GetComponent<Rigidbody>();
            currentMovementDirection = MovementDirection.FORWARD;

            modelDictionary = new Dictionary<EnemyType, EnemyModel>();
            // A repeated EnemyType throws here, and asking SetEnemyModel for a type not listed
            // throws KeyNotFoundException.
            foreach (EnemyModel model in enemyPrefabs)
            {
                modelDictionary.Add(model.Type, model);
            }
        }

        /// <summary>
        /// Each call adds another model and does not remove the previous one.
        /// </summary>
        public void SetEnemyModel(EnemyType type)
        {
            activeModel = GameObject.Instantiate(modelDictionary[type]);
            activeModel.transform.SetParent(this.transform);
            activeModel.transform.localPosition = Vector3.zero;
            activeModel.transform.localEulerAngles = Vector3.zero;

            animator = activeModel.GetComponent<Animator>();
            ballPosition = activeModel.BallPosition.transform;
            shadow.SetTarget(activeModel.MainBodyJoint);

            SetPositionState(PositionState.IDLE);
        }

        /// <summary>
        /// Declared virtual rather than override, so it hides Character.Shoot: a call through a
        /// Character-typed reference runs the base version instead.
        /// </summary>
        public virtual void Shoot()
        {
            animator.SetTrigger(ANIM_SHOOT_TRIGGER);
            // the shot clip's events, sent when the clip would send them: its start now, the ball's release 0.7 s in (as in the player's shot)
            GameSignals.OnEnemyShootStarted.Dispatch();
            Factory.Get<CoroutineHelper>().StartProcess(0.7f, () => { GameSignals.OnAnimationBallRelease.Dispatch(); GameSignals.OnShotBallRelease.Dispatch(); }, gameObject);
        }

		public void Blocked()
        {
            animator.SetBool(ANIM_BLOCK_REACTION, true);
        }

        public void SidestepLeft_Long(OnMoveEnd movementEndDelegate, float speed)
        {
            
            AnimationController.SetTrigger(ANIM_MOVE_LEFT_LONG);
            // The flashy animation plays for 1.03 s before the short sidestep moves the character,
            // and the opponent is notified only then.
            Factory.Get<CoroutineHelper>().StartProcess(1.03f, delegate { SidestepLeft(true, movementEndDelegate, speed); }, gameObject);
        }

        public void SidestepRight_Long(OnMoveEnd movementEndDelegate, float speed)
        {
            AnimationController.SetTrigger(ANIM_MOVE_RIGHT_LONG);
            Factory.Get<CoroutineHelper>().StartProcess(1.03f, delegate { SidestepRight(true, movementEndDelegate, speed); }, gameObject);
        }
    }
}
