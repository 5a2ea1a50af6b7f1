/*
 * Drives the settings screen: background-music, sound and alarm toggles backed by SessionData, a
 * Facebook connect/logout button, the switch between the settings and credits pages, and external
 * links. Awake registers with Factory, listens for the Facebook login result signals, and
 * subscribes the three labels' visibility to the session's toggle streams until the object is
 * destroyed. OnEnable copies the stored values into the Toggle widgets while setup is false, so
 * any Toggle* handler reached during that copy does nothing. Login dispatches a request signal,
 * disables the button and shows a loading overlay; LoginFailed or LoginSuccess then re-enables the
 * button.
 */
using Garrovio;
using Garrovio.Data;
using Common.Query;
using Common.Signal;
using Common.Utils;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Garneto;
public class SettingManager : MonoBehaviour {

    [SerializeField]
    private Toggle bgmToggle, sfxToggle, alarmToggle;

    [SerializeField]
    private UnityEngine.UI.Button FBButton;
    [SerializeField]
    private Text FBText;

    [SerializeField]
    private GameObject creditsPage;
    [SerializeField]
    private GameObject settingsPage;
    [SerializeField]
    private GameObject fade;
    [SerializeField]
    private GameObject overrideWindow;

    [SerializeField]
    private Text bgmText, sfxText, alertText;

    /// <summary>
    /// Cache filled by ResolvedSessionData; OnEnable declares a local of the same name, but it
    /// still comes from the same call.
    /// </summary>
    SessionData sessionData;
    /// <summary>
    /// False while OnEnable is writing the stored values into the toggles; ToggleBGM, ToggleSFX and
    /// ToggleAlert act only when it is true.
    /// </summary>
    bool setup;

    void Awake()
    {
        Factory.Register<SettingManager>(this);
        S88Signals.ON_FACEBOOK_LOGIN_FAILED.AddListener(LoginFailed);
        S88Signals.ON_FACEBOOK_LOGIN_SUCCESSFUL.AddListener(LoginSuccess);

        // init events
        ResolvedSessionData().ToggleBGM.TakeUntilDestroy(this).Subscribe(EnableBGM);
        ResolvedSessionData().ToggleSFX.TakeUntilDestroy(this).Subscribe(EnableSFX);
        ResolvedSessionData().ToggleAlarm.TakeUntilDestroy(this).Subscribe(EnableAlert);

        ResolvedSessionData().ToggleFacebook.TakeUntilDestroy(this).Subscribe(IsConnected);
    }

    void OnDestroy()
    {
        Factory.Clean<SettingManager>();
        S88Signals.ON_FACEBOOK_LOGIN_FAILED.RemoveListener(LoginFailed);
        S88Signals.ON_FACEBOOK_LOGIN_SUCCESSFUL.RemoveListener(LoginSuccess);
    }

    void OnEnable()
    {
        var sessionData = ResolvedSessionData();
        setup = false;

        bgmToggle.isOn = sessionData.toggleBgm.Value;
        sfxToggle.isOn = sessionData.toggleSfx.Value;
        alarmToggle.isOn = sessionData.toggleAlarm.Value;
        IsConnected(sessionData.ToggleFacebook.Value);

        setup = true;
    }

    void Start()
    {
        // && binds tighter than ||, so the button is disabled in the GameKernel scene whatever the
        // connection state, and in any other scene only when getConnection and internetStatus are
        // both false.
        if (QuerySystem.Query<EScene>("CurrentScene") == EScene.GameKernel || !Factory.Get<BarangayDataHandler>().getConnection && !Factory.Get<BarangayDataHandler>().internetStatus)
        {
            FBButton.interactable = false;
        }
        else
        {
            FBButton.interactable = true;   
        }
            
    }

    void EnableBGM(bool p_value)
    {
        bgmText.enabled = p_value;
    }

    void EnableSFX(bool p_value)
    {
        sfxText.enabled = p_value;
    }

    void EnableAlert(bool p_value)
    {
        alertText.enabled = p_value;
    }

    public void ToggleBGM()
    {
        // Skipped during OnEnable, so setting isOn there neither plays a click nor changes the
        // stored value.
        if (setup)
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
            Factory.Get<SessionData>().toggleBgm.Value = !Factory.Get<SessionData>().ToggleBGM.Value;
        }
    }

    public void ToggleSFX()
    {
        if (setup)
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
            Factory.Get<SessionData>().toggleSfx.Value = !Factory.Get<SessionData>().toggleSfx.Value;
        }
    }

    public void ToggleAlert()
    {
        if (setup)
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
            Factory.Get<SessionData>().toggleAlarm.Value = !Factory.Get<SessionData>().toggleAlarm.Value;
        }
    }

    public void ToggleFB()
    {
        Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick);
        // The stored Facebook flag, not the button label, decides between logging in and logging
        // out.
        if (!Factory.Get<SessionData>().toggleFacebook.Value)
        {
            Login();
        }
        else
        {
            Logout();
        }
    }

    /// <summary>
    /// Undoes Login: the button is usable again, shows Connect, and the loading overlay is hidden.
    /// </summary>
    void LoginFailed(ISignalParameters param)
    {
        EnableFBButton(true);
        IsConnected(false);
        Factory.Get<OverwriteManager>().ShowLoading(false);
    }

    /// <summary>
    /// Marks the session as connected and relabels the button as Logout; the flag is written after
    /// the label update.
    /// </summary>
    void LoginSuccess(ISignalParameters param)
    {
        EnableFBButton(true);
        IsConnected(true);
        Factory.Get<SessionData>().toggleFacebook.Value = true;
    }

    public void Login()
    {
        Factory.Get<OverwriteManager>().ShowLoading(true);
        EnableFBButton(false);
        S88Signals.FACEBOOK_LOGIN_REQUESTED.Dispatch(); 
    }

    public void Logout()
    {
        // The session's Facebook flag is not changed here; the button stays disabled until
        // something else re-enables it.
        EnableFBButton(false);
        Factory.Get<OverwriteManager>().UpdateDisplay(OverwriteManager.WindowType.Logout);
    }

    public void EnableFBButton(bool enable)
    {
        FBButton.interactable = enable;
    }

    /// <summary>
    /// Both branches set the same white colours; only the label differs: Logout when connected,
    /// Connect otherwise.
    /// </summary>
    public void IsConnected(bool connected)
    {
        //free and connected || connected
        if (connected)
        {

            FBButton.GetComponent<Image>().color = Color.white;
            FBText.text = "Logout";
            FBText.color = Color.white;
        }
        //free and not connected || not connected
        else
        {

            FBButton.GetComponent<Image>().color = Color.white;
            FBText.text = "Connect";
            FBText.color = Color.white;
        }
    }

    /// <summary>
    /// Swaps the settings page for credits, shows the fade layer and retitles the top bar;
    /// disableCredits reverses this.
    /// </summary>
    public void Credits()
    {

		settingsPage.SetActive(false);
		Factory.Get<TopBarRoot>().SetTitle("Credits");
        fade.SetActive(true);
        creditsPage.SetActive(true);
    }

    public void disableCredits()
    {
        // Fade and credits are hidden only if credits is open, but the settings page and its title
        // are restored in every case.
        if (creditsPage.activeSelf)
        {
            fade.SetActive(false);
            creditsPage.SetActive(false);
        }
        settingsPage.SetActive(true);
		Factory.Get<TopBarRoot> ().SetTitle ("Settings");
    }
    public void RestorePurchase()
    {
    }

    public void PrivacyPolicy()
    {
        // Each link is handed to the operating system via Application.OpenURL; the contact link is
        // a mailto with a preset subject.
        Application.OpenURL("http://publisher.example/privacy-policy-2/");
    }

    public void ContactUs()
    {
        Application.OpenURL("mailto: gamesupport@studio.example?subject= [Barangay 143] - Contact Us");
    }
    public void TermsAndCondition()
    {
        Application.OpenURL("http://publisher.example/terms-and-condition/");
    }

    /// <summary>
    /// Fetches SessionData from Factory once, on first use, and returns the cached instance on
    /// later calls.
    /// </summary>
    private SessionData ResolvedSessionData()
    {
        if (sessionData == null)
        {
            sessionData = Factory.Get<SessionData>();
        }
        return sessionData;
    }
}
