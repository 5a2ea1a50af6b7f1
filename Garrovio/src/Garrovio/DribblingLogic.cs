/*
 * Runs a five-lane dribbling minigame: the player steps between lanes -2 and 2 while rows of
 * normal, bonus and death nodes are laid out one wave at a time from a level pattern. Player
 * commands arrive through OnUserInput into a one-slot queue, which a small state machine drains
 * one command per movement. Each drained command updates the lane, the edge arrows and bonus
 * pickups. LateUpdate counts down each wave's duration and then moves the player forward and lays
 * out the next row. A death-node burst signal on the player's lane costs a ball and, outside
 * training, switches the game to the blocking phase. EnableLogic must run before play, because it
 * picks the pattern, builds the six node rows and registers the callbacks that the queue and the
 * waves depend on.
 */
using System.Collections.Generic;
using UnityEngine;
using Common.Fsm;
using Common.Utils;
using Common.Query;
using Common.Extensions;
using Garrovio.Data;
using Garrovio.Gameplay;
using Garrovio.Environment;
using Garrovio.Tutorial;

namespace Garrovio
{
public class DribblingLogic : GameplayLogic, IGameplayLogic
{
    #region Members

    /// <summary>
    /// 25 updates of 40 each add up to ONE_SECOND, 1000.
    /// </summary>
    public const int UPDATE_RATE       = 25;
    public const int FRAME_DELTA_TIME  = 40;
    public const int ONE_SECOND        = 1000;
    /// <summary>
    /// MIN_POSITION and MAX_POSITION bound currentPlayerPosition and are the keys of every row
    /// dictionary, so a lane is also a node index.
    /// </summary>
    private const int MAX_POSITION     = 2;
    private const int MIN_POSITION     = -2;
    private const int CUE_MAX          = 1;

    private const string IDLE          = "Idle";
    private const string TRIGGER       = "Trigger";
    private const string FINISH        = "Finish";

    private LevelType                               currentLeveltype;
    private PlayerMovementState                     currentMovementState;
    private int                                     currentPlayerPosition;
    private float                                   movementDelay;
    /// <summary>
    /// Created with capacity 1 in Awake, and OnUserInput uses that capacity as its limit, so at
    /// most one pending command is kept.
    /// </summary>
    private List<GameCommand>                       commandInputs;
    /// <summary>
    /// One dictionary per row, keyed by lane -2..2; InitializeValues fills rows 0 to 5 from the
    /// level pattern.
    /// </summary>
    private List<Dictionary<int, NodePositionType>> nodes;
    /// <summary>
    /// Same shape as nodes; an entry turns true once the bonus at that row and lane has been
    /// collected, so it is counted only once.
    /// </summary>
    private List<Dictionary<int, bool>>             bonusNodes;

    /// <summary>
    /// Serialized instance that ResolveCurrentLevel overwrites with Copy, so the chosen pattern is
    /// copied into this object instead of replacing it.
    /// </summary>
    [SerializeField]
    private DribblingLevelData          currentLevel;
    private GameCommand                 moveForwardCommand;
    private GameCommand                 stealCommand;
    private Dictionary<GameCommandType, float> ANIM_DURATIONS;
    private Fsm                         fsm;

    #endregion Members

    #region Class

    /// <summary>
    /// The two commands are shared instances, reused every time the player advances or a steal is
    /// reported to GameStateManager.
    /// </summary>
    public DribblingLogic()
    {
        moveForwardCommand  =  new GameCommand { Type = GameCommandType.FORWARD, FromPlayer = true };
        stealCommand        =  new GameCommand { Type = GameCommandType.STEAL,   FromPlayer = false };

        ANIM_DURATIONS = new Dictionary<GameCommandType, float>
        {
            { GameCommandType.LEFT,   0.5f },
            { GameCommandType.RIGHT,  0.5f },
            { GameCommandType.STEAL,  1.03f }
        };
    }

    protected override void Awake()
    {
        base.Awake();
        commandInputs = new List<GameCommand>( 1 );
        PrepareFsm();
    }

    void Start()
    {
        // Cached once here and only read by SFXHit to pick the sound set for training dribbling.
        currentLeveltype = Factory.Get<LevelManager>().LevelType;
    }

    protected override void Update()
    {
        // The pause check comes before base.Update, so neither the base logic nor the state
        // machine advances while paused.
        if ( IsPaused() )
        { return; }

        base.Update();

        if ( !fsm.Equals( null ) )
        {  fsm.Update();  }
    }
    private void LateUpdate()
    {
        // Waves only count down when a "GameIsPaused" resolver is registered and it reports false.
        if( !QuerySystem.HasResolver("GameIsPaused") || QuerySystem.Query<bool>("GameIsPaused") )
        { return; }

        // The timer runs only while the player is not mid-move and the level has a valid row, so a
        // move in progress holds the wave.
        if( currentMovementState == PlayerMovementState.WAITING_FOR_INPUT && currentLevel.IsActive && currentLevel.RowIndex >= 0 )
        {  UpdateCurrentWave( Time.deltaTime );  }
    }


    #endregion Class

    #region FSM

    /// <summary>
    /// Idle waits for a queued command and Trigger consumes one; OnMovementEnd and ProcessInput
    /// send FINISH or TRIGGER to move between them.
    /// </summary>
    private void PrepareFsm()
    {
        fsm                   =  new Fsm("DribblingControlsFsm");
        FsmState idle         =  fsm.AddState( IDLE );
        FsmState trigger      =  fsm.AddState( TRIGGER );

        idle.AddAction( new FsmDelegateAction(  idle, 
        (owner) =>{ return; },
        (owner) => {
            // This callback sends TRIGGER once a command is queued; fsm.Update in Update is what
            // drives it each frame.
            if( commandInputs.Count > 0 )
            {  owner.SendEvent( TRIGGER );  }
            return;
        }));

        trigger.AddAction( new FsmDelegateAction( trigger, 
        (owner) => {
            // The command is removed only after ProcessInput returns, so OnUserInput still sees it
            // as queued during processing.
            GameCommand gameCommand =  commandInputs[ 0 ];
            ProcessInput( gameCommand );
            commandInputs.RemoveAt( 0 );
            return;
        }));

        idle.AddTransition( TRIGGER, trigger );
        // The self-transition lets OnMovementEnd re-enter Trigger directly when another command
        // arrived during the move.
        trigger.AddTransition( TRIGGER, trigger );
        trigger.AddTransition( FINISH, idle );

        fsm.Start( IDLE );
    }

    #endregion FSM

    #region Public API

    /// <summary>
    /// Called through EnvironmentManager when a move finishes. It reopens input, then either
    /// processes the next queued command or returns the machine to Idle.
    /// </summary>
    public void OnMovementEnd()
    {
        currentMovementState  =  PlayerMovementState.WAITING_FOR_INPUT;

        // start reprocessing input
        if( commandInputs.Count > 0 )
        {  fsm.SendEvent( TRIGGER );  } 
        else
        {  fsm.SendEvent( FINISH );  }
    }
    
    public void OnUserInput( GameCommand command )
    {
        // Input that arrives during a move is dropped rather than buffered.
        if( currentMovementState != PlayerMovementState.WAITING_FOR_INPUT )
        { return; }

        // ignore input and commence shooting
        if (commandInputs.Count > 0 && commandInputs[0].Type == GameCommandType.SHOOT)
        {
            Debug.LogFormat(ColorExtension.LogHeader(ColorNames.yellow, "DribblingLogic::OnUserInput")
            + "Input BLOCKED! shoot action is already queued which currently has the highest priority.\n");
            return;
        }

        // input isnt valid anymore so shift queue and overwrite last index
        int inputCapacity  =  commandInputs.Capacity;
        // With capacity 1, a pending command is replaced by the newest one; for example, LEFT then
        // RIGHT before processing leaves only RIGHT.
        if( commandInputs.Count >= inputCapacity )
        {  commandInputs.RemoveAt( 0 );  }

        commandInputs.Add( command );
    }

    #endregion Public API

    #region Private API

    /// <summary>
    /// LEFT and RIGHT shift the lane by one and report the move, recheck bonus pickup on the new
    /// lane, then mark MOVING so no more input is taken until OnMovementEnd. A move past an edge
    /// sends FINISH instead, so the machine returns to Idle without waiting for a movement
    /// callback.
    /// </summary>
    private void ProcessInput( GameCommand command )
    {
        switch( command.Type )
        {
            case GameCommandType.LEFT:
                if( currentPlayerPosition > MIN_POSITION )
                {
                    currentPlayerPosition --;
                    GameStateManager.Instance.OnUserInput( command );
                    CheckBonusNodes();
                    currentMovementState =  PlayerMovementState.MOVING;
                }
                else
                {  fsm.SendEvent( FINISH );  }
                break;
            case GameCommandType.RIGHT:
                if( currentPlayerPosition < MAX_POSITION )
                {
                    currentPlayerPosition ++;
                    GameStateManager.Instance.OnUserInput( command );
                    CheckBonusNodes();
                    currentMovementState =  PlayerMovementState.MOVING;
                }
                else
                {  fsm.SendEvent( FINISH );  }
                break;
            case GameCommandType.SHOOT:
                GameStateManager.Instance.OnUserInput( command );
                break;
        }
        // The edge arrows are refreshed for both lane commands, even when the move was blocked at
        // an edge.
        switch( command.Type )
        {
            case GameCommandType.LEFT:
            case GameCommandType.RIGHT:
                ProcessUIArrows();
                break;
        }
    }

    private void ProcessUIArrows()
    {
        // The cast requires the current panel to be a UIPanelDribbling; any other panel type
        // throws here.
        UIPanelDribbling panel =  (UIPanelDribbling) Factory.Get<UIManager>().CurrentPanel;
        // Marker 0 is lit only at lane -2 and marker 1 only at lane 2; for example, moving from -1
        // to -2 lights marker 0 and clears marker 1.
        if( currentPlayerPosition == MIN_POSITION )
        {  panel.UpdateMarker( 0, true );  }
        else
        {  panel.UpdateMarker( 0, false );  }

        if( currentPlayerPosition == MAX_POSITION )
        {  panel.UpdateMarker( 1, true );  }
        else
        {  panel.UpdateMarker( 1, false );  }
    }

    #endregion Private API

    #region Listener Implementation

    /// <summary>
    /// Gives the row lists their starting empty state; InitializeValues clears and refills them
    /// each time the logic is enabled.
    /// </summary>
    public override void Initialize()
    {
        movementDelay   =  0.5f;
        nodes           =  new List<Dictionary<int, NodePositionType>>();
        bonusNodes      =  new List<Dictionary<int, bool>>();
    }

    public override void EnableLogic()
    {
        base.EnableLogic();
        InitializeValues();

        GameSignals.OnDeathNodeBurst.AddListener(OnDeathNodeBurst);
        EnvironmentManager.Instance.RegisterMoveEnd( OnMovementEnd );

        // A machine left in Trigger from an earlier session is sent back to Idle so the next
        // queued command fires a fresh TRIGGER.
        if( fsm != null && fsm.GetCurrentState().GetName().Equals( TRIGGER ) )
        {  fsm.SendEvent( FINISH );  }

        // TUTORIAL
        if (OneVOneTutorial.IsTargetLevel())
        { TutorialSignal.SHOW_ONEVONE_DUNKING_TUTORIAL.Dispatch(); }
    }

    public override void DisableLogic()
    {
        base.DisableLogic();
      
        // Undoes the listener and move-end registration made in EnableLogic, so repeated enable
        // and disable cycles do not stack callbacks.
        GameSignals.OnDeathNodeBurst.RemoveListener(OnDeathNodeBurst);
        EnvironmentManager.Instance.ResetMoveEnd();
    }

    private void OnDeathNodeBurst( Common.Signal.ISignalParameters parameters )
    {
        if( IsPaused() )
        { return; }

        // The signal parameter is a lane number -2..2; bursts outside that range are ignored.
        int nodePosition = (int) parameters.GetParameter("DribblingNodeIndex");

        if( nodePosition < MIN_POSITION || nodePosition > MAX_POSITION )
        { return; }

        // Only a burst on the player's lane counts as a hit; bursts on other lanes just play the
        // miss sound.
        if( currentPlayerPosition == nodePosition )
        {
            SFXHit( true );

            SessionData sessionData =  Factory.Get<SessionData>();
            sessionData.DeductBallCount();
            // CheckNextWave(false) reports the steal and checks the three-star goal but does not
            // advance the wave itself.
            CheckNextWave( false );

            // no interceptions in training mode
            if( !IsTrainingModule() )
            {
                if ( NeedsToShowSendWind() )
                {
                    ShowSecondWind(() =>
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.BLOCKING);
                    });
                }
                else
                { GameStateManager.Instance.ChangePhase( GamePhase.BLOCKING ); }
            }

            // The miss count is raised for every hit, in training too, after the phase change has
            // been requested.
            sessionData.DribblingBallMissCount.Value += 1;
        }
        else
        { SFXHit( false ); }
    }

    private void SFXHit( bool isHit )
    {
        if( isHit )
        {
            if( currentLeveltype == LevelType.TrainingDribbling )
            { Factory.Get<AudioPlayer>().PlaySFX( SFX.ArrowHit1, 1.0f ); }
            else
            { Factory.Get<AudioPlayer>().PlaySFX( SFX.HandHit1, 1.0f ); }
        }
        else 
        {
            // A miss makes a sound only in training dribbling; other level types stay silent.
            if( currentLeveltype == LevelType.TrainingDribbling )
            { Factory.Get<AudioPlayer>().PlaySFX( SFX.ArrowGround1, 1.0f ); }
        }
    }

    private void HandHit()
    {

    }

    private void ResolveCurrentLevel()
    {
        // Without a pattern pool, an error is logged and currentLevel keeps whatever data it
        // already had.
        if( Factory.Get<DribblingLevel>().HasPool )
        {
            // Difficulty always comes from the TrainingDribbling module entry, whatever the
            // current level type is.
            Difficulty diff = Factory.Get<LevelManager>().Level.GetModuleDifficulty( LevelType.TrainingDribbling ).Value;

            if( DribblingTutorial.IsTargetLevel() && DribblingTutorial.HasActiveTutorial() )
            {  
                // While the dribbling tutorial is active, the pattern named "DribblingTutorial" is
                // used in place of a random one.
                DribblingLevelData tutorialCase = Factory.Get<DribblingLevel>().dribblingPattens.Find( (DribblingLevelData p) => { return p.Name.Equals( "DribblingTutorial" ); } );
                currentLevel.Copy( tutorialCase );
            }
            else
            {  currentLevel.Copy(Factory.Get<DribblingLevel>().GetAndSetRandomDribblingPattern(diff)); }
        }
        else 
        {
            string errTag = ColorExtension.LogHeader(ColorNames.red, "[ERROR]");
            Debug.LogErrorFormat( "{0} DribblingLogic::ResolveCurrentLevel Empty Pool!\n", errTag);
        }
    }

    /// <summary>
    /// Resets state for a new run: input is reopened, a pattern is chosen, six rows are built from
    /// it and the player is put back in the middle lane before the first wave is laid out.
    /// </summary>
    private void InitializeValues()
    {
        currentMovementState = PlayerMovementState.WAITING_FOR_INPUT;

        // initialize fields
        ResolveCurrentLevel();

        System.Action<int> initializeNodeRow=  (int index) => 
        {
            NodePositionType[] row                             =  currentLevel.NodeRows( index );
            Dictionary<int, NodePositionType>    node     =  new Dictionary<int, NodePositionType>();

            nodes.Add( new Dictionary<int, NodePositionType>( 5 ) );
            // Pattern columns 0..4 map to lanes -2..2, so row[0] is the far left lane and row[4]
            // the far right.
            nodes[ index ][ -2 ]   =  row[ 0 ];
            nodes[ index ][ -1 ]   =  row[ 1 ];
            nodes[ index ][ 0 ]    =  row[ 2 ];
            nodes[ index ][ 1 ]    =  row[ 3 ];
            nodes[ index ][ 2 ]    =  row[ 4 ];

            bonusNodes.Add( new Dictionary<int, bool>( 5 ) );
            bonusNodes[ index ][ -2 ]   =  false;
            bonusNodes[ index ][ -1 ]   =  false;
            bonusNodes[ index ][ 0 ]    =  false;
            bonusNodes[ index ][ 1 ]    =  false;
            bonusNodes[ index ][ 2 ]    =  false;
            return;
        };

        // Both lists are cleared first, so the list index matches the row index passed to
        // initializeNodeRow.
        nodes.Clear();
        bonusNodes.Clear();
        initializeNodeRow( 0 );
        initializeNodeRow( 1 );
        initializeNodeRow( 2 );
        initializeNodeRow( 3 );
        initializeNodeRow( 4 );
        initializeNodeRow( 5 );

        // Reset runs before PlayNextWave, which increments the row index, so the first row shown
        // is the one after the reset index.
        currentLevel.Reset();
        currentPlayerPosition  =  0;
        PlayNextWave();
    }

    /// <summary>
    /// Restarts training with a new pattern and fresh rows, like InitializeValues, but leaves
    /// currentPlayerPosition where it is, so the player keeps their lane across loops.
    /// </summary>
    private void TrainingModuleLoop()
    {
        currentMovementState = PlayerMovementState.WAITING_FOR_INPUT;
        
        // initialize fields
        ResolveCurrentLevel();
        
        System.Action<int> initializeNodeRow=  ( int index ) => 
        {
            NodePositionType[] row                             =  currentLevel.NodeRows( index );
            Dictionary<int, NodePositionType>    node     =  new Dictionary<int, NodePositionType>();
            
            nodes.Add( new Dictionary<int, NodePositionType>( 5 ) );
            nodes[ index ][ -2 ]   =  row[ 0 ];
            nodes[ index ][ -1 ]   =  row[ 1 ];
            nodes[ index ][ 0 ]    =  row[ 2 ];
            nodes[ index ][ 1 ]    =  row[ 3 ];
            nodes[ index ][ 2 ]    =  row[ 4 ];
            
            bonusNodes.Add( new Dictionary<int, bool>( 5 ) );
            bonusNodes[ index ][ -2 ]   =  false;
            bonusNodes[ index ][ -1 ]   =  false;
            bonusNodes[ index ][ 0 ]    =  false;
            bonusNodes[ index ][ 1 ]    =  false;
            bonusNodes[ index ][ 2 ]    =  false;
            return;
        };
        
        nodes.Clear();
        bonusNodes.Clear();
        initializeNodeRow( 0 );
        initializeNodeRow( 1 );
        initializeNodeRow( 2 );
        initializeNodeRow( 3 );
        initializeNodeRow( 4 );
        initializeNodeRow( 5 );
        
        currentLevel.Reset();
        PlayNextWave();
    }

    /// <summary>
    /// Counts bonuses left uncollected on the outgoing row, moves to the next row, lays out all
    /// five nodes for it and then checks whether the player already stands on a bonus there.
    /// </summary>
    private void PlayNextWave()
    {
        CheckMissedTokens();
        int current = currentLevel.RowIndex;
        currentLevel.IncrementIndex();

        int prospective = currentLevel.RowIndex;
        // One arrow is queued for every wave, and ParseNode queues another for each death node in
        // the new row.
        EnvironmentManager.Instance.BoyPana.QueueArrow();

        ParseNode( MIN_POSITION );
        ParseNode( MIN_POSITION + 1 );

        ParseNode( 0 );

        ParseNode( MAX_POSITION - 1 );
        ParseNode( MAX_POSITION );

        CheckBonusNodes();
    }

    private void ParseNode( int nodePosition )
    {
        // out of range is a safe exit for rows which are not completionly filled
        // so it is safe to assume that any access that is invalid in rows is
        // are normal nodes
        NodePositionType nodePositionType = NodePositionType.NORMAL;
        // A row index outside the six built rows makes List throw ArgumentOutOfRangeException, and
        // that row is then treated as all normal.
        try { nodePositionType = nodes[ currentLevel.RowIndex ][ nodePosition ]; }
        catch( System.ArgumentOutOfRangeException ) { nodePositionType = NodePositionType.NORMAL; }

        switch( nodePositionType )
        {
            case NodePositionType.NORMAL:
                EnvironmentManager.Instance.DribblingPositionSet.SetNodeNormal(nodePosition);
                break;
            case NodePositionType.BONUS:
                EnvironmentManager.Instance.DribblingPositionSet.SetNodeBonus(nodePosition);
                break;
            case NodePositionType.DEATH:

                float cueDuration   =  currentLevel.CurrentDuration;
                // Timing arrays are indexed 0..4, so the lane is shifted by 2; for example, lane
                // -1 reads index 1.
                float cueDelay      =  currentLevel.NodeDelays[ currentLevel.RowIndex ][ nodePosition + 2 ];
                float burstDuration =  currentLevel.NodeDurations[ currentLevel.RowIndex ][ nodePosition + 2 ];

                EnvironmentManager.Instance.DribblingPositionSet.SetNodeDeath(nodePosition, cueDuration, cueDelay, burstDuration ); 
                EnvironmentManager.Instance.BoyPana.QueueArrow();
                break;
        }

    }

    /// <summary>
    /// Counts down the current wave and, once it has lapsed with the player on a normal or bonus
    /// node, advances the player. At the last wave it goes to the dunking phase outside training
    /// and restarts the loop in training; otherwise it lays out the next row. A player on a death
    /// node is left for OnDeathNodeBurst to handle.
    /// </summary>
    private void UpdateCurrentWave( float deltaTime )
    {
        GameProgressManager progressMgr =  Factory.Get<GameProgressManager>();
        PlayerData playerData           =  Factory.Get<PlayerData>();
        PositionIndicator node          =  EnvironmentManager.Instance.DribblingPositionSet.GetNode( currentPlayerPosition );
        NodePositionType nodeType       =  node.NodeType;

        currentLevel.DecrementDuration( deltaTime );

        if( currentLevel.HasLapsed  )
        {
            if( nodeType == NodePositionType.NORMAL || nodeType == NodePositionType.BONUS )
            {
                if( nodeType == NodePositionType.DEATH )
                {  CheckNextWave( true );  }
                else
                {
                    GameStateManager.Instance.OnUserInput( moveForwardCommand );

                    if( currentLevel.HasReachedMaxWaves )
                    {
                        if( !IsTrainingModule() )
                        {  GameStateManager.Instance.ChangePhase( GamePhase.DUNKING );  }
                        else
                        {  TrainingModuleLoop();  }
                    }
                    else
                    {
                        PlayNextWave();

                        LevelManager levelMgr =  Factory.Get<LevelManager>();
                        if( levelMgr.LevelType == LevelType.OneVersusOne )
                        {
                            // The shoot button needs at least two more waves; for example, with
                            // TotalWaves 8 it is offered up to RowIndex 6.
                            bool validCols =  currentLevel.RowIndex <= currentLevel.TotalWaves-2;
                            bool isShootNode= EnvironmentManager.Instance.CurrentNode.NodeType.Equals( Node.Type.SHOOT_POINT );
                            UIPanelDribbling dribblingPanel = (UIPanelDribbling) Factory.Get<UIManager>().CurrentPanel;
                            dribblingPanel.ShowShootingButton( isShootNode && validCols );

                            // TUTORIAL ASSERT
                            if ( isShootNode && OneVOneTutorial.IsTargetLevel() )
                            { TutorialSignal.SHOW_ONEVONE_TUTORIAL.Dispatch(); }
                        }
                    }

                    // Runs after the advance, so a bonus in the player's lane on the new row is
                    // collected without a move.
                    CheckBonusNodes();
                }
            }
        }
    
    }

    private void CheckMissedTokens()
    {
        // A lane counts as missed only if its node in the current row is a bonus that was never
        // collected; out-of-range rows count as nothing missed.
        System.Func<int, bool> isMissedNode = (colIndex) => {
            bool result = false;
            try
            { 
                NodePositionType type = this.nodes[ currentLevel.RowIndex ][ colIndex ];
                switch ( type ) 
                {
                    case NodePositionType.BONUS: { result = !this.bonusNodes[ currentLevel.RowIndex ][ colIndex ]; break; }
                    default: { result =  false; break; }
                }
            }
            catch( System.ArgumentOutOfRangeException ){ result = false; }
            return result;
        };

        // Raised once per wave advance, even when nothing was missed.
        Factory.Get<SessionData>().DribblingNextRowCount.Value += 1;

        if ( isMissedNode( MIN_POSITION ) )
        { Factory.Get<SessionData>().DribblingMissedToken.Value += 1; }
        if ( isMissedNode( MIN_POSITION + 1 ) )
        { Factory.Get<SessionData>().DribblingMissedToken.Value += 1; }
        if ( isMissedNode( 0 ) )
        { Factory.Get<SessionData>().DribblingMissedToken.Value += 1; }
        if ( isMissedNode( MAX_POSITION - 1 ) )
        { Factory.Get<SessionData>().DribblingMissedToken.Value += 1; }
        if ( isMissedNode( MAX_POSITION ) )
        { Factory.Get<SessionData>().DribblingMissedToken.Value += 1; }
    }

    /// <summary>
    /// Collects the bonus under the player on the current row, at most once per node. It is called
    /// after every lane move and every new wave.
    /// </summary>
    private void CheckBonusNodes()
    {
        bool hasCurrentNodeBonus  =  false;
        bool hasNodeBonus         =  false;

        try 
        {  
            hasCurrentNodeBonus   =  nodes[ currentLevel.RowIndex ][ currentPlayerPosition ].Equals( NodePositionType.BONUS );
            hasNodeBonus          =  bonusNodes[ currentLevel.RowIndex ][ currentPlayerPosition ];
        }
        catch( System.ArgumentOutOfRangeException )
        {
            // If the lookup fails, both flags stay false, so nothing is collected for that
            // position.
            Debug.LogFormat( "{0} CurrentWaveIndex:{1} NodePosition:{2} NodeCount:{3}\n",
                ColorExtension.LogHeader( ColorNames.red, "ERROR DribblingLogic::CheckBonusNodes"),
                currentLevel.RowIndex,
                currentPlayerPosition,
                nodes.Count );
        }

        if( hasCurrentNodeBonus
            && !hasNodeBonus )
        {
            bonusNodes[ currentLevel.RowIndex ][ currentPlayerPosition ] = true;

            // asser if we reached difficulty target
            Factory.Get<SessionData>().IncrementPerformanceCount();
            // Every collected bonus raises the performance count; once it reaches the
            // TrainingDribbling difficulty target, difficulty steps up.
            if ( Factory.Get<SessionData>().PerformanceCount >= Factory.Get<LevelManager>().Level.GetModuleDifficulty( LevelType.TrainingDribbling ).Target )
            {
                // at this point only trianing has Difficulty flags
                if ( IsTrainingModule() )
                { Factory.Get<LevelManager>().Level.NextDifficulty( LevelType.TrainingDribbling ); }
                else
                { Factory.Get<LevelManager>().Level.NextDifficulty(); }
            }

            EnvironmentManager.Instance.DribblingPositionSet.GetNode(currentPlayerPosition).ShowAcquire();

            // make sure this check is after the bonus logic: the star that reaches the goal ends the level, once
            if ( Factory.Get<SessionData>().PerformanceCount == Factory.Get<LevelManager>().Level.Star3Requirement )
            { ShowCutScene(); }
            // Counted only for a first-time collection, after the cutscene check.
            Factory.Get<SessionData>().DribblingCollectedToken.Value += 1;
        }
    }

    /// <summary>
    /// Handles the end of a wave caused by a hit. Outside training it reports a steal; in training
    /// it may show second wind, which then continues the loop. Otherwise it shows the cutscene if
    /// the three-star goal is met, or advances when playNextWave is true.
    /// </summary>
    private void CheckNextWave( bool playNextWave = true )
    {
        GameProgressManager progressMgr =  Factory.Get<GameProgressManager>();
        bool isNotTraining              =  !IsTrainingModule();
        if( isNotTraining )
        {  GameStateManager.Instance.OnUserInput( stealCommand );  }

        // there could be a conflict between the main 3star trigger
        // and the second wind trigger. Not sure which of those gets priority.
        if( !isNotTraining && NeedsToShowSendWind() )
        {
            // The callback repeats the advance-or-loop choice, so in training play resumes only
            // after second wind has been shown.
            ShowSecondWind(()=> { 
                if( currentLevel.HasReachedMaxWaves )
                { TrainingModuleLoop(); }
                else
                { PlayNextWave(); }
                return;
            });
        }
        else if( progressMgr.HasReachedThreeStarGoal( null ) )
        { ShowCutScene(); }
        else if( playNextWave )
        {
            if( currentLevel.HasReachedMaxWaves )
            {  TrainingModuleLoop();  }
            else
            {   PlayNextWave();  }
        }
    }
    #endregion Private API

}
}
