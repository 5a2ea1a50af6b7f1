/*
 * Keeps the list of playable levels and the current level, and turns the gap between the player's
 * stats and the current enemy's stats into difficulty settings. On Start it loads level XML assets
 * through the Factory-registered LevelReader and merges them by name into the levels list. It then
 * runs CalculateModifier, which needs currentLevel to be assigned already. CalculateModifier
 * stores a rounded shortfall for each stat, and CategorizeStatsDifficulty sorts it into Easy,
 * Medium or Hard for the level type; BallCountModifier and PerformaceModifier turn a difficulty
 * into integer steps. UpdateLevel and SelectLevel switch the current level and recompute, and
 * SaveLevels hands the current level to LevelWriter.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Common.Extensions;
using Common.Utils;

using UnityEngine;

using Garrovio.Data;
using Garrovio.Gameplay;

namespace Garrovio
{
    public class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Folder passed to Resources.LoadAll in LoadLevels; the writable copy lives under
        /// persistentDataPath/Levels instead.
        /// </summary>
        public const string LEVEL_LOCATION = "Levels/";
        public const string LEVEL_EXTENSION = "*.xml";

        #region PerformanceVariables
        /// <summary>
        /// Filled by CalculateModifier with the player's rounded shortfall against the current
        /// enemy for each stat. 0 means the player matches or beats the enemy; values near 1 mean
        /// the player is far behind. The Range attributes only bound inspector editing.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float dribblingPercentage;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float shootingPercentage;
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float dunkingPercentage;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float defensePercentage;
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float movementPercentage;
        #endregion PerformanceVariables

        /// <summary>
        /// Components set in the inspector; Awake asserts that player data and the three level
        /// components are present, and UpdateLevel feeds the level components their pool items.
        /// </summary>
        [SerializeField]
        private PlayerData playerData;
        [SerializeField]
        private DribblingLevel dribblingLevel;
        [SerializeField]
        private BlockingLevel blockingLevel;
        [SerializeField]
        private DunkingLevel dunkingLevel;
        /// <summary>
        /// Last result of CategorizeStatsDifficulty for the current level type, recomputed on every
        /// CalculateModifier call.
        /// </summary>
        [SerializeField]
        private Difficulty statsDifficulty;

        /// <summary>
        /// Must be assigned before Start, since CalculateModifier dereferences it and its Enemy
        /// with no null check.
        /// </summary>
        public LevelData currentLevel;

        /// <summary>
        /// Hidden from the inspector but still serialized as a public field; LoadLevels merges
        /// loaded assets into it by name.
        /// </summary>
        [HideInInspector]
        public List<LevelData> levels;

        private void Awake()
        {
            // Keeps any serialized list and creates one only when none exists, so LoadLevels can
            // call FindIndex and Add on it.
            this.levels = this.levels ?? new List<LevelData>();

            Assertion.AssertNotNull(playerData);
            Assertion.AssertNotNull(dribblingLevel);
            Assertion.AssertNotNull(blockingLevel);
            Assertion.AssertNotNull(dunkingLevel);
        }
        private void Start()
        {
            // Order matters: levels are loaded first, then modifiers are computed for
            // currentLevel.
            this.LoadLevels();
            this.CalculateModifier();
        }

        private void OnEnable()
        {
            // Lets other code reach this instance through Factory.Get<LevelManager>() while it is
            // enabled; OnDisable removes it.
            Factory.Register(this);
        }

        private void OnDisable()
        {
            Factory.Clean<LevelManager>();
        }

        public void UpdateShootCount()
        {
            // Reads the session shot count, adds one and stores it through ResetShootCount, so 4
            // becomes 5.
            int new1vs1Score = Factory.Get<SessionData>().ShootCount + 1;
            Factory.Get<SessionData>().ResetShootCount(new1vs1Score);
        }

        #region Performance-Percentage Accessors
        public float GetDribbling()
        {
            return this.dribblingPercentage;
        }

        public float GetShooting()
        {
            return this.shootingPercentage;
        }

        public float GetDunking()
        {
            return this.dunkingPercentage;
        }

        public float GetDefense()
        {
            return this.defensePercentage;
        }

        /// <summary>
        /// Plain mean of four stats, with movement left out. Example: 0.2, 0.4, 0.6 and 0.8 sum to
        /// 2.0, giving 0.5.
        /// </summary>
        public float GetOneVOne()
        {
            float calculatedValue = GetDribbling() + GetShooting() + GetDunking() + GetDefense();
            return calculatedValue / 4;
        }

        #endregion Performance-Percentage Accessors

        /// <summary>
        /// Picks the stat that matches the level type and sorts it into a difficulty. Training
        /// levels use one stat, and one-versus-one uses the average from GetOneVOne. Unknown types
        /// log a yellow warning and fall back to Easy.
        /// </summary>
        public Difficulty CategorizeStatsDifficulty(LevelType type)
        {
            switch (type)
            {
                case LevelType.TrainingBlocking:
                    return this.CategorizeStatsDifficulty(this.GetDefense());
                case LevelType.TrainingDribbling:
                    return this.CategorizeStatsDifficulty(this.GetDribbling());
                case LevelType.TrainingDunking:
                    return this.CategorizeStatsDifficulty(this.GetDunking());
                case LevelType.TrainingShooting:
                    return this.CategorizeStatsDifficulty(this.GetShooting());
                case LevelType.OneVersusOne:
                    return this.CategorizeStatsDifficulty(this.GetOneVOne());
                default:
                    string header =
                        ColorExtension.LogHeader(ColorNames.yellow, "[WARNING]");
                    Debug.LogFormat(
                        "{0} LevelManager::CategorizeStatsDifficulty Invalid Level Type:{1}\n",
                        header,
                        type);
                    return Difficulty.Easy;
            }
        }

        /// <summary>
        /// Sorts a 0..1 value: 0.6 and above is Hard, 0.2 up to just below 0.6 is Medium, and below
        /// 0.2 is Easy. Example: 0.5 gives Medium, 0.6 gives Hard and 0.19 gives Easy.
        /// </summary>
        public Difficulty CategorizeStatsDifficulty(float stats)
        {
            Assertion.Assert(stats >= 0 && stats <= 1);

            if (stats >= 0.6f)
            {
                return Difficulty.Hard;
            }
            else if (stats < 0.6f && stats >= 0.2f)
            {
                return Difficulty.Medium;
            }
            else
            {
                return Difficulty.Easy;
            }
        }

        /// <summary>
        /// Maps a difficulty to an integer step: Easy 0, Medium 1, Hard 2; any other value yields
        /// 0.
        /// </summary>
        public int BallCountModifier(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.Easy:
                    return 0;
                case Difficulty.Medium:
                    return 1;
                case Difficulty.Hard:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same shape as BallCountModifier with steeper steps: Easy 0, Medium 2, Hard 3, other
        /// values 0.
        /// </summary>
        public int PerformaceModifier(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.Easy:
                    return 0;
                case Difficulty.Medium:
                    return 2;
                case Difficulty.Hard:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Rounds to two decimals: 0.456 becomes 45.6, RoundToInt gives 46, and dividing back gives
        /// 0.46.
        /// </summary>
        public float RoundOffValue(float p_value)
        {
            return Mathf.RoundToInt(p_value * 100) / 100.0f;
        }

        public void CalculateModifier()
        {
            CharacterData characterStats = this.playerData.PlayerStats;

            // Player's shortfall as a fraction of the enemy stat, or 0 when the player is at least
            // equal; that test also keeps an enemy stat of 0 out of the division. Example: enemy
            // 50 and player 40 give 10/50 = 0.2. With non-negative stats the result stays within
            // 0..1, as CategorizeStatsDifficulty asserts.
            Func<float, float, float> CalculatePercentage = (enemyStats, playerStats) =>
            {
                return playerStats >= enemyStats ? 0.0f : this.RoundOffValue((Mathf.Abs(enemyStats - playerStats) / enemyStats));
            };

            this.dribblingPercentage = CalculatePercentage(
                this.currentLevel.Enemy.Dribbling,
                characterStats.Dribbling
            );
            this.shootingPercentage = CalculatePercentage(
                this.currentLevel.Enemy.Shooting,
                characterStats.Shooting
            );
            this.dunkingPercentage = CalculatePercentage(
                this.currentLevel.Enemy.Dunking,
                characterStats.Dunking
            );
            this.defensePercentage = CalculatePercentage(
                this.currentLevel.Enemy.Defense,
                characterStats.Defense
            );
            this.movementPercentage = CalculatePercentage(
                this.currentLevel.Enemy.movementSpeed,
                characterStats.movementSpeed
            );

            // Goes through the LevelType property, so a TrainingDunking level, for example, is
            // judged by dunkingPercentage.
            statsDifficulty = this.CategorizeStatsDifficulty(this.LevelType);
        }

        public void LoadLevels()
        {
            // Levels are parsed by the LevelReader registered with Factory, which must be enabled
            // before Start runs.
            LevelReader levelReader = Factory.Get<LevelReader>();
            try
            {
                // Loads every TextAsset under a Resources folder named Levels; each asset's text
                // is one level XML document.
                TextAsset[] levelAssets = Resources.LoadAll<TextAsset>(
                    LEVEL_LOCATION);

                foreach (var levelAsset in levelAssets)
                {
                    LevelData newLevel = levelReader.ReadLevel(levelAsset.text);
                    // Merges by name: a listed level with the same name is replaced in place and
                    // keeps its position, while new names are appended in load order.
                    int index = this.levels.FindIndex(l => l.Name.Equals(newLevel.Name));
                    if (index >= 0)
                    {
                        this.levels[index] = newLevel;
                    }
                    else
                    {
                        this.levels.Add(newLevel);
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                
            }
            catch (DirectoryNotFoundException)
            {

            }

            // Runs whether or not loading finished, because the two caught exception types are
            // swallowed and execution continues here.
            this.CreateFolder();
        }

        /// <summary>
        /// Returns the whole LevelData whose name matches exactly, or null when none does, since
        /// List.Find returns the default value.
        /// </summary>
        public LevelData getLevelEnemyStats(string levelName)
        {
            return this.levels.Find(selectedLevel => selectedLevel.Name == levelName);
        }

        public void UpdateLevel()
        {
            this.UpdateLevel(this.currentLevel);
        }

        /// <summary>
        /// Passing null clears currentLevel and skips the rest. Otherwise the level is refreshed,
        /// its pool is split by item type among the dribbling, blocking and dunking components, and
        /// the modifiers are recomputed. Only TrainingShooting levels may have an empty pool
        /// without tripping the assertion.
        /// </summary>
        public void UpdateLevel(LevelData level)
        {
            this.currentLevel = level;
            
            if (this.currentLevel != null)
            {
                this.currentLevel.Refresh();

                if (!this.currentLevel.Type.Equals(LevelType.TrainingShooting))
                {
                    Assertion.Assert(this.currentLevel.Pool.Items.Count > 0,
                        string.Format("LevelManager::UpdateLevel Level:{0} POOL is Empty!", level.Name));
                }

                if (this.currentLevel.Pool.Items.Count > 0)
                {
                    // Pool items of any other type are not passed to any component.
                    var dribblingPool = this.currentLevel.Pool.Items.FindAll(
                        p => p.Type.Equals(PoolItemType.Dribbling));
                    var blockingPool = this.currentLevel.Pool.Items.FindAll(
                        p => p.Type.Equals(PoolItemType.Blocking));
                    var dunkingPool = this.currentLevel.Pool.Items.FindAll(
                        p => p.Type.Equals(PoolItemType.Dunking));

                    this.dribblingLevel.LoadFromPool(dribblingPool);
                    this.blockingLevel.LoadFromPool(blockingPool);
                    this.dunkingLevel.LoadFromPool(dunkingPool);
                }

                this.CalculateModifier();
            }
        }

        public void SelectLevel()
        {
            // The session's level name decides the current level. If no loaded level has that
            // name, FindIndex yields -1 and the list indexer throws ArgumentOutOfRangeException.
            string sessionLevel = Factory.Get<SessionData>().CurrentLevel;

            this.currentLevel = this.levels[this.levels.FindIndex(
                selectedLevel => selectedLevel.Name.Equals(sessionLevel))];

            this.CalculateModifier();
        }

        /// <summary>
        /// One-versus-one levels cost 2 energy; every other type costs 1.
        /// </summary>
        public void DeductEnergy()
        {
            if (this.currentLevel.Type.Equals(LevelType.OneVersusOne))
                Factory.Get<PlayerData>().DeductEnergy(2);
            else
                Factory.Get<PlayerData>().DeductEnergy(1);
        }

        /// <summary>
        /// Writes only the current level, to persistentDataPath/Levels/&lt;Name&gt;.xml, and
        /// creates the folder first so LevelWriter's StreamWriter has a directory to write into.
        /// </summary>
        public void SaveLevels()
        {
            LevelWriter levelWriter = Factory.Get<LevelWriter>();
            CreateFolder();
            string path = string.Format("{0}/{1}",
                                        Application.persistentDataPath, "Levels");

            levelWriter.WriteLevel(path, this.currentLevel);
        }

        public void CreateFolder()
        {
            string levelDirectory = string.Format("{0}/{1}/",
                                        Application.persistentDataPath, "Levels");
            if (!Directory.Exists(levelDirectory))
            {
                Directory.CreateDirectory(levelDirectory);
            }
        }


        /// <summary>
        /// True when another level follows the current one in list order. Example: with three
        /// levels and the current one at index 2, 2 + 1 = 3 is not below 3, so the result is false.
        /// </summary>
        public bool HasNextLevel
        {
            get
            {
                Assertion.Assert(
                    this.levels.Exists(l => l.Name.Equals(Level.Name)));

                int currentIndex = this.levels.FindIndex(
                    l => l.Name.Equals(LevelName)) + 1;

                return currentIndex < this.levels.Count;
            }
        }

        /// <summary>
        /// Returns the level right after the current one in list order; call it only when
        /// HasNextLevel is true, because otherwise the index is past the end.
        /// </summary>
        public LevelData NextLevel
        {
            get
            {
                Assertion.Assert(
                    this.levels.Exists(l => l.Name.Equals(Level.Name)));

                int currentIndex = this.levels.FindIndex(
                    l => l.Name.Equals(LevelName)) + 1;

                Assertion.Assert(currentIndex < this.levels.Count);

                return this.levels[currentIndex];
            }
        }

        /// <summary>
        /// Same index computation as NextLevel, but returns the position instead of the level.
        /// </summary>
        public int NextLevelIndex
        {
            get
            {
                Assertion.Assert(
                    this.levels.Exists(l => l.Name.Equals(Level.Name)));

                int currentIndex = this.levels.FindIndex(
                    l => l.Name.Equals(LevelName)) + 1;

                Assertion.Assert(currentIndex < this.levels.Count);
                
                return currentIndex;
            }
        }

        /// <summary>
        /// Position of the first level with this name, or -1 if the assertion passes and no such
        /// level exists.
        /// </summary>
        public int GetLevelIndex(string levelName)
        {
            Assertion.Assert(
                this.levels.Exists(l => l.Name.Equals(levelName)));

            return this.levels.FindIndex(
                l => l.Name.Equals(levelName));
        }

        /// <summary>
        /// Level may return null; the accessors below dereference currentLevel and throw
        /// NullReferenceException when it is null.
        /// </summary>
        public LevelData Level
        {
            get { return this.currentLevel; }
        }

        public string LevelName
        {
            get { return this.currentLevel.Name; }
        }

        public LevelType LevelType
        {
            get { return this.currentLevel.Type; }
        }

        public GamePhase LevelPhase
        {
            get { return this.currentLevel.Phase; }
        }

        public List<string> LevelEnvironments
        {
            get { return this.currentLevel.Environments; }
        }

        public List<string> LevelControls
        {
            get { return this.currentLevel.Controls; }
        }
    }
}
