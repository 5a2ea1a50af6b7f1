/*
 * Keeps one MonoBehaviour's per-session game state: the current level, popup, shop, login flag,
 * shot, ball and performance counts, twelve reactive per-phase counters and four reactive settings
 * toggles. Only the toggles are stored on disk. Awake loads them from an encrypted JSON file under
 * Application.persistentDataPath, or writes defaults when the file is missing, and OnDisable
 * writes them back. OnEnable registers the instance with Factory and OnDisable removes that
 * registration after saving, so Awake's load runs before the instance is registered. Count setters
 * clamp at zero and dispatch GameSignals, and StarResult grades the shot count against the active
 * level's star requirements.
 */
using UnityEngine;
using UniRx;
using System.Threading;
using System.IO;
using Common.Extensions;
using Common.Utils;
using System.Collections.Generic;
using Garneto;

namespace Garrovio.Data
{
    public class SessionData : MonoBehaviour, IFormatter
    {
        //Json key.
        public const string SESSION_DATA_FOLDER = "PlayerData";
        /// <summary>
        /// Folder, file name and extension are joined by ResolvePath into
        /// persistentDataPath/PlayerData/sessionData.json.
        /// </summary>
        public const string SESSION_DATA_FILE = "sessionData";
        public const string FILE_EXT = "json";
        /// <summary>
        /// The TOGGLE keys name the settings in the saved JSON; TOGGLE_FB_KEY is written on save,
        /// but load takes the Facebook toggle from FB.IsLoggedIn instead.
        /// </summary>
        public const string TOGGLE_ALARM_KEY = "ToggleAlarmKey";
        public const string TOGGLE_SFX = "ToggleSFXKey";
        public const string TOGGLE_BGM_KEY = "ToggleBGMKey";
        public const string TOGGLE_FB_KEY = "ToggleFBKey";
        /// <summary>
        /// Starting level until UpdateCurrentLevel changes it; ClearCurrentLevel sets an empty
        /// string rather than returning to this value.
        /// </summary>
        public const string DEFAULT_LEVEL = "level002";
        public const int DEFAULT_CUT_SCENE_CATEGORY = 0;
        /// <summary>
        /// Parameter name under which SetBallCountMax sends the maximum ball count with
        /// OnUpdateMaxBalls.
        /// </summary>
        public const string MAX_BALLS_PARAM = "MaxBalls";

        #region "In Game Session Data"
        public CinematicType ActiveCinematic;

        [SerializeField]
        private string currentLevel = DEFAULT_LEVEL;

        [SerializeField]
        private bool gameResult;

        /// <summary>
        /// popUpWindow and popUpWindowEnum hold the same popup as a name and as an enum;
        /// UpdatePopUp always sets both together.
        /// </summary>
        [SerializeField]
        private string popUpWindow = string.Empty;

        [SerializeField]
        private Popup popUpWindowEnum;

        [SerializeField]
        private int cutSceneCategory = DEFAULT_CUT_SCENE_CATEGORY;

        [SerializeField]
        private ShopType myShop;

        [SerializeField]
        private int shootCount;

        [SerializeField]
        private bool userIsLogin;

        [SerializeField]
        private int ballCount;

        [SerializeField]
        private int performaceCount;

        /// <summary>
        /// The per-phase counters are exposed as the reactive properties themselves, so callers can
        /// set Value and subscribers see each change; ResetInGameSession zeroes all twelve.
        /// </summary>
        [SerializeField]
        private IntReactiveProperty shootingMissCount;

        [SerializeField]
        private IntReactiveProperty shootingShootCount;

        [SerializeField]
        private IntReactiveProperty dribblingNextRowCount;

        [SerializeField]
        private IntReactiveProperty dribblingCollectedToken;

        [SerializeField]
        private IntReactiveProperty dribblingMissedToken;

        [SerializeField]
        private IntReactiveProperty dribblingBallMissCount;

        [SerializeField]
        private IntReactiveProperty blockingBlockedCount;

        [SerializeField]
        private IntReactiveProperty blockingBlockedFail;

        [SerializeField]
        private IntReactiveProperty dunkingSuccessfulDunk;

        [SerializeField]
        private IntReactiveProperty dunkingFailDunk;

        [SerializeField]
        private IntReactiveProperty dunkingSuccessfulGesture;

        [SerializeField]
        private IntReactiveProperty dunkingFailGesture;

        #endregion

        /// <summary>
        /// Load and default save replace the toggles with new BoolReactiveProperty instances, so a
        /// subscription taken on an earlier instance stops seeing changes once LoadSessioNData runs
        /// again.
        /// </summary>
        [SerializeField]
        public BoolReactiveProperty toggleAlarm ;
        [SerializeField]
        public BoolReactiveProperty toggleSfx ;
        [SerializeField]
        public BoolReactiveProperty toggleBgm ;
        [SerializeField]
        public BoolReactiveProperty toggleFacebook ;

        /// <summary>
        /// Recomputed by ResolvePath before every load and save, so a serialized value here never
        /// decides where data is written.
        /// </summary>
        [SerializeField]
        private string sessionDataPath;

        #region Properties

        public bool GameResult
        {
            get { return gameResult; }
        }

        public string CurrentLevel
        {
            get
            {
                return currentLevel;
            }
        }

        public string CurrentPopUp
        {
            get { return popUpWindow; }
        }

        public Popup CurrentPopUpEnum
        {
            get
            {
                return popUpWindowEnum;
            }
        }

        public int CutSceneCategory
        {
            get
            {
                return cutSceneCategory;
            }
        }

        public ShopType getShop
        {
            get
            {
                return myShop;
            }
        }

        public void SetShop(ShopType p_shop)
        {
            myShop = p_shop;
        }

        public int ShootCount
        {
            get
            {
                return shootCount;
            }
        }
        public bool getUserLogin
        {
            get { return userIsLogin; }
        }

        public void SetUserLoginStatus(bool p_login)
        {
            userIsLogin = p_login;
        }

        public int BallCount
        {
            get
            {
                return ballCount;
            }
        }

        public int PerformanceCount
        {
            get
            {
                return performaceCount;
            }
        }

        public IntReactiveProperty ShootingMissCount
        {
            get { return shootingMissCount; }
        }

        public IntReactiveProperty ShootingShootCount
        {
            get { return shootingShootCount; }
        }

        public IntReactiveProperty DribblingNextRowCount
        {
            get { return dribblingNextRowCount; }
        }

        public IntReactiveProperty DribblingCollectedToken
        {
            get { return dribblingCollectedToken; }
        }

        public IntReactiveProperty DribblingMissedToken
        {
            get { return dribblingMissedToken; }
        }

        public IntReactiveProperty DribblingBallMissCount
        {
            get { return dribblingBallMissCount; }
        }

        public IntReactiveProperty BlockingBlockedCount
        {
            get { return blockingBlockedCount; }
        }

        public IntReactiveProperty BlockingBlockedFail
        {
            get { return blockingBlockedFail; }
        }

        public IntReactiveProperty DunkingSuccessfulDunk
        {
            get { return dunkingSuccessfulDunk; }
        }

        public IntReactiveProperty DunkingFailDunk
        {
            get { return dunkingFailDunk; }
        }

        public IntReactiveProperty DunkingSuccessfulGesture
        {
            get { return dunkingSuccessfulGesture; }
        }

        public IntReactiveProperty DunkingFailGesture
        {
            get { return dunkingFailGesture; }
        }

        public BoolReactiveProperty ToggleAlarm { get { return toggleAlarm; } }
        public BoolReactiveProperty ToggleSFX { get { return toggleSfx; } }
        public BoolReactiveProperty ToggleBGM { get { return toggleBgm; } }
        public BoolReactiveProperty ToggleFacebook { get { return toggleFacebook; } }

        #endregion

        #region Unity Instantiated Methods

        /// <summary>
        /// Loading in Awake sets the toggles and path before OnEnable registers the instance.
        /// </summary>
        void Awake()
        {
            LoadSessioNData();
        }

        void OnEnable()
        {
            Factory.Register<SessionData>(this);
        }

        /// <summary>
        /// Toggles are written on every disable, then the Factory registration is removed.
        /// </summary>
        void OnDisable()
        {
            SaveSessionData();
            Factory.Clean<SessionData>();
        }

        #endregion

        #region External Methods

        public void UpdateCurrentLevel(string currentLevel)
        {
            this.currentLevel = currentLevel;
        }

        public void UpdateCutScene(int category)
        {
            cutSceneCategory = category;
        }

        /// <summary>
        /// ToEnum turns the name into a Popup and the enum overload stores it, so CurrentPopUp
        /// holds the enum's own name rather than the raw argument.
        /// </summary>
        public void UpdatePopUp(string name)
        {
            UpdatePopUp(name.ToEnum<Popup>());
        }

        public void UpdatePopUp(Popup popUp)
        {
            popUpWindow = popUp.ToString();
            popUpWindowEnum = popUp;
        }

        public void ClearCurrentLevel()
        {
            currentLevel = string.Empty;
        }

        public void SetRoundResult(bool result)
        {
            gameResult = result;
        }

        /// <summary>
        /// Routed through ResetShootCount so the clamp and the OnUpdateShootCount dispatch apply.
        /// </summary>
        public void IncrementShootCount()
        {
            ResetShootCount(shootCount + 1);
        }

        /// <summary>
        /// At zero balls the clamp keeps the count at 0, yet both signals still dispatch; e.g.
        /// ballCount 0 calls ResetBallCount(-1), which stores 0.
        /// </summary>
        public void DeductBallCount()
        {
            ResetBallCount(ballCount - 1);

            GameSignals.OnDeductBallCount.Dispatch();
        }

        /// <summary>
        /// Plays PerformanceGain002 on every gain through the AudioPlayer fetched from Factory.
        /// </summary>
        public void IncrementPerformanceCount()
        {
            ResetPerformanceCount(performaceCount + 1);
            Factory.Get<AudioPlayer>().PlaySFX(SFX.PerformanceGain002);
        }

        public void ResetShootCount(int shootCount)
        {
            // Negative input is stored as 0, and the signal fires even when the value is
            // unchanged.
            this.shootCount = Mathf.Max(shootCount, 0);
            GameSignals.OnUpdateShootCount.Dispatch();
        }

        public void ResetBallCount(int ballCount)
        {
            this.ballCount = Mathf.Max(ballCount, 0);
            GameSignals.OnUpdateBallCount.Dispatch();
        }

        /// <summary>
        /// The maximum is not stored here; it only travels as the MaxBalls parameter of
        /// OnUpdateMaxBalls, cast to uint, so in an unchecked context a negative value wraps to a
        /// large number.
        /// </summary>
        public void SetBallCountMax(int maxBalls)
        {
            GameSignals.OnUpdateMaxBalls.ClearParameters();
            GameSignals.OnUpdateMaxBalls.AddParameter(MAX_BALLS_PARAM, (uint) maxBalls);
            GameSignals.OnUpdateMaxBalls.Dispatch();
        }

        public void ResetPerformanceCount(int performaceCount)
        {
            this.performaceCount = Mathf.Max(performaceCount, 0);
            GameSignals.OnUpdatePerformanceCount.Dispatch();
        }
            
        /// <summary>
        /// Grades ShootCount against the current level's thresholds, testing three stars first;
        /// e.g. requirements 3, 6 and 9 with 7 shots give TwoStar. A count below Star1Requirement,
        /// or any phase other than SHOOTING, reaches the failed assertion and returns Invalid.
        /// </summary>
        public RewardType StarResult(Garrovio.Gameplay.GamePhase phase)
        {
            var star1Req = Factory.Get<LevelManager>().Level.Star1Requirement;
            var star2Req = Factory.Get<LevelManager>().Level.Star2Requirement;
            var star3Req = Factory.Get<LevelManager>().Level.Star3Requirement;

            switch (phase)
            {
                case Garrovio.Gameplay.GamePhase.SHOOTING:
                    {
                        if (ShootCount >= star3Req)
                            return RewardType.ThreeStar;
                        else if (ShootCount >= star2Req)
                            return RewardType.TwoStar;
                        else if (ShootCount >= star1Req)
                            return RewardType.OneStar;
                        break;
                    }
                default:
                    break;
            }

            Assertion.Assert(false);
            return RewardType.Invalid;
        }

        /// <summary>
        /// Computes the same grade as StarResult from the same level thresholds and shot count.
        /// </summary>
        public RewardType StarReward(Garrovio.Gameplay.GamePhase phase)
        {
            var star1Req = Factory.Get<LevelManager>().Level.Star1Requirement;
            var star2Req = Factory.Get<LevelManager>().Level.Star2Requirement;
            var star3Req = Factory.Get<LevelManager>().Level.Star3Requirement;

            switch (phase)
            {
                case Garrovio.Gameplay.GamePhase.SHOOTING:
                    {
                        if (ShootCount >= star3Req)
                            return RewardType.ThreeStar;
                        else if (ShootCount >= star2Req)
                            return RewardType.TwoStar;
                        else if (ShootCount >= star1Req)
                            return RewardType.OneStar;
                        break;
                    }
                default:
                    break;
            }

            Assertion.Assert(false);
            return RewardType.Invalid;
        }
            
        /// <summary>
        /// E.g. a persistentDataPath of P yields P/PlayerData/sessionData.json.
        /// </summary>
        private void ResolvePath()
        {
            sessionDataPath =
                string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, SESSION_DATA_FOLDER, SESSION_DATA_FILE, FILE_EXT);
        }

        /// <summary>
        /// StreamWriter cannot create the file unless its folder exists, so saving calls this
        /// first.
        /// </summary>
        private void CreateFolder()
        {
            string resultFolder = string.Format("{0}/{1}/", Application.persistentDataPath, SESSION_DATA_FOLDER);

            if (!Directory.Exists(resultFolder))
            {
                Directory.CreateDirectory(resultFolder);
            }
        }

        /// <summary>
        /// Re-reads the saved file, which also zeroes the in-game counters; with no file it writes
        /// and applies the defaults.
        /// </summary>
        public void ResetSessionData()
        {
            LoadSessioNData();
        }

        /// <summary>
        /// Reads the whole file, decrypts it with Formatter and parses it with MiniJSON; JSON
        /// booleans come back as bool objects whose ToString, True or False, bool.Parse accepts. A
        /// missing key throws KeyNotFoundException.
        /// </summary>
        private void LoadSessioNData()
        {
            ResolvePath();

            if (File.Exists(sessionDataPath))
            {
                string rawData;
                using (var reader = File.OpenText(sessionDataPath))
                {
                    rawData = reader.ReadToEnd();
                }
                var decryptData = Formatter.DecryptData(rawData);
                var jsonDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(decryptData);

                toggleAlarm = new BoolReactiveProperty(
                    bool.Parse(jsonDict[SessionData.TOGGLE_ALARM_KEY].ToString()));

                toggleBgm = new BoolReactiveProperty(
                    bool.Parse(jsonDict[SessionData.TOGGLE_BGM_KEY].ToString()));

                toggleSfx = new BoolReactiveProperty(
                    bool.Parse(jsonDict[SessionData.TOGGLE_SFX].ToString()));

                // The Facebook toggle follows the live login state rather than the saved value,
                // and its existing instance is kept instead of replaced.
                toggleFacebook.Value = Facebook.Unity.FB.IsLoggedIn;

                ResetInGameSession();
            }
            else
            {
                // No file yet: create the folder and write the defaults, which also sets every
                // toggle.
                ResolvePath();
                CreateFolder();
                SaveDefaultSessionData();
            }
        }

        /// <summary>
        /// Only the four toggles are saved; counts, level and popup stay in memory for the session.
        /// </summary>
        private void SaveSessionData()
        {
            Dictionary<string, object> jsonDict = new Dictionary<string, object>();

            jsonDict.Add(TOGGLE_ALARM_KEY, ToggleAlarm.Value);
            jsonDict.Add(TOGGLE_BGM_KEY, ToggleBGM.Value);
            jsonDict.Add(TOGGLE_SFX, ToggleSFX.Value);
            jsonDict.Add(TOGGLE_FB_KEY, ToggleFacebook.Value);

            ResolvePath();
            CreateFolder();
            var jsonString = MiniJSON.Json.Serialize(jsonDict);
            SaveData(jsonString, sessionDataPath);
        }

        /// <summary>
        /// Defaults turn alarm, sound effects and music on and copy the Facebook login state, then
        /// zero the counters and write the file at once so the next load finds it.
        /// </summary>
        private void SaveDefaultSessionData()
        {
            toggleAlarm = new BoolReactiveProperty(true);
            toggleSfx = new BoolReactiveProperty(true);
            toggleBgm = new BoolReactiveProperty(true);
            toggleFacebook = new BoolReactiveProperty(Facebook.Unity.FB.IsLoggedIn);

            ResetInGameSession();

            SaveSessionData();
        }

        /// <summary>
        /// shootCount is zeroed directly, without the OnUpdateShootCount dispatch ResetShootCount
        /// does; ballCount and performaceCount are left as they are.
        /// </summary>
        public void ResetInGameSession()
        {
            shootCount = 0;
            shootingShootCount.Value = 0;
            shootingMissCount.Value = 0;
            dribblingCollectedToken.Value = 0;
            dribblingMissedToken.Value = 0;
            dribblingNextRowCount.Value = 0;
            dribblingBallMissCount.Value = 0;
            blockingBlockedCount.Value = 0;
            blockingBlockedFail.Value = 0;
            dunkingSuccessfulDunk.Value = 0;
            dunkingFailDunk.Value = 0;
            dunkingSuccessfulGesture.Value = 0;
            dunkingFailGesture.Value = 0;         
        }

        /// <summary>
        /// Encrypts the JSON with Formatter and writes it as one line; StreamWriter creates the
        /// file at path or overwrites it.
        /// </summary>
        public static void SaveData(string jsonData, string path)
        {
            var encryptData = Formatter.EncryptData(jsonData);

            object theLock = new object();
            Monitor.Enter(theLock);

            try
            {
                using (var sw = new StreamWriter(path))
                {
                    sw.WriteLine(encryptData);
                }
            }
            finally
            {
                Monitor.Exit(theLock);
            }
        }

        #endregion
    }
}
