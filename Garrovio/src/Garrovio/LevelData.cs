/*
 * Holds the full configuration of one level: its identity, environments and controls, the
 * opponent's stats, star goals and rewards, per-module tuning values and difficulty lists, and an
 * item pool. CreateFromXml fills it from a level XML document, and Create and Clone copy it field
 * by field. The difficulty lists are walked through the hidden index fields: Refresh resets them,
 * GetModuleDifficulty reads the current entry, and NextDifficulty advances it. The Foldout flags
 * also record which modules the level configures. XML loading sets a flag when that module's
 * elements appear, and Refresh empties the list of any module whose flag is false. Refresh should
 * run before GetModuleDifficulty, because loading leaves a module's difficulty list null when the
 * XML has no entries for it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

using MiniJSON;

using Common.Extensions;

namespace Garrovio
{
    /// <summary>
    /// Serializable lets Unity store and show the public fields, and HideInInspector keeps the
    /// difficulty index fields out of the inspector.
    /// </summary>
    [Serializable]
    public class LevelData : IFormatter
    {
        /// <summary>
        /// Element and attribute names that CreateFromXml matches by exact, case-sensitive
        /// comparison against the XML. The Level element's Name, Type, Phase and EnemyType
        /// attributes give the level's identity.
        /// </summary>
        public const string LEVEL = "Level";

        /// <summary>
        /// The loader matches this element but reads nothing from it; only the elements nested
        /// inside carry data. Each Environment or Control element adds its Name attribute to a
        /// list, so repeated elements give several entries.
        /// </summary>
        public const string LEVEL_DATA = "LevelData";
        public const string ENVIRONMENT = "Environment";
        public const string CONSTROLS = "Control";

        /// <summary>
        /// The Enemy element carries the four stat attributes, and the Movement element carries the
        /// movement attributes.
        /// </summary>
        public const string ENEMY = "Enemy";
        public const string MOVEMENT = "Movement";

        /// <summary>
        /// The loader matches Goals but reads nothing from it. Each goal element below carries a
        /// Value attribute parsed as an int. The stats reward elements also carry a Stats attribute
        /// and may repeat, each adding one entry.
        /// </summary>
        public const string GOALS = "Goals";
        public const string PERFORMANCE_BAR_UNITS = "PerformanceBarUnits";
        public const string BALL_COUNT = "BallCount";
        public const string STAR_1_REQUIREMENT = "Star1Requirement";
        public const string STAR_2_REQUIREMENT = "Star2Requirement";
        public const string STAR_3_REQUIREMENT = "Star3Requirement";
        public const string STAR_1_CASH_REWARD = "Star1CashReward";
        public const string STAR_2_CASH_REWARD = "Star2CashReward";
        public const string STAR_3_CASH_REWARD = "Star3CashReward";

        public const string STAR_1_PEARL_REWARD = "Pearl1Reward";
        public const string STAR_2_PEARL_REWARD = "Pearl2Reward";
        public const string STAR_3_PEARL_REWARD = "Pearl3Reward";

        public const string REGULAR_REWARD = "RegularReward";

        public const string STAR_1_STATS_REWARD = "Star1StatsReward";
        public const string STAR_2_STATS_REWARD = "Star2StatsReward";
        public const string STAR_3_STATS_REWARD = "Star3StatsReward";

        /// <summary>
        /// The loader matches Parameters but reads nothing from it. The tuning elements below carry
        /// a Value attribute parsed as a float, or as a double for BlockingWaitDuration. The
        /// difficulty sequence elements may repeat, and each appends one entry.
        /// </summary>
        public const string PARAMETERS = "Parameters";

        public const string SHOOTING_SWIPE_LENGTH_AREA_ALLOWANCE = "ShootingSwipeLengthAreaAllowance";
        public const string SHOOTING_INITIAL_SWIPE_LENGTH = "ShootingInitialSwipeLength";
        public const string SHOOTING_METER_DURATION = "ShootingMeterDuration";
        public const string SHOOTING_PATTERN_VARIATION = "ShootingPatternVariation";

        public const string DRIBBLING_MOVEMENT_SPEED = "DribblingMovementSpeed";
        public const string DRIBBLING_RESPONSIVENESS = "DribblingResponsiveness";
        public const string DRIBBLING_PROJECTILE_MINIMUM_SPEED = "DribblingProjectileMinimumSpeed";
        /// <summary>
        /// The loader compares element names with the string value, not the constant's name, so the
        /// XML must use exactly this spelling.
        /// </summary>
        public const string DRIBBLING_PROJECTIME_MAXIMUM_SPEED = "DribblingProjectileMaximunSpeed";
        public const string DRIBBLING_ATTACK_SEQUENCE_DIFFICULTY = "DribblingAttackSequenceDifficulty";
        public const string DRIBBLING_POSITION_TOKEN_SEQUENCE_DIFFICULTY = "DribblingPositionTokenSequenceDifficulty";

        public const string DUNKING_TRACE_TIME_WINDOW = "DunkingTraceTimeWindow";
        public const string DUNKING_LIKENESS_ALLOWANCE = "DunkingLikenessAllowance";
        public const string DUNKING_SEQUENCE_DIFFICULTY = "DunkingSequenceDifficulty";

        public const string BLOCKING_OPPONENT_AI_DIFFICULTY = "BlockingOpponentAIDifficulty";
        public const string BLOCKING_WAIT_DURATION = "BlockingWaitDuration";

        //SUBITEMS
        public const string NAME = "Name";
        /// <summary>
        /// Attribute names read off elements. Value holds the number for most goal and parameter
        /// elements, and Difficulty pairs with Value on each DunkingTraceTimeWindow element.
        /// </summary>
        public const string TYPE = "Type";
        public const string ENEMY_TYPE = "EnemyType";
        public const string PHASE = "Phase";
        public const string VALUE = "Value";
        public const string DIFFICULTY = "Difficulty";

        /// <summary>
        /// Attribute names on the Enemy element; each one is parsed as an int into the matching
        /// CharacterData field.
        /// </summary>
        public const string SHOOTING = "Shooting";
        public const string DUNKING = "Dunking";
        public const string DRIBBLING = "Dribbling";
        public const string DEFENSE = "Defense";

        /// <summary>
        /// Attribute names on the Movement element; only enemyMovement is read, into
        /// Enemy.movementSpeed.
        /// </summary>
        public const string PLAYER_MOVE = "playerMovement";
        public const string ENEMY_MOVE = "enemyMovement";

        /// <summary>
        /// Identity fields, filled from the Level element's attributes.
        /// </summary>
        public string Name;
        public LevelType Type;
        public EnemyType EnemyType;
        public Garrovio.Gameplay.GamePhase Phase;

        //ENVIRONMENTS
        public List<string> Environments;
        public List<string> Controls;

        //OPPONENT
        public CharacterData Enemy;    //<! enemy values (shoot, dunk, dribble, defense) [1-10]

        //GOALS
        public bool FoldoutGoals;
        /// <summary>
        /// Goal values, filled from their own elements; any that is absent from the XML stays 0.
        /// </summary>
        public int PerformanceBarUnits;
        public int BallCount;
        /// <summary>
        /// One requirement and one reward of each kind per star tier, each read from a separate
        /// element.
        /// </summary>
        public int Star1Requirement;
        public int Star2Requirement;
        public int Star3Requirement;
        public int Star1CashReward;
        public int Star2CashReward;
        public int Star3CashReward;

        public int Star1PearlReward;
        public int Star2PearlReward;
        public int Star3PearlReward;

        /// <summary>
        /// Filled from the element named RegularReward, not RegularCashReward.
        /// </summary>
        public int RegularCashReward;

        /// <summary>
        /// The XML loader creates all three lists before parsing, so they are non-null after
        /// loading even when the file has no entries for them.
        /// </summary>
        public List<StatsReward> Star1StatsRewards;
        public List<StatsReward> Star2StatsRewards;
        public List<StatsReward> Star3StatsRewards;

        //SHOOTING PARAMETERS
        public bool FoldoutShooting;
        /// <summary>
        /// Shooting tuning values, each read as a float from its own element; any that is absent
        /// stays 0.
        /// </summary>
        public float ShootingSwipeLengthAreaAllowance;
        public float ShootingInitialSwipeLength;
        public float ShootingMeterDuration;
        public float ShootingPatternVariation;

        //DRIBBLING PARAMETERS
        public bool FoldoutDribbling;
        public float DribblingMovementSpeed;
        public float DribblingResponsiveness;
        public float DribblingProjectileMinimumSpeed;
        public float DribblingProjectileMaximunSpeed;
        /// <summary>
        /// An ordered list of difficulty stages walked through DribblingDifficultyIndex. After XML
        /// loading it stays null if the file has no entries for it, until Refresh replaces it.
        /// </summary>
        public List<Probability> DribblingDifficulties;

        //DUNKING PARAMETERS
        public bool FoldoutDunking;
        /// <summary>
        /// DunkingTraceTimeWindow looks entries up by difficulty; if two entries share a
        /// difficulty, only the first in list order is used.
        /// </summary>
        public List<DifficultyAllowance> DunkingTraceTimeWindows;    //<! not being considered as difficulty choice in FTUE 
        public float DunkingLikenessAllowance;   //<! not being considered as difficulty choice in FTUE 
        public List<Probability> DunkingDifficulties;

        //BLOCKING PARAMETERS
        public bool FoldoutBlocking;
        /// <summary>
        /// Keeps this starting value unless the XML has a BlockingWaitDuration element.
        /// </summary>
        public double BlockingWaitDuration = 2.0f;   //<! not being considered as difficulty choice in FTUE 
        public List<Probability> BlockingDifficulties;

        /// <summary>
        /// The constructor creates this pool; a Pool element in the XML replaces it with a new pool
        /// that has an empty item list.
        /// </summary>
        public PoolItemData Pool;

        /// <summary>
        /// Current positions in the three difficulty lists. Refresh resets them to 0,
        /// NextDifficulty advances them, and GetModuleDifficulty clamps them and writes the result
        /// back.
        /// </summary>
        [HideInInspector] public int DribblingDifficultyIndex;
        [HideInInspector] public int DunkingDifficultyIndex;
        [HideInInspector] public int BlockingDifficultyIndex;

        /// <summary>
        /// Only the pool is created here. The lists and Enemy stay null until a loader or Create
        /// assigns them.
        /// </summary>
        public LevelData()
        {
            Pool = new PoolItemData();
        }

        /// <summary>
        /// Returns the trace-time duration of the first window whose difficulty matches. If the
        /// list is null or empty, or no entry matches, it logs an error and returns 10.
        /// </summary>
        public float DunkingTraceTimeWindow(Difficulty difficulty)
        {
            if (DunkingTraceTimeWindows == null || DunkingTraceTimeWindows.Count <= 0)
            {
                Debug.LogErrorFormat("{0} LevelData::DunkingTraceTimeWindow Windows are null or empty! Level:{1} Difficulty:{2}. Returning default value. 10.0f\n", "[ERROR]".LogHeader(ColorNames.red), Name, difficulty);
                return 10.0f;
            }

            // This check guarantees that Find below has a match.
            if (!DunkingTraceTimeWindows.Exists(d => d.difficulty == difficulty))
            {
                Debug.LogErrorFormat("{0} LevelData::DunkingTraceTimeWindow No equivalent difficulty found! Level:{1} Difficulty:{2}. Returning default value. 10.0f\n", "[ERROR]".LogHeader(ColorNames.red), Name, difficulty);
                return 10.0f;
            }

            DifficultyAllowance _allowance = DunkingTraceTimeWindows.Find(d => d.difficulty == difficulty);

            return _allowance.Duration;
        }
        
        #region PROPERTIES
        /// <summary>
        /// Returns the current difficulty stage for the module of the given type, which defaults to
        /// dribbling. The lists must be non-null, as they are after Refresh. An empty list, or any
        /// type other than the three training types, reaches the assertion and returns null.
        /// </summary>
        public Probability GetModuleDifficulty(LevelType type = LevelType.TrainingDribbling)
        {
            switch (type)
            {
                case LevelType.TrainingDribbling:

                    if(DribblingDifficulties.Count > 0)
                    {
                        // The clamped index is stored back, so an out-of-range index stays
                        // corrected. For example, with 3 entries and an index of 5, the index
                        // becomes 2 and entry 2 is returned.
                        DribblingDifficultyIndex = Mathf.Clamp(DribblingDifficultyIndex, 0, DribblingDifficulties.Count - 1);
                        return DribblingDifficulties[DribblingDifficultyIndex];
                    }
                    break;

                case LevelType.TrainingBlocking:

                    if(BlockingDifficulties.Count > 0)
                    {
                        BlockingDifficultyIndex = Mathf.Clamp(BlockingDifficultyIndex, 0, BlockingDifficulties.Count - 1);
                        return BlockingDifficulties[BlockingDifficultyIndex];
                    }
                    break;

                case LevelType.TrainingDunking:
                    
                    if(DunkingDifficulties.Count > 0)
                    {
                        DunkingDifficultyIndex = Mathf.Clamp(DunkingDifficultyIndex, 0, DunkingDifficulties.Count - 1);
                        return DunkingDifficulties[DunkingDifficultyIndex];
                    }
                    break;
            }

            Assertion.Assert(false);
            return null;
        }

        /// <summary>
        /// Advances all three modules one stage at once and stops on each list's last entry. For
        /// example, with 3 entries, an index of 1 becomes 2, and an index of 2 stays 2.
        /// </summary>
        public void NextDifficulty()
        {
            DribblingDifficultyIndex = Mathf.Clamp(DribblingDifficultyIndex + 1, 0, DribblingDifficulties.Count - 1);
            BlockingDifficultyIndex = Mathf.Clamp(BlockingDifficultyIndex + 1, 0, BlockingDifficulties.Count - 1);
            DunkingDifficultyIndex = Mathf.Clamp(DunkingDifficultyIndex + 1, 0, DunkingDifficulties.Count - 1);
        }

        /// <summary>
        /// Advances only the module matching type, with the same clamping. Any other type leaves
        /// all three indexes unchanged.
        /// </summary>
        public void NextDifficulty(LevelType type)
        {
            switch (type)
            {
                case LevelType.TrainingDribbling:
                    DribblingDifficultyIndex = Mathf.Clamp(DribblingDifficultyIndex + 1, 0, DribblingDifficulties.Count - 1);
                    break;

                case LevelType.TrainingBlocking:
                    BlockingDifficultyIndex = Mathf.Clamp(BlockingDifficultyIndex + 1, 0, BlockingDifficulties.Count - 1);
                    break;

                case LevelType.TrainingDunking:
                    DunkingDifficultyIndex = Mathf.Clamp(DunkingDifficultyIndex + 1, 0, DunkingDifficulties.Count - 1);
                    break;
            }
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Readies the difficulty lists for play. A module whose Foldout flag is true and whose
        /// list has entries gets each entry's own Refresh and restarts at stage 0. Any other module
        /// gets a new empty list, so no list is null afterwards.
        /// </summary>
        public void Refresh()
        {
            // A false flag discards the list even when it holds entries. In the discard branch the
            // index is not reset.
            if (FoldoutDribbling && DribblingDifficulties != null && DribblingDifficulties.Count > 0)
            {
                DribblingDifficulties.ForEach(p => p.Refresh());
                DribblingDifficultyIndex = 0;
            }
            else
                DribblingDifficulties = new List<Probability>();

            if (FoldoutDunking && DunkingDifficulties != null && DunkingDifficulties.Count > 0)
            {
                DunkingDifficulties.ForEach(p => p.Refresh());
                DunkingDifficultyIndex = 0;
            }
            else
                DunkingDifficulties = new List<Probability>();

            if (FoldoutBlocking && BlockingDifficulties != null && BlockingDifficulties.Count > 0)
            {
                BlockingDifficulties.ForEach(p => p.Refresh());
                BlockingDifficultyIndex = 0;
            }
            else
                BlockingDifficulties = new List<Probability>();
        }
        #endregion

        #region HELPER
        /// <summary>
        /// Builds a separate LevelData through Create, with its own lists and its own Enemy object.
        /// </summary>
        public LevelData Clone()
        {
            return Create(this);
        }
        #endregion
        #region CREATOR

        /// <summary>
        /// Copies source into a new instance. source must have non-null Enemy and Pool, and
        /// non-null Environments and Controls, because AddRange throws ArgumentNullException on
        /// null. A null or empty list in source becomes a new empty list in the copy.
        /// </summary>
        public static LevelData Create(LevelData source)
        {
            LevelData _instance = new LevelData();
            _instance.Enemy = new CharacterData();
            _instance.Environments = new List<string>();
            _instance.Controls = new List<string>();
            _instance.DunkingTraceTimeWindows = new List<DifficultyAllowance>();

            //lets copy values from source
            _instance.Environments.AddRange(source.Environments);
            // The copy gets its own list objects, so adding or removing environments or controls
            // on the copy leaves the source's lists as they are.
            _instance.Controls.AddRange(source.Controls);

            // Only these five enemy fields are carried over, into the new CharacterData created
            // above.
            _instance.Enemy.Shooting = source.Enemy.Shooting;
            _instance.Enemy.Dunking = source.Enemy.Dunking;
            _instance.Enemy.Dribbling = source.Enemy.Dribbling;
            _instance.Enemy.Defense = source.Enemy.Defense;
            _instance.Enemy.movementSpeed = source.Enemy.movementSpeed;

            // Every Foldout flag on the copy is set true, so a later Refresh keeps each difficulty
            // list that has entries.
            _instance.FoldoutGoals = true;
            _instance.Name = source.Name;
            _instance.Type = source.Type;
            _instance.EnemyType = source.EnemyType;
            _instance.Phase = source.Phase;
            _instance.FoldoutGoals = true;
            _instance.PerformanceBarUnits = source.PerformanceBarUnits;
            _instance.BallCount = source.BallCount;
            _instance.Star1Requirement = source.Star1Requirement;
            _instance.Star2Requirement = source.Star2Requirement;
            _instance.Star3Requirement = source.Star3Requirement;
            _instance.Star1CashReward = source.Star1CashReward;
            _instance.Star2CashReward = source.Star2CashReward;
            _instance.Star3CashReward = source.Star3CashReward;

            _instance.Star1PearlReward = source.Star1PearlReward;
            _instance.Star2PearlReward = source.Star2PearlReward;
            _instance.Star3PearlReward = source.Star3PearlReward;

            _instance.RegularCashReward = source.RegularCashReward;

            // Each stats reward is rebuilt as a new StatsReward carrying its Type and Value, so
            // changing an entry on the copy leaves the source's entry unchanged.
            if (source.Star1StatsRewards == null || source.Star1StatsRewards.Count <= 0)
            {
                _instance.Star1StatsRewards = new List<StatsReward>();
            }
            else
            {
                _instance.Star1StatsRewards = new List<StatsReward>(source.Star1StatsRewards.Count);
                source.Star1StatsRewards.ForEach(s => {

                    StatsReward _copyStatsReward = new StatsReward();

                    _copyStatsReward.Type = s.Type;
                    _copyStatsReward.Value = s.Value;

                    _instance.Star1StatsRewards.Add(_copyStatsReward);
                });
            }

            if (source.Star2StatsRewards == null || source.Star2StatsRewards.Count <= 0)
            {
                _instance.Star2StatsRewards = new List<StatsReward>();
            }
            else
            {
                _instance.Star2StatsRewards = new List<StatsReward>(source.Star2StatsRewards.Count);
                source.Star2StatsRewards.ForEach(s => {

                    StatsReward _copyStatsReward = new StatsReward();

                    _copyStatsReward.Type = s.Type;
                    _copyStatsReward.Value = s.Value;

                    _instance.Star2StatsRewards.Add(_copyStatsReward);
                });
            }

            if (source.Star3StatsRewards == null || source.Star3StatsRewards.Count <= 0)
            {
                _instance.Star3StatsRewards = new List<StatsReward>();
            }
            else
            {
                _instance.Star3StatsRewards = new List<StatsReward>(source.Star3StatsRewards.Count);
                source.Star3StatsRewards.ForEach(s => {

                    StatsReward _copyStatsReward = new StatsReward();

                    _copyStatsReward.Type = s.Type;
                    _copyStatsReward.Value = s.Value;

                    _instance.Star3StatsRewards.Add(_copyStatsReward);
                });
            }

            _instance.FoldoutShooting = true;
            _instance.ShootingSwipeLengthAreaAllowance = source.ShootingSwipeLengthAreaAllowance;
            _instance.ShootingInitialSwipeLength = source.ShootingInitialSwipeLength;
            _instance.ShootingMeterDuration = source.ShootingMeterDuration;
            _instance.ShootingPatternVariation = source.ShootingPatternVariation;

            _instance.FoldoutDribbling = true;
            _instance.DribblingMovementSpeed = source.DribblingMovementSpeed;
            _instance.DribblingResponsiveness = source.DribblingResponsiveness;
            _instance.DribblingProjectileMinimumSpeed = source.DribblingProjectileMinimumSpeed;
            _instance.DribblingProjectileMaximunSpeed = source.DribblingProjectileMaximunSpeed;

            if (source.DribblingDifficulties == null || source.DribblingDifficulties.Count <= 0)
            {
                _instance.DribblingDifficulties = new List<Probability>();
            }
            else
            {
                _instance.DribblingDifficulties = new List<Probability>(source.DribblingDifficulties.Count);
                source.DribblingDifficulties.ForEach(p => {
                    // Each Probability is rebuilt from its ToString text through the same string
                    // constructor the XML loader uses.
                    _instance.DribblingDifficulties.Add(new Probability(p.ToString()));
                });
            }

            _instance.FoldoutDunking = true;
            _instance.DunkingLikenessAllowance = source.DunkingLikenessAllowance;

            if (source.DunkingTraceTimeWindows == null || source.DunkingTraceTimeWindows.Count <= 0)
            {
                _instance.DunkingTraceTimeWindows = new List<DifficultyAllowance>();
            }
            else
            {
                _instance.DunkingTraceTimeWindows = new List<DifficultyAllowance>(source.DunkingTraceTimeWindows.Count);
                source.DunkingTraceTimeWindows.ForEach(p => {
                    // Each window is rebuilt through its constructor from its Difficulty and
                    // Duration.
                    _instance.DunkingTraceTimeWindows.Add(new DifficultyAllowance(p.Difficulty, p.Duration));
                });
            }

            if (source.DunkingDifficulties == null || source.DunkingDifficulties.Count <= 0)
            {
                _instance.DunkingDifficulties = new List<Probability>();
            }
            else
            {
                // The copy gets a new list filled from the array, so adding or removing entries on
                // the copy leaves the source list as it is.
                Probability[] _source = new Probability[source.DunkingDifficulties.Count];
                source.DunkingDifficulties.CopyTo(_source);
                _instance.DunkingDifficulties = new List<Probability>(_source);
            }

            _instance.FoldoutBlocking = true;
            if (source.BlockingDifficulties == null || source.BlockingDifficulties.Count <= 0)
            {
                _instance.BlockingDifficulties = new List<Probability>();
            }
            else
            {
                Probability[] _source = new Probability[source.BlockingDifficulties.Count];
                source.BlockingDifficulties.CopyTo(_source);
                _instance.BlockingDifficulties = new List<Probability>(_source);
            }
            _instance.BlockingWaitDuration = Double.Parse(source.BlockingWaitDuration.ToString());

            // The pool is copied through its own Clone, so source.Pool must not be null.
            _instance.Pool = source.Pool.Clone();

            // The difficulty indexes are not copied, so the copy starts at stage 0 of every list.
            return _instance;
        }

        /// <summary>
        /// Parses the text with MiniJSON and passes the resulting dictionary on. A JSON document
        /// whose top level is not an object makes the cast throw InvalidCastException.
        /// </summary>
        public static LevelData CreateFrom(string json)
        {
            Dictionary<string, object> _dict = (Dictionary<string, object>)Json.Deserialize(json);
            return CreateFrom(_dict);
        }

        public static LevelData CreateFrom(Dictionary<string, object> dict)
        {
            return null;
        }

        /// <summary>
        /// Wraps the XML string in a StringReader and parses it through the reader overload.
        /// </summary>
        public static LevelData CreateFromXml(string xml)
        {
            XmlTextReader _reader = null;
            try
            {
                _reader = new XmlTextReader(new System.IO.StringReader(xml));
                return CreateFromXml(_reader);
            }
            finally
            {
                if (_reader != null)
                {
                    _reader.Close();
                }
            }
        }

        /// <summary>
        /// Reads the document element by element and switches on each element's name. Values are
        /// taken from that element's attributes, and nesting is not checked, so a matching element
        /// is read wherever it appears. A required attribute that is missing makes ToString or
        /// Parse throw, which ends the load. The reader is closed on exit, whether the load
        /// succeeds or fails.
        /// </summary>
        public static LevelData CreateFromXml(XmlTextReader xmlReader)
        {
            LevelData _instance = new LevelData();
            _instance.Star1StatsRewards = new List<StatsReward>();
            _instance.Star2StatsRewards = new List<StatsReward>();
            _instance.Star3StatsRewards = new List<StatsReward>();
            _instance.Enemy = new CharacterData();
            _instance.Environments = new List<string>();
            _instance.Controls = new List<string>();

            try
            {
                // With no resolver, the reader does not fetch external resources that the document
                // refers to.
                xmlReader.XmlResolver = null;
                _instance.FoldoutGoals = true;
                while (xmlReader.Read())
                {
                    // Only element start nodes carry the attributes this loader reads; text, end
                    // tags and other nodes are skipped.
                    if (xmlReader.NodeType != XmlNodeType.Element)
                        continue;

                    switch (xmlReader.Name)
                    {
                        case LEVEL:
                            _instance.Name = xmlReader[NAME];
                            // Type and Phase are converted from the attribute strings by the
                            // ToEnum extension.
                            _instance.Type = xmlReader[TYPE].ToEnum<LevelType>();
                            _instance.Phase = xmlReader[Garrovio.LevelData.PHASE].ToEnum<Garrovio.Gameplay.GamePhase>();

                            Debug.LogFormat("{0} Creating Level. Name:{1}\n", "LevelData::CreateFromXml".LogHeader(ColorNames.green), _instance.Name);

                            // If reading EnemyType throws ArgumentNullException, the level falls
                            // back to the Gasti enemy type.
                            try
                            {
                                _instance.EnemyType = xmlReader[Garrovio.LevelData.ENEMY_TYPE].ToEnum<EnemyType>();
                            }
                            catch (ArgumentNullException)
                            {
                                _instance.EnemyType = Garrovio.EnemyType.Gasti;
                            }

                        break;

                        case LEVEL_DATA:
                            break;

                        case ENVIRONMENT:
                            _instance.Environments.Add(xmlReader[NAME]);
                            break;

                        case CONSTROLS:
                            _instance.Controls.Add(xmlReader[NAME]);
                            break;

                        case ENEMY:
                            // Int32.Parse uses the current culture's number format. A missing
                            // attribute gives null, and calling ToString on null throws
                            // NullReferenceException.
                            _instance.Enemy.Shooting = Int32.Parse(xmlReader[SHOOTING].ToString());
                            _instance.Enemy.Dunking = Int32.Parse(xmlReader[DUNKING].ToString());
                            _instance.Enemy.Dribbling = Int32.Parse(xmlReader[DRIBBLING].ToString());
                            _instance.Enemy.Defense = Int32.Parse(xmlReader[DEFENSE].ToString());
                            break;

                        case MOVEMENT:
                            // The playerMovement attribute is not read.
                            _instance.Enemy.movementSpeed = Int32.Parse(xmlReader[ENEMY_MOVE].ToString());
                            break;

                        case GOALS:
                            break;

                        case PERFORMANCE_BAR_UNITS:
                            _instance.FoldoutGoals = true;
                            _instance.PerformanceBarUnits = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case BALL_COUNT:
                            _instance.BallCount = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_1_REQUIREMENT:
                            _instance.Star1Requirement = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_2_REQUIREMENT:
                            _instance.Star2Requirement = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_3_REQUIREMENT:
                            _instance.Star3Requirement = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_1_CASH_REWARD:
                            _instance.Star1CashReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_2_CASH_REWARD:
                            _instance.Star2CashReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_3_CASH_REWARD:
                            _instance.Star3CashReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_1_PEARL_REWARD:
                            _instance.Star1PearlReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_2_PEARL_REWARD:
                            _instance.Star2PearlReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_3_PEARL_REWARD:
                            _instance.Star3PearlReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case REGULAR_REWARD:
                            _instance.RegularCashReward = Int32.Parse(xmlReader[VALUE].ToString());
                            break;

                        case STAR_1_STATS_REWARD:
                            StatsReward _statsReward1 = new StatsReward();
                            // The reward's stat is named by the Stats attribute and converted to a
                            // LevelType.
                            _statsReward1.Type = xmlReader["Stats"].ToString().ToEnum<LevelType>();
                            _statsReward1.Value = Int32.Parse(xmlReader[VALUE].ToString());
                            _instance.Star1StatsRewards.Add(_statsReward1);
                            break;

                        case STAR_2_STATS_REWARD:
                            StatsReward _statsReward2 = new StatsReward();
                            _statsReward2.Type = xmlReader["Stats"].ToString().ToEnum<LevelType>();
                            _statsReward2.Value = Int32.Parse(xmlReader[VALUE].ToString());
                            _instance.Star2StatsRewards.Add(_statsReward2);
                            break;

                        case STAR_3_STATS_REWARD:
                            StatsReward _statsReward3 = new StatsReward();
                            _statsReward3.Type = xmlReader["Stats"].ToString().ToEnum<LevelType>();
                            _statsReward3.Value = Int32.Parse(xmlReader[VALUE].ToString());
                            _instance.Star3StatsRewards.Add(_statsReward3);
                            break;

                        case PARAMETERS:
                            break;

                        case SHOOTING_SWIPE_LENGTH_AREA_ALLOWANCE:
                            _instance.FoldoutShooting = true;
                            // Single.Parse follows the current culture's number format, so the
                            // file's decimal notation must match that culture. For example, under
                            // a culture that uses a comma as the decimal separator, the text 0.5
                            // does not parse as one half.
                            _instance.ShootingSwipeLengthAreaAllowance = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case SHOOTING_INITIAL_SWIPE_LENGTH:
                            _instance.ShootingInitialSwipeLength = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case SHOOTING_METER_DURATION:
                            _instance.ShootingMeterDuration = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case SHOOTING_PATTERN_VARIATION:
                            _instance.ShootingPatternVariation = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case DRIBBLING_MOVEMENT_SPEED:
                            _instance.FoldoutDribbling = true;
                            _instance.DribblingMovementSpeed = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case DRIBBLING_RESPONSIVENESS:
                            _instance.FoldoutDribbling = true;
                            _instance.DribblingResponsiveness = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case DRIBBLING_PROJECTILE_MINIMUM_SPEED:
                            _instance.FoldoutDribbling = true;
                            _instance.DribblingProjectileMinimumSpeed = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case DRIBBLING_PROJECTIME_MAXIMUM_SPEED:
                            _instance.FoldoutDribbling = true;
                            _instance.DribblingProjectileMaximunSpeed = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case DRIBBLING_ATTACK_SEQUENCE_DIFFICULTY:
                            _instance.FoldoutDribbling = true;
                            // The list is created on first use. Each later element appends an
                            // entry, so the order in the file sets the order of the stages that
                            // the index walks.
                            _instance.DribblingDifficulties = _instance.DribblingDifficulties ?? new List<Probability>();
                            _instance.DribblingDifficulties.Add(new Probability(xmlReader[VALUE].ToString()));
                            break;

                        case DUNKING_TRACE_TIME_WINDOW:
                            _instance.FoldoutDunking = true;

                            // The Difficulty attribute chooses which difficulty this window
                            // applies to, and Value gives its duration.
                            Difficulty _difficulty = xmlReader[DIFFICULTY].ToString().ToEnum<Difficulty>();
                            float _duration = Single.Parse(xmlReader[VALUE].ToString());

                            _instance.DunkingTraceTimeWindows = _instance.DunkingTraceTimeWindows ?? new List<DifficultyAllowance>();
                            _instance.DunkingTraceTimeWindows.Add(new DifficultyAllowance(_difficulty, _duration));

                            break;

                        case DUNKING_LIKENESS_ALLOWANCE:
                            _instance.FoldoutDunking = true;
                            _instance.DunkingLikenessAllowance = Single.Parse(xmlReader[VALUE].ToString());
                            break;

                        case DUNKING_SEQUENCE_DIFFICULTY:
                            _instance.FoldoutDunking = true;
                            // Dunking stages are collected the same way as dribbling stages, in
                            // file order.
                            _instance.DunkingDifficulties = _instance.DunkingDifficulties ?? new List<Probability>();
                            _instance.DunkingDifficulties.Add(new Probability(xmlReader[VALUE].ToString()));
                            break;

                        case BLOCKING_OPPONENT_AI_DIFFICULTY:
                            _instance.FoldoutBlocking = true;
                            _instance.BlockingDifficulties = _instance.BlockingDifficulties ?? new List<Probability>();
                            // Blocking stages are collected the same way, in file order.
                            _instance.BlockingDifficulties.Add(new Probability(xmlReader[VALUE].ToString()));
                            break;

                        case BLOCKING_WAIT_DURATION:
                            _instance.FoldoutBlocking = true;
                            _instance.BlockingWaitDuration = Double.Parse(xmlReader[VALUE].ToString());
                            break;

                        // Each Pool element replaces the whole pool, so a second Pool element
                        // discards the items read before it. PoolItem elements must come after
                        // their Pool element.
                        case "Pool":
                            _instance.Pool = new PoolItemData();
                            _instance.Pool.Items = new List<PoolItem>();
                            break;

                        case "PoolItem":

                            // Name, type and difficulty come from the PoolName, PoolType and
                            // PoolDifficulty attributes. Each item is appended to the pool created
                            // by the most recent Pool element.
                            PoolItem _poolItem = new PoolItem();
                            _poolItem.Name = xmlReader["PoolName"].ToString();
                            _poolItem.Type = xmlReader["PoolType"].ToString().ToEnum<PoolItemType>();
                            _poolItem.Difficulty = xmlReader["PoolDifficulty"].ToString().ToEnum<Difficulty>();

                            _instance.Pool.Items.Add(_poolItem);

                            break;

                    }
                }
            }
            finally
            {
                // The caller's reader is closed here, so it cannot be read again after the call.
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }

            return _instance;
        }

        /// <summary>
        /// Opens the named file as text and parses it through the reader overload. A missing file
        /// makes the open throw before any parsing starts.
        /// </summary>
        public static LevelData CreateFromXmlFile(string fileName)
        {
            XmlTextReader _reader = null;
            try
            {
                _reader = new XmlTextReader(System.IO.File.OpenText(fileName));
                return CreateFromXml(_reader);
            }
            finally
            {
                if (_reader != null)
                {
                    _reader.Close();
                }
            }
        }
        #endregion
    }
}
