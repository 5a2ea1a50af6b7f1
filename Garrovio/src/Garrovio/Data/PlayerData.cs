/*
 * Holds the player's saved state (character stats, energy, cash, pearls, equipped ball and id)
 * plus per-level progression, kept as LevelProgressionData components on child GameObjects and
 * indexed by level name in levelProgression. Awake builds both file paths under
 * Application.persistentDataPath, loads or defaults the player file and rebuilds the dictionary
 * from the children. Start then merges the progression file into that dictionary, or writes a
 * default with level001 unlocked. Most progression mutators end in SaveProgression, which
 * serializes with MiniJSON and writes after a one-second coroutine, while OnDisable writes both
 * files at once. Several methods treat child order as level order.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Common.Facades;
using Common.Signal;
using Common.Utils;
using Common.Extensions;
using Garneto;
using UniRx;
using UnityEngine;

namespace Garrovio.Data
{
    /// <summary>
    /// Expects to sit on a GameObject whose every child carries a LevelProgressionData;
    /// GetLatestLevel, UpdateLevelMap, UnlockNextLevel and the lock/unlock helpers walk those
    /// children by index rather than through the dictionary.
    /// </summary>
    public class PlayerData : MonoBehaviour, IFormatter
    {
        /// <summary>
        /// ResolvePath combines these into persistentDataPath/PlayerData/levelProgression.json and
        /// persistentDataPath/PlayerData/playerData.json.
        /// </summary>
        public const string PLAYER_DATA_FOLDER = "PlayerData";
        public const string PLAYER_PROGRESSION_FILE = "levelProgression";
        public const string PLAYER_DATA_FILE = "playerData";
        public const string FILE_EXT = "json";

        /// <summary>
        /// Starting values written by SaveDefaultPlayerData when no player file exists yet; energy
        /// starts full at DEFAULT_MAX_ENERGY.
        /// </summary>
        public const int DEFAULT_MAX_ENERGY = 6;
        public const int DEFAULT_CASH = 100;
        public const int DEFAULT_PEARLS = 10;
        public const int DEFAULT_PLAYER_ID = -1;

        /// <summary>
        /// Keys of the player JSON object written by SavePlayerData and OnDestroySavePlayerData and
        /// read by LoadPlayerData and LoadServerData; renaming one stops existing save files from
        /// loading.
        /// </summary>
        public const string PLAYER_STATS_KEY = "PlayerStats";
        public const string ENERGY_KEY = "EnergyKey";
        public const string MAX_ENERGY_KEY = "MaxEnergyKey";
        public const string CASH_KEY = "CashKey";
        public const string PEARLS_KEY = "PearlsKey";
        public const string BALL_KEY = "BallEquip";
        public const string PLAYER_ID_KEY = "playerID";

        /// <summary>
        /// Set active at the end of LoadPlayerData, so it is only switched on after player data has
        /// been read or defaulted.
        /// </summary>
        [SerializeField] private GameObject barangayAPI;

        /* Player level progression */

        [SerializeField]
        private PlayerProgressDictionary levelProgression = null;

        /* Player data */
        [SerializeField] private CharacterData playerStats = default(CharacterData);
        /// <summary>
        /// The reactive properties start null and are only written through .Value, so they must be
        /// assigned on the component before Awake runs LoadPlayerData.
        /// </summary>
        [SerializeField] private IntReactiveProperty energy = null;
        [SerializeField] public IntReactiveProperty maxEnergy = null;
        [SerializeField] public IntReactiveProperty cash = null;
        [SerializeField] public IntReactiveProperty pearls = null;
        [SerializeField] public BallType ballEquipped = BallType.DEFAULT;
        [SerializeField] public int playerID;

        /// <summary>
        /// Filled by ResolvePath, which every save method calls again before writing.
        /// </summary>
        [SerializeField] private string levelProgressionPath;
        [SerializeField] private string playerDataPath;

        /* Locals */
        [SerializeField] private bool firstRun = false;

        /* Getters */
        public CharacterData PlayerStats => playerStats;
        public IntReactiveProperty Energy => energy;
        public IntReactiveProperty MaxEnergy => maxEnergy;
        public IntReactiveProperty Cash => cash;
        public IntReactiveProperty Pearls => pearls;
        public BallType BallEquipped => ballEquipped;
        public int PlayerID => playerID;

        /* Indicator if device is running the game for the first time */
        public bool FirstRun => firstRun;

        #region MONOBEHAVIOUR METHODS

        /// <summary>
        /// Order matters: LoadPlayerData reads playerDataPath, so ResolvePath must come first, and
        /// PreloadLevelProgress must fill the dictionary before Start merges the saved file into
        /// it.
        /// </summary>
        void Awake()
        {
            ResolvePath();
            LoadPlayerData();
            PreloadLevelProgress();
        }

        /// <summary>
        /// Runs after every Awake, so the dictionary built from the children already exists when
        /// the saved progression is merged in.
        /// </summary>
        void Start()
        {
            LoadLevelProgress();
            LoadDeviceSpecificData();
        }

        void OnEnable()
        {
            // Registration lets other code reach this instance through Factory.Get<PlayerData>();
            // the purchase listener is paired with RemoveListener in OnDisable.
            Factory.Register(this);
            S88Signals.ON_STORE_ITEM_PURCHASE_SUCCESSFUL.AddListener(UpdateGemsCoins);
        }

        void OnDisable()
        {
            // Both writes here use SaveData directly instead of the one-second StartSaving
            // coroutine, so the files are written before the component is cleaned from Factory.
            OnDestroySavePlayerData();
            OnDestroySaveProgression();

            Factory.Clean<PlayerData>();
            S88Signals.ON_STORE_ITEM_PURCHASE_SUCCESSFUL.RemoveListener(UpdateGemsCoins);
        }

        #endregion

        /// <summary>
        /// Replaces any previous dictionary, so entries that exist only in memory are dropped. Each
        /// child must have a LevelProgressionData; two children with the same levelName leave only
        /// the later one in the dictionary.
        /// </summary>
        public void PreloadLevelProgress()
        {
            levelProgression = new PlayerProgressDictionary();

            /* Resolve levelProgression reference via the Data object for the Child GameObjects */
            int iChildCount = this.transform.childCount;
            for (int i = 0; i < iChildCount; ++i)
            {
                Transform trans = this.transform.GetChild(i);
                LevelProgressionData data = trans.GetComponent<LevelProgressionData>();

                /* Rename name of GameObject to match it's correspondent Name */
                data.gameObject.name = data.levelName;
                Assertion.AssertNotNull(data);

                /* Append in dictionary */
                levelProgression[data.levelName] = data;
            }
        }

        /// <summary>
        /// Builds both paths with forward slashes from persistentDataPath, e.g.
        /// "&lt;persistentDataPath&gt;/PlayerData/playerData.json".
        /// </summary>
        private void ResolvePath()
        {
            levelProgressionPath = string.Format("{0}/{1}/{2}.{3}",
                Application.persistentDataPath,
                PLAYER_DATA_FOLDER, PLAYER_PROGRESSION_FILE, FILE_EXT);
            playerDataPath = string.Format("{0}/{1}/{2}.{3}",
                Application.persistentDataPath,
                PLAYER_DATA_FOLDER, PLAYER_DATA_FILE, FILE_EXT);
        }

        /// <summary>
        /// Routes training points to one stat; e.g. TrainingShooting with 3 raises Shooting from 15
        /// to 18. OneVersusOne and Training fail the assertions, and any other type falls through
        /// the switch with no change.
        /// </summary>
        public void AddStats(LevelType type, int stats)
        {
            Assertion.Assert(type != LevelType.OneVersusOne, string.Format("Invalid Type:{0}", type));
            Assertion.Assert(type != LevelType.Training, string.Format("Invalid Type:{0}", type));

            switch (type)
            {
                case LevelType.TrainingBlocking:
                    playerStats.Defense += stats;
                    break;
                case LevelType.TrainingDribbling:
                    playerStats.Dribbling += stats;
                    break;
                case LevelType.TrainingDunking:
                    playerStats.Dunking += stats;
                    break;
                case LevelType.TrainingShooting:
                    playerStats.Shooting += stats;
                    break;
            }
        }

        /// <summary>
        /// Copies only the four stat fields; any other members of playerStats keep their current
        /// values.
        /// </summary>
        public void UpdatePlayerStats(CharacterData stats)
        {
            playerStats.Dribbling = stats.Dribbling;
            playerStats.Shooting = stats.Shooting;
            playerStats.Dunking = stats.Dunking;
            playerStats.Defense = stats.Defense;
        }

        /* Getter for the PlayerStats */
        public CharacterData CharacterStats => playerStats;

        /* Checker for any level progression */
        public bool HasProgression(string levelName) => levelProgression.ContainsKey(levelName);

        /* Getter for the level information */
        public LevelProgressionData GetProgressionData()
        {
            // The level comes from SessionData.CurrentLevel, so a session level must be set and
            // present in levelProgression.
            string currLevel = Factory.Get<SessionData>().CurrentLevel;
            return GetProgressionData(currLevel);
        }

        public LevelProgressionData GetProgressionData(string levelName)
        {
            // An unknown name fails the assertion, and the indexer after it throws
            // KeyNotFoundException for a missing key.
            Assertion.Assert(HasProgression(levelName));
            return levelProgression[levelName];
        }

        /// <summary>
        /// Walks the dictionary in its key order. If the first entry is Locked or Invalid its name
        /// is returned at once; otherwise the result is the last entry with any other status,
        /// locked ones after it being skipped. E.g. [level001 Unlocked, level002 Locked, level003
        /// Unlocked] gives "level003"; an empty dictionary gives string.Empty.
        /// </summary>
        public string GetLatestLevelName()
        {
            string currLatestLevelName = string.Empty;
            int iChildCount = transform.childCount;
            foreach (string key in levelProgression.Keys)
            {
                /* Rename name of GameObject to match it's correspondent Name */
                LevelProgressionData data = levelProgression[key];
                data.gameObject.name = data.levelName;

                Assertion.AssertNotNull(data);
                if (data.starsAcquired == Status.Locked || data.starsAcquired == Status.Invalid)
                {
                    if (string.IsNullOrEmpty(currLatestLevelName))
                        return data.levelName;
                }
                else
                {
                    currLatestLevelName = data.levelName;
                }
            }

            return currLatestLevelName;
        }

        /// <summary>
        /// Maps a child index i to a stage of five levels: stage is the smallest j+1 (up to 6) with
        /// i-1 &lt; (j+1)*5. Each unlocked child updates stage; the first Locked or Invalid child
        /// sets it once more and stops the walk. E.g. children 0..7 unlocked and child 8 locked: 7
        /// &lt; 10 gives stage 2. No children gives 0.
        /// </summary>
        public int GetLatestLevel()
        {
            int iChildCount = this.transform.childCount;
            int stage = 0;
            for (int i = 0; i < iChildCount; ++i)
            {
                Transform trans = this.transform.GetChild(i);
                LevelProgressionData data = trans.GetComponent<LevelProgressionData>();

                /* Rename name of GameObject to match it's correspondent Name */
                data.gameObject.name = data.levelName;
                Assertion.AssertNotNull(data);
                if (data.starsAcquired == Status.Locked || data.starsAcquired == Status.Invalid)
                {
                    // A locked child at index 0 or 1 always means stage 1.
                    if (i > 1)
                    {
                        // When i-1 is 30 or more no j matches, so stage keeps the value from the
                        // previous child.
                        for (int j = 0; j < 6; ++j)
                        {
                            if (i - 1 < (j + 1) * 5)
                            {
                                stage = j + 1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        stage = 1;
                    }
                    break;
                }
                else
                {
                    for (int j = 0; j < 6; ++j)
                    {
                        if (i - 1 < (j + 1) * 5)
                        {
                            stage = j + 1;
                            break;
                        }
                    }
                }
            }
            return stage;
        }

        /// <summary>
        /// Logs the old and new status, overwrites starsAcquired on the current session level, then
        /// starts a delayed save of the whole progression.
        /// </summary>
        public void ModifyLevelStatus(Status status)
        {
            string currLevel = Factory.Get<SessionData>().CurrentLevel;
            LevelProgressionData data = GetProgressionData(currLevel);
            string msg = ColorExtension.LogHeader(ColorNames.green, "[CHECK]");
            Debug.LogFormat("{0} PlayerData::ModifyLevelStatus Level:{1} Status:{2} NewStatus:{3}\n",
                msg, data.levelName, data.starsAcquired, status);

            data.starsAcquired = status;
            levelProgression[currLevel] = data;

            SaveProgression();
        }

        /// <summary>
        /// totalMatch always rises by one together with exactly one of totalWin or totalLoss, so
        /// totalMatch stays equal to wins plus losses if it was before.
        /// </summary>
        public void ModifyLevelMatchAttrib(bool win)
        {
            /* This will modify the level attributes */
            string currLevel = Factory.Get<SessionData>().CurrentLevel;
            LevelProgressionData data = GetProgressionData(currLevel);
            data.totalMatch++;
            if (win) data.totalWin++;
            else data.totalLoss++;

            levelProgression[currLevel] = data;

            SaveProgression();
        }

        /// <summary>
        /// Returns the flag as it was before this call; with willModify true it also clears and
        /// saves it, so only the first such call for a level returns true.
        /// </summary>
        public bool IsFirstPlay(bool willModify = false)
        {
            string currLevel = Factory.Get<SessionData>().CurrentLevel;
            LevelProgressionData data = GetProgressionData(currLevel);
            bool firstPlay = data.firstPlay;

            if (firstPlay)
            {
                if (willModify)
                {
                    data.firstPlay = false;

                    levelProgression[currLevel] = data;
                    SaveProgression();
                }
            }
            return firstPlay;
        }

        /// <summary>
        /// Merges decoded progression JSON into levelProgression: unknown keys get a new
        /// LevelProgressionData parented under this object, known keys have their fields
        /// overwritten. A missing field throws KeyNotFoundException, and a malformed bool or int
        /// throws FormatException from Parse.
        /// </summary>
        private void CreateLevelProgress(string jsonData)
        {
            Dictionary<string, object> rootData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonData);
            foreach (KeyValuePair<string, object> item in rootData)
            {
                string key = item.Key;
                Dictionary<string, object> data = (Dictionary<string, object>)item.Value;

                if (!levelProgression.ContainsKey(key))
                {
                    levelProgression[key] = LevelProgressionData.FromDictionary(data);
                    // Parenting makes the new entry one of the children the index-based methods
                    // walk.
                    levelProgression[key].transform.SetParent(this.transform);
                }
                else
                {
                    levelProgression[key].levelName = data["levelName"].ToString();
                    // The stored "isUnlock" field feeds isRecentyUnlocked.
                    levelProgression[key].isRecentyUnlocked = bool.Parse(data["isUnlock"].ToString());
                    levelProgression[key].firstPlay = bool.Parse(data["firstPlay"].ToString());
                    levelProgression[key].starsAcquired = data["starsAcquired"].ToString().ToEnum<Status>();
                    levelProgression[key].previousStatus = data["previousStatus"].ToString().ToEnum<Status>();
                    levelProgression[key].totalWin = int.Parse(data["totalWin"].ToString());
                    levelProgression[key].totalLoss = int.Parse(data["totalLoss"].ToString());
                    levelProgression[key].totalMatch = int.Parse(data["totalMatch"].ToString());
                    levelProgression[key].transform.SetParent(this.transform);
                }
            }
        }

        /// <summary>
        /// Makes sure level001 exists with Unlocked status, then saves. If level001 already has a
        /// status other than Locked or Invalid, the delegate logs an error and returns it
        /// unchanged; otherwise it overwrites the status or creates the entry.
        /// </summary>
        private void SaveDefaultLevelProgress()
        {
            Func<string, Status, LevelProgressionData> createNewLevelProgress
                = delegate (string levelName, Status status)
                 {
                     LevelProgressionData data = null;
                     if (levelProgression.ContainsKey(levelName))
                     {
                         if (levelProgression[levelName].starsAcquired != Status.Invalid &&
                             levelProgression[levelName].starsAcquired != Status.Locked &&
                             status == Status.Unlocked)
                         {
                             string msg = ColorExtension.LogHeader(ColorNames.red, "[ERROR]");
                             Debug.LogErrorFormat("{0} PlayerData::SaveDefaultLevelProgress Unlocking an already unlocked level! Level:{1} CurrStatus:{1} NewStatus:{2}\n",
                                 msg, levelName, levelProgression[levelName].starsAcquired, status);
                             return levelProgression[levelName];
                         }

                         data = levelProgression[levelName];
                         data.starsAcquired = status;
                         levelProgression[levelName] = data;
                     }
                     else
                     {
                         data = LevelProgressionData.Create(levelName, status);
                         levelProgression.Add(levelName, data);
                     }

                     return data;
                 };

            // The returned entry is parented under this object so the child walks see it.
            createNewLevelProgress("level001", Status.Unlocked).transform.SetParent(this.transform);
            SaveProgression();
        }

        /// <summary>
        /// With a file present it is decrypted and merged; without one the folder and a default
        /// with level001 unlocked are written. Only IndexOutOfRangeException and
        /// DirectoryNotFoundException are swallowed; other exceptions leave Start.
        /// </summary>
        private void LoadLevelProgress()
        {
            try
            {
                if (File.Exists(levelProgressionPath))
                {
                    string raw = File.ReadAllText(levelProgressionPath);
                    string decodedJson = Formatter.DecryptData(raw);
                    CreateLevelProgress(decodedJson);
                }
                else
                {
                    CreateFolder();
                    SaveDefaultLevelProgress();
                }
            }
            catch (System.IndexOutOfRangeException) { }
            catch (System.IO.DirectoryNotFoundException) { }
        }

        /* load data from server */
        public void LoadServerLevelProgress(Dictionary<string, object> serverLevelDict)
        {
            // Only levels already known locally are touched: those absent from the server dict are
            // reset to Locked with firstPlay true and zero counters, the rest copy the server
            // fields. Server keys with no local entry are ignored. A null dict skips the copy but
            // still updates the map and saves.
            if (serverLevelDict != null)
            {
                foreach (KeyValuePair<string, LevelProgressionData> levelDataEntry in this.levelProgression)
                {
                    /* // Level stored locally deleted on the server. // */
                    if (!serverLevelDict.ContainsKey(levelDataEntry.Key))
                    {
                        // Fields are set on the stored values rather than reassigning dictionary
                        // keys, so the foreach over levelProgression is not disturbed.
                        this.levelProgression[levelDataEntry.Key].starsAcquired = Status.Locked;
                        this.levelProgression[levelDataEntry.Key].firstPlay = true;
                        this.levelProgression[levelDataEntry.Key].totalWin = 0;
                        this.levelProgression[levelDataEntry.Key].totalLoss = 0;
                        this.levelProgression[levelDataEntry.Key].totalMatch = 0;
                    }
                    else
                    {
                        /* // Copy server data level to local data. // */
                        Dictionary<string, object> serverData = (Dictionary<string, object>)serverLevelDict[levelDataEntry.Key];
                        this.levelProgression[levelDataEntry.Key].levelName = (string)serverData["levelName"];
                        // previousStatus and isRecentyUnlocked are not taken from the server and
                        // keep their local values.
                        this.levelProgression[levelDataEntry.Key].starsAcquired = ((string)serverData["starsAcquired"]).ToEnum<Status>();
                        this.levelProgression[levelDataEntry.Key].firstPlay = bool.Parse(serverData["firstPlay"].ToString());
                        this.levelProgression[levelDataEntry.Key].totalWin = int.Parse(serverData["totalWin"].ToString());
                        this.levelProgression[levelDataEntry.Key].totalLoss = int.Parse(serverData["totalLoss"].ToString());
                        this.levelProgression[levelDataEntry.Key].totalMatch = int.Parse(serverData["totalMatch"].ToString());
                    }
                }
            }
            /* // Update map // */
            /*Unlock Latest Level if Next Level possible*/
            UpdateLevelMap();

            /* // Save latest Values on Local // */
            SaveProgression();
        }

        /// <summary>
        /// Walks children in order, skipping any status other than Unlocked or Locked. It stops at
        /// the first Unlocked child; if it meets a Locked one first, that level is unlocked unless
        /// its LevelManager index is 15 or more. Nothing is saved here; LoadServerLevelProgress
        /// saves afterwards.
        /// </summary>
        public void UpdateLevelMap()
        {
            LevelManager levelManager = Factory.Get<LevelManager>();

            string latestPlayedLevel = string.Empty;
            int iChildCount = this.transform.childCount;
            Func<string, Status, LevelProgressionData> createNewLevelProgress
                = delegate (string levelName, Status status)
                 {
                     LevelProgressionData data = null;
                     if (levelProgression.ContainsKey(levelName))
                     {
                         // The error log fires only when asked to lock a level whose status is
                         // neither Invalid nor Unlocked; the status is still overwritten
                         // afterwards.
                         if (status == Status.Locked &&
                             levelProgression[levelName].starsAcquired != Status.Invalid &&
                             levelProgression[levelName].starsAcquired != Status.Unlocked)
                         {
                             Debug.LogErrorFormat("PlayerData::UpdateLevelMap Level:{0} CurrentStatus:{1} NewStatus:{2}\n",
                                 levelName, levelProgression[levelName].starsAcquired, status);
                         }

                         data = levelProgression[levelName];
                         data.starsAcquired = status;
                         levelProgression[levelName] = data;
                     }
                     else
                     {
                         data = LevelProgressionData.Create(levelName, status);
                         levelProgression.Add(levelName, data);
                     }

                     return data;
                 };

            for (int i = 0; i < iChildCount; ++i)
            {
                Transform trans = this.transform.GetChild(i);
                LevelProgressionData data = trans.GetComponent<LevelProgressionData>();

                /* Rename name of GameObject to match it's correspondent Name */
                data.gameObject.name = data.levelName;
                Assertion.AssertNotNull(data);

                if (data.starsAcquired == Status.Unlocked)
                {
                    break;
                }

                if (data.starsAcquired == Status.Locked)
                {
                    // Levels at LevelManager index 15 and beyond are never unlocked by this walk,
                    // only logged.
                    if (levelManager.GetLevelIndex(data.levelName) >= 15)
                    {
                        string msg = ColorExtension.LogHeader(ColorNames.yellow, "[WARNING]");
                        Debug.LogFormat("{0} PlayerData::UpdateLevelMap Blocked next level! Level:{1} Index:{2}\n",
                            msg, data.levelName, levelManager.GetLevelIndex(data.levelName));
                        break;
                    }

                    createNewLevelProgress(data.levelName, Status.Unlocked).transform.SetParent(this.transform);
                    break;
                }
            }
        }


        /* Loads playerdata that is device specific */
        void LoadDeviceSpecificData()
        {
            // True when the "PLAYER_FIRST_RUN" key is missing or 0; SaveFirstRun stores 1 so later
            // launches read false.
            firstRun = PlayerPrefs.GetInt("PLAYER_FIRST_RUN", 0) == 0;
        }

        public void SaveLevelProgress(string jsonProgressData)
        {
            // Each call starts its own coroutine, so several calls within a second give several
            // writes, each holding the JSON built at its own call time.
            StartCoroutine(StartSaving(jsonProgressData, levelProgressionPath));
        }

        public void OnDestroySaveLevelProgress(string jsonProgressData)
        {
            // Writes at once; used from OnDisable through OnDestroySaveProgression.
            SaveData(jsonProgressData, levelProgressionPath);
        }

        /// <summary>
        /// Serializes every entry when called and hands the JSON to the delayed writer, so changes
        /// made during the following second are not in this write. Each GameObject is also renamed
        /// to its dictionary key.
        /// </summary>
        public void SaveProgression()
        {
            try
            {
                ResolvePath();
                CreateFolder();

                var rootData = new Dictionary<string, object>();
                foreach (KeyValuePair<string, LevelProgressionData> item in levelProgression)
                {
                    levelProgression[item.Key].gameObject.name = item.Key;
                    // The file is one JSON object mapping level name to that entry's ToDictionary
                    // output, the shape CreateLevelProgress reads back.
                    rootData.Add(item.Key, item.Value.ToDictionary());
                }

                string encodedData = MiniJSON.Json.Serialize(rootData);
                SaveLevelProgress(encodedData);
            }
            catch (System.IndexOutOfRangeException) { }
            catch (System.IO.DirectoryNotFoundException) { }
        }

        /// <summary>
        /// Same serialization as SaveProgression but written at once through SaveData.
        /// </summary>
        public void OnDestroySaveProgression()
        {
            try
            {
                ResolvePath();
                CreateFolder();

                var rootData = new Dictionary<string, object>();
                foreach (KeyValuePair<string, LevelProgressionData> item in levelProgression)
                {
                    levelProgression[item.Key].gameObject.name = item.Key;
                    rootData.Add(item.Key, item.Value.ToDictionary());
                }

                string encodedData = MiniJSON.Json.Serialize(rootData);
                OnDestroySaveLevelProgress(encodedData);
            }
            catch (System.IndexOutOfRangeException) { }
            catch (System.IO.DirectoryNotFoundException) { }
        }

        /// <summary>
        /// Clears the in-memory flag and saves PlayerPrefs immediately so it holds even if the app
        /// quits soon after.
        /// </summary>
        public void SaveFirstRun()
        {
            this.firstRun = false;
            PlayerPrefs.SetInt("PLAYER_FIRST_RUN", 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// visit receives the stored LevelProgressionData itself, so its edits go straight into
        /// levelProgression before the signals and the delayed save.
        /// </summary>
        public void UpdateProgress(string levelName, LevelDataDelegate visit)
        {
            Assertion.Assert(HasProgression(levelName));

            var data = GetProgressionData(levelName);
            visit(data);
            StartCoroutine(DelayDataSignal());
            SaveProgression();
        }

        /// <summary>
        /// Sends the level-progress update at once and the player update one second later.
        /// </summary>
        private IEnumerator DelayDataSignal()
        {
            Factory.Get<BarangayDataHandler>().SignalUpdateLevelProgress();
            yield return new WaitForSeconds(1.0f);
            Factory.Get<BarangayDataHandler>().SignalUpdatePlayerUpdate();
        }

        /// <summary>
        /// Unlike the delegates in SaveDefaultLevelProgress and UpdateLevelMap, this one does no
        /// ContainsKey check, so nextLevel must not already be in levelProgression.
        /// </summary>
        public void CreateNextLevel(string nextLevel, Status status)
        {
            Func<string, Status, LevelProgressionData> createNewLevelProgress
                        = delegate (string levelName, Status lvlStatus)
                         {
                             var data = LevelProgressionData.Create(levelName, lvlStatus);
                             levelProgression.Add(levelName, data);
                             return data;
                         };

            createNewLevelProgress(nextLevel, status).transform.SetParent(this.transform);
            SaveProgression();
        }

        public PlayerProgressDictionary getLevelProgression
        {
            get { return levelProgression; }
        }

        /// <summary>
        /// Re-reads the player file, dropping in-memory values not yet written; with no file,
        /// defaults are written instead.
        /// </summary>
        public void ResetPlayerData()
        {
            LoadPlayerData();
        }

        /// <summary>
        /// Expects every key constant to be present; a missing key throws KeyNotFoundException and
        /// a malformed number throws FormatException.
        /// </summary>
        void LoadPlayerData()
        {
            if (File.Exists(playerDataPath))
            {
                string raw = File.ReadAllText(playerDataPath);
                string decodedJson = Formatter.DecryptData(raw);

                Dictionary<string, object> rootData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(decodedJson);
                playerStats = CharacterData.From((Dictionary<string, object>)rootData[PLAYER_STATS_KEY]);
                energy.Value = int.Parse(rootData[ENERGY_KEY].ToString());
                maxEnergy.Value = int.Parse(rootData[MAX_ENERGY_KEY].ToString());
                cash.Value = int.Parse(rootData[CASH_KEY].ToString());
                pearls.Value = int.Parse(rootData[PEARLS_KEY].ToString());
                // The ball is stored as its integer enum value and cast back.
                ballEquipped = (BallType)int.Parse(rootData[BALL_KEY].ToString());
                playerID = int.Parse(rootData[PLAYER_ID_KEY].ToString());
            }
            else
            {
                ResolvePath();
                CreateFolder();
                SaveDefaultPlayerData();
            }

            barangayAPI.SetActive(true);
        }

        /// <summary>
        /// Builds the same JSON shape LoadPlayerData reads, then writes it after the one-second
        /// delay.
        /// </summary>
        public void SavePlayerData()
        {
            Dictionary<string, object> rootData = new Dictionary<string, object>();
            rootData.Add(PLAYER_STATS_KEY, playerStats.ToDictionary());
            rootData.Add(ENERGY_KEY, energy.Value);
            rootData.Add(MAX_ENERGY_KEY, maxEnergy.Value);
            rootData.Add(CASH_KEY, cash.Value);
            rootData.Add(PEARLS_KEY, pearls.Value);
            rootData.Add(BALL_KEY, (int)ballEquipped);
            rootData.Add(PLAYER_ID_KEY, playerID);

            ResolvePath();
            CreateFolder();
            string encodedData = MiniJSON.Json.Serialize(rootData);
            StartCoroutine(StartSaving(encodedData, playerDataPath));
        }

        /// <summary>
        /// Same content as SavePlayerData but written at once, for OnDisable.
        /// </summary>
        public void OnDestroySavePlayerData()
        {
            Dictionary<string, object> rootData = new Dictionary<string, object>();
            rootData.Add(PLAYER_STATS_KEY, playerStats.ToDictionary());
            rootData.Add(ENERGY_KEY, energy.Value);
            rootData.Add(MAX_ENERGY_KEY, maxEnergy.Value);
            rootData.Add(CASH_KEY, cash.Value);
            rootData.Add(PEARLS_KEY, pearls.Value);
            rootData.Add(BALL_KEY, (int)ballEquipped);
            rootData.Add(PLAYER_ID_KEY, playerID);

            ResolvePath();
            CreateFolder();
            string encodedData = MiniJSON.Json.Serialize(rootData);
            SaveData(encodedData, playerDataPath);
        }

        /// <summary>
        /// Starting player: 15 in each stat, 6 of 6 energy, 100 cash, 10 pearls, default ball, id
        /// -1, then a delayed save.
        /// </summary>
        void SaveDefaultPlayerData()
        {
            this.playerStats = new CharacterData();
            playerStats.Dribbling = 15;
            playerStats.Shooting = 15;
            playerStats.Dunking = 15;
            playerStats.Defense = 15;
            energy.Value = DEFAULT_MAX_ENERGY;
            maxEnergy.Value = DEFAULT_MAX_ENERGY;
            cash.Value = DEFAULT_CASH;
            pearls.Value = DEFAULT_PEARLS;
            ballEquipped = BallType.DEFAULT;
            playerID = DEFAULT_PLAYER_ID;

            SavePlayerData();
        }

        private void UpdateGemsCoins(ISignalParameters param)
        {
            // itemCurrency is unboxed as int before the enum cast, so the parameter must hold an
            // int.
            var currency = (BBShopItemData.Currency)(int)param.GetParameter("itemCurrency");
            int gain = (int)param.GetParameter("itemValue");

            // Any currency other than cash goes to pearls. The gain must be positive to pass the
            // Add assertions, and nothing is saved here.
            if (currency == BBShopItemData.Currency.cash)
                AddCash(gain);
            else
                AddPearls(gain);

            // Parameters are cleared before dispatch so no stale values travel with the display
            // update.
            var updateDisplay = S88Signals.ON_UPDATE_DISPLAY;
            updateDisplay.ClearParameters();
            updateDisplay.Dispatch();
        }

        /// <summary>
        /// Copies the server values and saves. playerID is not taken from the server, and a null
        /// dict just saves the current values.
        /// </summary>
        public void LoadServerData(Dictionary<string, object> p_dataDict)
        {
            if (p_dataDict != null)
            {
                /* Copy server data  */
                playerStats = (CharacterData)p_dataDict[PLAYER_STATS_KEY];
                energy.Value = int.Parse(p_dataDict[ENERGY_KEY].ToString());
                maxEnergy.Value = int.Parse(p_dataDict[MAX_ENERGY_KEY].ToString());
                cash.Value = int.Parse(p_dataDict[CASH_KEY].ToString());
                pearls.Value = int.Parse(p_dataDict[PEARLS_KEY].ToString());
                ballEquipped = (BallType)int.Parse(p_dataDict[BALL_KEY].ToString());
            }

            SavePlayerData();
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders; the Exists check
        /// makes repeat calls no-ops.
        /// </summary>
        void CreateFolder()
        {
            string folderPath = string.Format("{0}/{1}/", Application.persistentDataPath, PLAYER_DATA_FOLDER);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        public static IEnumerator StartSaving(string p_data, string p_path)
        {
            // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the write waits until
            // time resumes.
            yield return new WaitForSeconds(1f);
            SaveData(p_data, p_path);
        }

        /// <summary>
        /// Static so coroutines and callers outside this instance can use it. The JSON passes
        /// through Formatter.EncryptData, and the StreamWriter replaces any existing file.
        /// </summary>
        public static void SaveData(string jsonData, string path)
        {
            string encodedData = Formatter.EncryptData(jsonData);

            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.WriteLine(encodedData);
            }
        }

        /* Manipulation methods */
        public void AddEnergy(int toAdd)
        {
            Assertion.Assert(toAdd > 0);
            // Clamped to 0..MaxEnergy; e.g. energy 5, max 6, adding 3 gives 6.
            energy.Value = Mathf.Clamp(Energy.Value + toAdd, 0, MaxEnergy.Value);
        }

        public void DeductEnergy(int toSub)
        {
            Assertion.Assert(toSub > 0);
            // Clamped at 0; e.g. energy 2 minus 5 gives 0.
            energy.Value = Mathf.Clamp(Energy.Value - toSub, 0, MaxEnergy.Value);
        }

        public void AddCash(int toAdd)
        {
            Assertion.Assert(toAdd > 0);
            // No upper bound; only the positive-amount assertion applies.
            cash.Value += toAdd;
        }

        public void DeductCash(int toSub)
        {
            Assertion.Assert(toSub > 0);
            // Floors at 0; e.g. 30 cash minus 50 gives 0.
            cash.Value = Mathf.Max(0, cash.Value - toSub);
        }

        public void AddPearls(int toAdd)
        {
            Assertion.Assert(toAdd > 0);
            pearls.Value += toAdd;
        }

        public void DeductPearls(int toSub)
        {
            Assertion.Assert(toSub > 0);
            pearls.Value = Mathf.Max(0, pearls.Value - toSub);
        }

        public void SetBallType(BallType type)
        {
            ballEquipped = type;
        }

        public void SetPlayerID(int p_playerID)
        {
            this.playerID = p_playerID;
        }

        /// <summary>
        /// Starts at child index 1, so child 0 is never changed. The first Locked or Invalid child
        /// becomes Unlocked, marked recently unlocked and first-play, and its name is returned. If
        /// none is found the result is string.Empty. Nothing is saved here.
        /// </summary>
        public string UnlockNextLevel()
        {
            /* Resolve levelProgression reference via the Data object for the Child GameObjects */
            int iChildCount = this.transform.childCount;
            for (int i = 1, z = iChildCount; i < z; ++i) /*stage001 is always unlocked*/
            {
                Transform trans = this.transform.GetChild(i);
                LevelProgressionData data = trans.GetComponent<LevelProgressionData>();

                /* Rename name of GameObject to match it's correspondent Name */
                data.gameObject.name = data.levelName;
                Assertion.AssertNotNull(data);
                if (data.starsAcquired == Status.Invalid || data.starsAcquired == Status.Locked)
                {
                    data.starsAcquired = Status.Unlocked;
                    data.previousStatus = Status.Locked;
                    data.isRecentyUnlocked = true;
                    data.firstPlay = true;
                    levelProgression[data.levelName] = data;
                    return data.levelName;
                }
            }
            return string.Empty;
        }

        /* For debug */
        public void UnlockAllLevels()
        {
            // Marks every child Unlocked with firstPlay and isRecentyUnlocked cleared; nothing is
            // saved here.
            int iChildCount = this.transform.childCount;
            for (int i = 0; i < iChildCount; ++i)
            {
                Transform trans = this.transform.GetChild(i);
                LevelProgressionData data = trans.GetComponent<LevelProgressionData>();

                /* Rename name of GameObject to match it's correspondent Name */
                data.gameObject.name = data.levelName;
                Assertion.AssertNotNull(data);

                data.starsAcquired = Status.Unlocked;
                data.previousStatus = Status.Invalid;
                data.isRecentyUnlocked = false;
                data.firstPlay = false;
                levelProgression[data.levelName] = data;
            }
        }

        public void LockAllLevels()
        {
            // Locks every child except level001, which is reset to Unlocked, recently unlocked and
            // first-play; nothing is saved here.
            int iChildCount = this.transform.childCount;
            for (int i = 0; i < iChildCount; ++i)
            {
                Transform trans = this.transform.GetChild(i);
                LevelProgressionData data = trans.GetComponent<LevelProgressionData>();

                /* Rename name of GameObject to match it's correspondent Name */
                data.gameObject.name = data.levelName;
                Assertion.AssertNotNull(data);
                if (data.levelName.Equals("level001"))
                {
                    data.starsAcquired = Status.Unlocked;
                    data.previousStatus = Status.Invalid;
                    data.isRecentyUnlocked = true;
                    data.firstPlay = true;
                }
                else
                {
                    data.starsAcquired = Status.Locked;
                    data.previousStatus = Status.Invalid;
                    data.isRecentyUnlocked = false;
                    data.firstPlay = false;
                }
                levelProgression[data.levelName] = data;
            }
        }
    }

}
