/*
 * The account windows of the settings screen. While a Facebook sign-in runs it shows a loading
 * cover (ShowLoading). When the account signed in already has progress under another player id,
 * BarangayDataHandler opens the Overwrite window: keep that account's progress (overwrite this
 * device's) or carry on with this device's id. The settings' Facebook button opens the Logout
 * window: logging out resets the game's data to a signed-out player. FadeOut closes everything.
 */
using UnityEngine;
using Common.Utils;
using Garneto;
using Garrovio.Data;

public class OverwriteManager : MonoBehaviour
{
    public enum WindowType
    {
        Overwrite,
        Logout,
    }

    #region Serialized Variables
    [SerializeField] private GameObject fade;
    [SerializeField] private GameObject loading;
    [SerializeField] private GameObject overwriteWindow;
    [SerializeField] private GameObject logoutWindow;
    #endregion

    #region Unity Events
    private void Awake()
    {
        Factory.Register<OverwriteManager>(this);
    }

    private void OnDestroy()
    {
        Factory.Clean<OverwriteManager>();
    }
    #endregion

    #region Public Functions
    public void ShowLoading(bool show)
    {
        fade.SetActive(show);
        loading.SetActive(show);
    }

    public void UpdateDisplay(WindowType window)
    {
        Debug.LogFormat("[GARNETO] OverwriteManager::UpdateDisplay Window:{0}", window);

        loading.SetActive(false);
        fade.SetActive(true);
        overwriteWindow.SetActive(window == WindowType.Overwrite);
        logoutWindow.SetActive(window == WindowType.Logout);
    }

    public void FadeOut()
    {
        loading.SetActive(false);
        overwriteWindow.SetActive(false);
        logoutWindow.SetActive(false);
        fade.SetActive(false);
    }
    #endregion

    #region Window Buttons
    /// <summary>
    /// Overwrite window, yes: take the signed-in account's progress. BarangayDataHandler fetches
    /// it and closes the cover (FadeOut) when done.
    /// </summary>
    public void AcceptOverwrite()
    {
        overwriteWindow.SetActive(false);
        ShowLoading(true);
        Factory.Get<BarangayDataHandler>().SignalOverrideUpdate(true);
    }

    /// <summary>
    /// Overwrite window, no: carry on with this device's player id.
    /// </summary>
    public void DeclineOverwrite()
    {
        FadeOut();
        Factory.Get<BarangayDataHandler>().SignalOverrideUpdate(false);
    }

    /// <summary>
    /// Logout window, yes: signed out, the game's data is reset.
    /// </summary>
    public void AcceptLogout()
    {
        FadeOut();
        Factory.Get<SessionData>().toggleFacebook.Value = false;
        Factory.Get<BarangayDataHandler>().SignalResetGame();
        Factory.Get<SettingManager>().EnableFBButton(true);
    }

    /// <summary>
    /// Logout window, no: still signed in.
    /// </summary>
    public void DeclineLogout()
    {
        FadeOut();
        Factory.Get<SettingManager>().EnableFBButton(true);
    }
    #endregion
}
