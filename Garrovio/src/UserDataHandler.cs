/*
 * Keeps the player's profile strings in memory, reads and writes them as an encrypted JSON file
 * under the persistent data folder, and merges in values sent by the server. StartUserData
 * resolves the per-player path and loads the file. LoadServerData merges server values, sets the
 * session's Facebook flag, then rewrites the file and signals a player update. Every save is
 * encrypted by Formatter and written by a coroutine 1.5 seconds later. The path is built from
 * PlayerData's PlayerID, so PlayerData must be registered in the Factory before any path is
 * resolved.
 */
using UnityEngine;
using Facebook.MiniJSON;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Garrovio;
using Garrovio.Data;
using Garneto;
using Common.Utils;
public class UserDataHandler  : MonoBehaviour {
	#region KEYS
	private        const   string                  USER_DATA_FOLDER    = "UserData";
    /// <summary>
    /// {0} is replaced by the player ID, so each player gets a separate file.
    /// </summary>
    private        const   string                  USER_DATA_FILE      = "PlayerData{0}";
    private        const   string                  FILE_EXT            = "json";
    /// <summary>
    /// The saved file and the server dictionary use the same key strings, so both sides must use
    /// these exact names.
    /// </summary>
    public  const   string  PLAYER_ID_KEY	    = "player_id";
    public  const   string  FB_ID              = "fb_id";
    public  const   string	USER_EMAIL          = "email";
    public  const   string	USER_AUTH_TOKEN     = "auth_token";
    public  const   string	USER_LAST_NAME      = "last_name";
    public  const   string	USER_FIRST_NAME     = "first_name";
    public  const   string	USER_NICKNAME       = "nick_name";
    public  const   string  USER_GOOGLE_ID      = "google_id";
    public  const   string  USER_APPLE_ID       = "apple_id";
    public  const   string  USER_PROFILE_PHOTO  = "profile_photo";
    #endregion

    #region FIELDS
    /// <summary>
    /// Stays empty until ResolvePath or getOfflinePath runs. While it is empty, File.Exists returns
    /// false and LoadPlayerData loads nothing.
    /// </summary>
    private         string                      userDataPath        = string.Empty;
	/// <summary>
	/// Filled lazily by ResolvedSessionData.
	/// </summary>
	private         SessionData                 sessionData         = null;
    [SerializeField] private string             lastName            = string.Empty;
    [SerializeField] private string             firstName           = string.Empty;
    [SerializeField] private string             nickName            = string.Empty;
    [SerializeField] private string             profilePhoto        = string.Empty;
    [SerializeField] private string             fbID                = string.Empty;
    [SerializeField] private string             googleID            = string.Empty;
    [SerializeField] private string             appleID             = string.Empty;
    [SerializeField] private string             email               = string.Empty;
    /// <summary>
    /// Held only in memory: CreateNewUserData never writes it to the file, so LoadPlayerData never
    /// restores it.
    /// </summary>
    [SerializeField] private string             authenticationToken = string.Empty;
    #endregion

    public string getLastName           => lastName;
    public string getFirstName          => firstName;
    public string getNickName           => nickName;
    public string getProfilePhoto       => profilePhoto;
    public string getfbID               => fbID;
    public string getGoogleID           => googleID;
    public string getAppleID            => appleID;
    public string getEmail              => email;
    public string getAuthToken          => authenticationToken;

    #region MONO
    /// <summary>
    /// Registers this instance so other code can reach it through Factory.Get; OnDestroy removes
    /// the registration.
    /// </summary>
    void Awake() => Factory.Register<UserDataHandler>(this);
    void OnDestroy() => Factory.Clean<UserDataHandler>();
    #endregion

    /// <summary>
    /// The path must be resolved first, because LoadPlayerData reads whatever userDataPath holds.
    /// </summary>
    public void StartUserData() {
        ResolvePath();
        LoadPlayerData();
    }
    /// <summary>
    /// For each key, MergeLocalAndServerData decides whether the server value wins, and a missing
    /// key keeps the local value. Present values are cast to string, so the server must send
    /// strings for these keys.
    /// </summary>
    public void LoadServerData(Dictionary<string,object> p_userDataDict) {
        firstName       = MergeLocalAndServerData(p_userDataDict, USER_FIRST_NAME   , firstName)        ? (string)p_userDataDict[USER_FIRST_NAME]   : firstName;
        lastName        = MergeLocalAndServerData(p_userDataDict, USER_LAST_NAME    , lastName)         ? (string)p_userDataDict[USER_LAST_NAME]    : lastName;
        email           = MergeLocalAndServerData(p_userDataDict, USER_EMAIL        , email)            ? (string)p_userDataDict[USER_EMAIL]        : email;
        fbID            = MergeLocalAndServerData(p_userDataDict, FB_ID             , fbID)             ? (string)p_userDataDict[FB_ID]             : fbID;
        googleID        = MergeLocalAndServerData(p_userDataDict, USER_GOOGLE_ID    , googleID)         ? (string)p_userDataDict[USER_GOOGLE_ID]    : googleID;
        appleID         = MergeLocalAndServerData(p_userDataDict, USER_APPLE_ID     , appleID)          ? (string)p_userDataDict[USER_APPLE_ID]     : appleID;
        nickName        = MergeLocalAndServerData(p_userDataDict, USER_NICKNAME     , nickName)         ? (string)p_userDataDict[USER_NICKNAME]     : nickName; 
        profilePhoto    = MergeLocalAndServerData(p_userDataDict, USER_PROFILE_PHOTO, profilePhoto)     ? (string)p_userDataDict[USER_PROFILE_PHOTO] : profilePhoto;
        // The Facebook toggle turns on whenever an fbID remains after the merge, whether it came
        // from the server or from local data.
        ResolvedSessionData().toggleFacebook.Value = fbID != string.Empty;

        // Persists the merged profile and signals the player update.
        CreateNewUserData();
    }
    /// <summary>
    /// True when the server value should replace the local one. The key must be present, and an
    /// empty server value is taken only if the local value is empty too. Example: server "" with
    /// local "Ana" gives false, so "Ana" is kept; server "Ben" with local "Ana" gives true, so
    /// "Ben" is taken.
    /// </summary>
    public bool MergeLocalAndServerData(Dictionary<string,object> p_credentials, string keyword, string userData) {
        if(p_credentials.ContainsKey(keyword)) {
            if((string)p_credentials[keyword] == string.Empty && userData != string.Empty) return false;
            else return true;
        } else return false;
    }
    /// <summary>
    /// Fills only fields that are still empty in memory (see CheckUserData), so values set earlier,
    /// for example by Facebook login, are not overwritten by the file.
    /// </summary>
    public void LoadPlayerData() {
        #region DEV NOTE
            //* File is Exists, Load Saved Data*/
        #endregion

        if(File.Exists(userDataPath)) {
            // The file holds encrypted text. It is decrypted before MiniJSON parses it, and the
            // top level must be a JSON object for the dictionary cast to work.
            var jsonStringFormat    = File.ReadAllText(userDataPath);
            var jsonStringData      = Formatter.DecryptData(jsonStringFormat);
            var jsonData            = (Dictionary<string,object>)Json.Deserialize(jsonStringData);

            firstName        = CheckUserData(jsonData,USER_FIRST_NAME   , firstName)?    (string)jsonData[USER_FIRST_NAME]   : firstName;
            lastName         = CheckUserData(jsonData,USER_LAST_NAME    , lastName)?     (string)jsonData[USER_LAST_NAME]    : lastName;
            email            = CheckUserData(jsonData,USER_EMAIL        , email)?        (string)jsonData[USER_EMAIL]        : email;
            fbID             = CheckUserData(jsonData,FB_ID             , fbID)?         (string)jsonData[FB_ID]             : fbID;
            googleID         = CheckUserData(jsonData,USER_GOOGLE_ID    , googleID)?     (string)jsonData[USER_GOOGLE_ID]    : googleID;
            appleID          = CheckUserData(jsonData,USER_APPLE_ID     , appleID)?      (string)jsonData[USER_APPLE_ID]     : appleID;
            nickName         = CheckUserData(jsonData,USER_NICKNAME     , nickName)?     (string)jsonData[USER_NICKNAME]     : nickName; 
            profilePhoto     = CheckUserData(jsonData,USER_PROFILE_PHOTO, profilePhoto)? (string)jsonData[USER_PROFILE_PHOTO] : profilePhoto;
        }
    }
    /// <summary>
    /// Makes sure the folder exists, then writes the current in-memory values, empty or not, as
    /// this player's file.
    /// </summary>
    public void CreateDefaultUserData() {
        ResolvePath();
        CreateUserDataFolder();
        CreateNewUserData();
    }
    public bool CheckUserData(Dictionary<string,object> p_dict, string key, string userData) {
        // && binds tighter than ?:, so this is true only when the key exists and the in-memory
        // value is empty. Example: file "Ana" with memory "" gives true; memory "Ben" gives false,
        // so "Ben" is kept.
        return p_dict.ContainsKey(key) && userData == string.Empty ? true : false;
    }
    #region Local Data
    private void CreateUserDataFolder() {
        var path = string.Format("{0}/{1}/", Application.persistentDataPath,USER_DATA_FOLDER);
        #region DEV NOTE
            /*Create the folder if it doesn't exist.*/
        #endregion
        if(!Directory.Exists(path)) {  
            // CreateDirectory also creates any missing parent folders.
            Directory.CreateDirectory(path);
        }
    }
    /// <summary>
    /// Rebuilds the whole file from the eight profile fields. The keys are distinct constants, so
    /// Add never meets a duplicate.
    /// </summary>
    private void CreateNewUserData() {
        // Create a Dictionary
        #region DEV NOTE
        //Create a new data dictionary.
        #endregion
        Dictionary<string,object> userDict = new Dictionary<string,object>();
        userDict.Add(USER_FIRST_NAME    , firstName);
        userDict.Add(USER_LAST_NAME     , lastName);
        userDict.Add(USER_NICKNAME      , nickName);
        userDict.Add(USER_EMAIL         , email);
        userDict.Add(FB_ID              , fbID);
        userDict.Add(USER_GOOGLE_ID     , googleID);
        userDict.Add(USER_APPLE_ID      , appleID);
        userDict.Add(USER_PROFILE_PHOTO , profilePhoto);

        ResolvePath();
        CreateUserDataFolder();
        // The server update is signalled only when a BarangayDataHandler is registered. It happens
        // before the local write, which itself completes 1.5 seconds later.
        if(Factory.Has<BarangayDataHandler>()) {
            #region DEV NOTE
                /*Sending the data to the server.*/
            #endregion
            Factory.Get<BarangayDataHandler>().SignalUpdatePlayer();
        }

        string      jsonFormat  = Json.Serialize(userDict);
        SaveData(jsonFormat,userDataPath);
    }
    public void SaveData(string jsonData,string path) {
        #region DEV NOTE
            /*
                 Storing user data into dictionary and convert it to an Json format as string, and get all the user data as a parameter to save it into designated local storage folder.
                 Encrypt the data before it is saved, and decrypt it when it's about to load the user data.
            */
        #endregion
        var encrypteData = Formatter.EncryptData(jsonData);
        // Returns at once; the actual write happens in StartSaving.
        StartCoroutine(StartSaving(encrypteData,path));
    }
    private IEnumerator StartSaving(string p_encryptedData, string p_path) {
        // Unity stops this coroutine if the component's object is disabled or destroyed during the
        // wait, and then nothing is written.
        yield return new WaitForSeconds(1.5f);
        // Constructing StreamWriter with a path replaces any existing file, so each save is a full
        // rewrite. WriteLine adds a trailing newline after the encrypted text.
        using (StreamWriter sw = new StreamWriter(p_path)) {
            sw.WriteLine(p_encryptedData);
        }
    }
    /// <summary>
    /// This getter has a side effect: it also stores the computed path in userDataPath, using the
    /// same formula as ResolvePath.
    /// </summary>
    public string getOfflinePath => userDataPath = 
        string.Format("{0}/{1}/{2}.{3}",Application.persistentDataPath,USER_DATA_FOLDER,string.Format(USER_DATA_FILE,Factory.Get<PlayerData>().PlayerID),FILE_EXT);

    /// <summary>
    /// Produces &lt;persistentDataPath&gt;/UserData/PlayerData&lt;PlayerID&gt;.json; for example,
    /// PlayerID 42 gives the file name PlayerData42.json.
    /// </summary>
    private void ResolvePath() {
        #region DEV NOTE
            /*Application.persistentDataPath = PathToUserDataFolder + UserDataFile
            */
        #endregion
        userDataPath = 
        string.Format("{0}/{1}/{2}.{3}",Application.persistentDataPath,USER_DATA_FOLDER,string.Format(USER_DATA_FILE,Factory.Get<PlayerData>().PlayerID),FILE_EXT);
    }
    /// <summary>
    /// Looks up SessionData in the Factory on first use and reuses it afterwards. A lookup that
    /// returned null is retried on the next call.
    /// </summary>
    Garrovio.Data.SessionData ResolvedSessionData() {
        if(sessionData == null) {
            sessionData = Factory.Get<Garrovio.Data.SessionData>();
        }

        return sessionData;
    }
    #endregion

    #region APIs
    /// <summary>
    /// Clears the in-memory fields only; the file on disk keeps its values until the next save.
    /// </summary>
    public void ResetData() {
        #region DEV NOTE
        //* Reset all the user data.
        #endregion
        lastName        = string.Empty;
        firstName       = string.Empty;
        nickName        = string.Empty;
        profilePhoto    = string.Empty;
        fbID            = string.Empty;
        googleID        = string.Empty;
        appleID         = string.Empty;
        email           = string.Empty;
        authenticationToken = string.Empty;
    }
    public void SetFirstName(string p_firstName)    => firstName = p_firstName;
    public void SetLastName(string p_lastName)      => lastName = p_lastName;
    public void SetEmail(string p_email)            => email = p_email;
    public void SetFBID(string p_fbID)              => fbID = p_fbID;
    public void setGoogleID(string p_googleID)      => googleID = p_googleID;
    public void setAppleID(string p_appleID)        => appleID = p_appleID;
    public void setNickName(string p_nickName)      => nickName = p_nickName;
    public void setProfilePhotoLink(string p_link)  => profilePhoto = p_link;

    public void setAuthenticationToken(string p_auth) => authenticationToken = p_auth;
    /// <summary>
    /// Overwrites the five Facebook-backed fields unconditionally, unlike the file and server
    /// merges, then signals the login. It writes nothing to disk itself.
    /// </summary>
    public void UpdateUserDataViaFB(string p_fbID,string p_firstName,string p_lastName, string p_email,string p_profilePhoto) {
        firstName       = p_firstName;
        lastName        = p_lastName;
        fbID            = p_fbID;
        email           = p_email;
        profilePhoto    = p_profilePhoto;
        Factory.Get<BarangayDataHandler>().SignalLoginFB();
    }
    /// <summary>
    /// Clears only the fields that UpdateUserDataViaFB sets; the nickname, Google and Apple IDs and
    /// the token are kept.
    /// </summary>
    public void ClearFBData() {
        firstName       = string.Empty;
        lastName        = string.Empty;
        fbID            = string.Empty;
        email           = string.Empty;
        profilePhoto    = string.Empty;
    }
    #endregion
}
