// The Player's scene table, part: the settings scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garneto;
using Garrovio;
using Garrovio.Data;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Player
{
    public static partial class SceneTable
    {
        private static void RegisterSettings()
        {
            Host.Scenes["Settings"] = SettingsScene;
        }

        private static void SettingsScene()
        {
            Root("Settings", out GameObject root);
            SettingsRoot settings = root.AddComponent<SettingsRoot>();
            SettingManager manager = root.AddComponent<SettingManager>();
            Transform page = Obj("SettingsPage", root.transform).transform;
            Set(manager, "settingsPage", page.gameObject);
            Set(manager, "bgmToggle", Switch("BGM", page, manager.ToggleBGM));
            Set(manager, "bgmText", Label("BGMOn", page, "BGM on"));
            Set(manager, "sfxToggle", Switch("SFX", page, manager.ToggleSFX));
            Set(manager, "sfxText", Label("SFXOn", page, "SFX on"));
            Set(manager, "alarmToggle", Switch("Alarm", page, manager.ToggleAlert));
            Set(manager, "alertText", Label("AlarmOn", page, "Alarm on"));
            Button facebook = Press("Facebook", page, manager.ToggleFB);
            facebook.gameObject.AddComponent<Image>();
            Set(manager, "FBButton", facebook);
            Set(manager, "FBText", Label("FacebookText", facebook.transform));
            Press("Credits", page, manager.Credits);
            Press("RestorePurchase", page, manager.RestorePurchase);
            Press("Privacy", page, manager.PrivacyPolicy);
            Press("Terms", page, manager.TermsAndCondition);
            Press("Contact", page, manager.ContactUs);
            Press("DeleteLocalData", page, page.gameObject.AddComponent<DeleteLocalData>().DeleteLocal);
            GameObject fade = Picture("Fade", root.transform, "fade").gameObject;
            fade.SetActive(false);
            Set(manager, "fade", fade);
            GameObject credits = Obj("CreditsPage", root.transform);
            credits.SetActive(false);
            Text roll = Label("CreditsRoll", credits.transform, "Credits");
            roll.gameObject.AddComponent<ScrollRect>();
            Set(credits.AddComponent<Credits>(), "creditsParent", roll.gameObject);
            Set(manager, "creditsPage", credits);
            Set(settings, "creditPage", credits);
        }

    }
}
