/*
 * Base class for the two court players, built on Actor's movement. Initialize links each Character
 * to an opponent, and every Move, Teleport and sidestep notifies that opponent. The opponent
 * reacts only in DEFENCE, tracking the attacker's target position flattened to y = 0 and shifted
 * +1.3 on z. sideStepPosition counts net sidesteps and offsets later Move targets; Teleport clears
 * it. Both characters must be initialized with each other before moving, since every move calls
 * the opponent's reaction delegate.
 */
namespace Garrovio.Environment
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common.Utils;
    using Common.Signal;
    using Common.Signal.Environment;

    public class Character : Actor
    {
        /// <summary>
        /// DEFENCE makes the character follow its opponent's moves; OFFENCE is what HasBall reports
        /// as holding the ball.
        /// </summary>
        protected enum State { INACTIVE, DEFENCE, OFFENCE, SPECIAL_ANIMATION }
        public delegate void OnEventDelegate();


        /// <summary>
        /// The z offset a defender keeps from the attacker's target position when following or
        /// teleporting.
        /// </summary>
        const float DEFENDING_DISTANCE = 1.3f;

        /// <summary>
        /// The long lateral step distance, also used to space Move targets by sideStepPosition.
        /// SIDESTEP_SHORT_DISTANCE is used when useShort is set.
        /// </summary>
        const float SIDESTEP_DISTANCE = 1.3f;
        const float SIDESTEP_SHORT_DISTANCE = 0.85f;

        const float ANIM_DURATION = 1f;
        /// <summary>
        /// Base durations in seconds, divided by the speed argument. SIDESTEP_TIME at speed 2 lasts
        /// 0.27 s.
        /// </summary>
        const float SIDESTEP_TIME = 0.54f;
        const float SIDESTEP_TIME_DEFENSIVE = 0.41f;
        const float FORWARD_TIME = 0.54f;
        const float BACKWARD_TIME = 0.66f;

        protected const string ANIM_SIDESTEP_SPEED = "SidestepSpeed";
        protected const string ANIM_STATE_DEFAULT = "State_Default";
        protected const string ANIM_STATE_OFFENSIVE = "State_Offensive";
        protected const string ANIM_STATE_DEFENSIVE = "State_Defensive";
        protected const string ANIM_SHOOT = "Shooting";
        protected const string ANIM_BLOCK = "Blocking";
        protected const string ANIM_STEAL = "Stealing";
        protected const string ANIM_FAKESHOOT = "FakeShoot";
        protected const string ANIM_FAKELEFT = "FakeLeft";
        protected const string ANIM_FAKERIGHT = "FakeRight";
        protected const string ANIM_SURE_BLOCK = "SureBlock";
        protected const string ANIM_BLOCK_LEFT = "Block_Left";
        protected const string ANIM_BLOCK_RIGHT = "Block_Right";
        protected const string ANIM_MOVE_LEFT_LONG = "Move_Right_Flashy";
        protected const string ANIM_MOVE_RIGHT_LONG = "Move_Left_Flashy";
        const string ANIM_RESULT_WIN = "Win";
        const string ANIM_RESULT_LOSE = "Lose";

        

        [SerializeField]
        protected Transform ballPosition;
        public Transform BallPosition { get { return ballPosition; } }

        [SerializeField]
        protected Shadower shadow;

        int groupPositionIndex;
        protected int sideStepPosition;
        public int SideStepPosition { get { return sideStepPosition; } }

        protected Node currentNode;
        public Node CurrentNode
        {
            get { return currentNode; }
        }

        protected State currentState;
        public bool HasBall
        {
            get {return currentState == State.OFFENCE; }
        }

        /// <summary>
        /// Initialize binds these to the opponent's handlers, so the opponent's state decides
        /// whether it reacts.
        /// </summary>
        OnEventDelegate movementEnemyReaction;
        OnEventDelegate teleportEnemyReaction;
        OnEventDelegate sidestepEnemyReaction;

        Character opponent;

        OffensiveNodeGroup currentONodeGroup;

        Transform goalReferencePosition;

        
        /// <summary>
        /// This wires only the notifications from this side. State is set straight to INACTIVE
        /// without LoadState, so no default-state trigger is sent here.
        /// </summary>
        public virtual void Initialize(Character enemy, Transform courtPosition)
        {
            this.opponent = enemy;
            this.movementEnemyReaction = new OnEventDelegate(enemy.OnEnemyMoved);
            this.teleportEnemyReaction = new OnEventDelegate(enemy.OnEnemyTeleport);
            this.sidestepEnemyReaction = new OnEventDelegate(enemy.OnEnemySidestepped);
            this.goalReferencePosition = courtPosition;
            this.sideStepPosition = 0;

            this.currentState = State.INACTIVE;
        }

        /// <summary>
        /// Only a defender reacts; every other state ignores the attacker's move.
        /// </summary>
        public virtual void OnEnemyMoved()
        {
            switch (currentState)
            {
                case State.DEFENCE:
                    FollowEnemyBackwards();
                    break;
            }
        }

        public virtual void OnEnemyTeleport()
        {
            switch (currentState)
            {
                case State.DEFENCE:
                    TeleportToEnemy();
                    break;
            }
        }

        public virtual void OnEnemySidestepped()
        {
            switch (currentState)
            {
                case State.DEFENCE:
                    FollowEnemySidewards();
                    break;
            }
        }

        public void SetActive (bool active)
        {
            gameObject.SetActive(active);
            shadow.gameObject.SetActive(active);
        }

        /// <summary>
        /// The target is the node shifted along its right axis by 1.3 × sideStepPosition; for
        /// example, −1 puts it 1.3 units to the node's left. It always takes 0.54 s, then the
        /// opponent is notified.
        /// </summary>
        public void Move(Node node, OnMoveEnd movementEndDelegate)
        {
            currentMovementDirection = MovementDirection.FORWARD;
            currentNode = node;
            Vector3 target = node.transform.position;
            target += node.transform.right * SIDESTEP_DISTANCE * sideStepPosition;

            SetTargetPosition(target, SIDESTEP_TIME, movementEndDelegate);

            movementEnemyReaction();
        }

        /// <summary>
        /// Clears the lateral offset so the character lands exactly on the node. A defending
        /// opponent snaps in front of it.
        /// </summary>
        public void Teleport(Node node)
        {
            sideStepPosition = 0;
            currentNode = node;
            SetPosition(node.transform.position);

            teleportEnemyReaction();
        }

        public virtual void Shoot()
        {
            AnimateTimed(ANIM_SHOOT, ANIM_DURATION);
        }

        public void FakeShoot()
        {
            AnimationController.SetTrigger(ANIM_FAKESHOOT);
        }

        public void FakeLeft()
        {
            AnimationController.SetTrigger(ANIM_FAKELEFT);
        }

        public void FakeRight()
        {
            AnimationController.SetTrigger(ANIM_FAKERIGHT);
        }

        public void Block()
        {
            AnimateTimed(ANIM_BLOCK, ANIM_DURATION);
        }

        public virtual void Steal()
        {
            AnimateTimed(ANIM_STEAL, ANIM_DURATION);
        }

        public void SetDefending()
        {
            SetState(State.DEFENCE);
        }

        public void SetOffending()
        {
            SetState(State.OFFENCE);
        }

        public void SetResultAnim(bool win)
        {
            if (win)
                AnimationController.SetTrigger(ANIM_RESULT_WIN);
            else
                AnimationController.SetTrigger(ANIM_RESULT_LOSE);
        }

        /// <summary>
        /// Steps from TargetPosition, not the current transform position, along −right. It takes
        /// 0.54 s / speed outside DEFENCE and 0.41 s / speed in DEFENCE; speed 1.5 while defending
        /// gives about 0.27 s.
        /// </summary>
        public void SidestepLeft(bool useShort, OnMoveEnd movementEndDelegate, float speed)
        {
            currentMovementDirection = MovementDirection.LEFT;

            AnimationController.SetFloat(ANIM_SIDESTEP_SPEED, speed);

            SetTargetPosition(TargetPosition - (transform.right * (useShort ? SIDESTEP_SHORT_DISTANCE : SIDESTEP_DISTANCE))
                                , (currentState != State.DEFENCE ? SIDESTEP_TIME : SIDESTEP_TIME_DEFENSIVE) / speed
                                , movementEndDelegate
                                );
            // The counter changes only after the move is set up. Move reads it for the offset on
            // the next node.
            sideStepPosition--;

            sidestepEnemyReaction();
        }

        public void SidestepRight(bool useShort, OnMoveEnd movementEndDelegate, float speed)
        {
            currentMovementDirection = MovementDirection.RIGHT;

            AnimationController.SetFloat(ANIM_SIDESTEP_SPEED,  speed);

            SetTargetPosition(TargetPosition + (transform.right * (useShort ? SIDESTEP_SHORT_DISTANCE : SIDESTEP_DISTANCE))
                                , (currentState != State.DEFENCE ? SIDESTEP_TIME : SIDESTEP_TIME_DEFENSIVE) / speed
                                , movementEndDelegate
                                );
            sideStepPosition++;

            sidestepEnemyReaction();
        }

        void FollowEnemyBackwards()
        {
            currentMovementDirection = MovementDirection.BACKWARD;
            FollowEnemy(1.5f);
        }

        /// <summary>
        /// LEFT is chosen when the opponent's target lies at greater x, RIGHT otherwise. Speed 2
        /// makes the step take BACKWARD_TIME / 2 = 0.33 s.
        /// </summary>
        void FollowEnemySidewards()
        {
            Vector3 opponentPosition = opponent.TargetPosition;

            if (opponentPosition.x > transform.position.x)
                currentMovementDirection = MovementDirection.LEFT;
            else
                currentMovementDirection = MovementDirection.RIGHT;

            AnimationController.SetFloat(ANIM_SIDESTEP_SPEED, 2f);
            FollowEnemy(2f);
        }

        /// <summary>
        /// This passes no end callback, so a defender's follow move reports nothing when done. At
        /// speed 1.5 it takes 0.66 / 1.5 = 0.44 s.
        /// </summary>
        void FollowEnemy(float speed)
        {
            Vector3 opponentPosition = opponent.TargetPosition;
            opponentPosition.y = 0;
            opponentPosition.z += DEFENDING_DISTANCE;

            SetTargetPosition(opponentPosition, BACKWARD_TIME / speed, null);
        }

        

        /// <summary>
        /// Places the defender instantly at the same offset that FollowEnemy moves it to.
        /// </summary>
        protected virtual void TeleportToEnemy()
        {
            Vector3 opponentPosition = opponent.TargetPosition;
            opponentPosition.y = 0;
            opponentPosition.z += DEFENDING_DISTANCE;
            SetPosition(opponentPosition);
        }

        /// <summary>
        /// Setting the current state again does nothing. The new state is loaded before the old one
        /// is unloaded, and currentState changes last so UnloadState gets the old value.
        /// </summary>
        protected void SetState(State newState)
        {
            if (newState == currentState)
                return;

            LoadState(newState);
            UnloadState(currentState);

            currentState = newState;
        }

        void LoadState(State state)
        {
            switch(state)
            {
                case State.INACTIVE:
                    AnimationController.SetTrigger(ANIM_STATE_DEFAULT);
                    break;
                case State.DEFENCE:
                    AnimationController.SetTrigger(ANIM_STATE_DEFENSIVE);
                    SetFaceTarget(Vector3.back);
                    break;
                case State.OFFENCE:
                    AnimationController.SetTrigger(ANIM_STATE_OFFENSIVE);
                    SetFaceTarget(Vector3.forward);
                    break;
                // This state sends no animator trigger; it forces idle and resets rotation to
                // zero.
                case State.SPECIAL_ANIMATION:
                    SetPositionState(PositionState.IDLE);
                    transform.rotation = Quaternion.Euler(Vector3.zero);
                    break;
            }
        }

        void UnloadState(State state)
        {
            switch (state)
            {
                case State.INACTIVE:
                    
                    break;
                case State.DEFENCE:
                    
                    break;
                case State.OFFENCE:
                    
                    break;
            }
        }
    }
}
