/*
 * Binds one settings row to the SessionData toggle chosen by settingsType. Start copies the stored
 * value into the checkbox. While the row is enabled, three reactive flags show or hide the icon,
 * checkbox and button, and checkbox changes are written back to the matching SessionData property.
 * Every subscription ends on disable and is rebuilt on the next enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Common.Utils;
using Common.Signal;
using System;
using Garrovio.Data;

namespace Garrovio.UI
{
    public class SettingsItem : MonoBehaviour
    {
        [SerializeField]
        private BoolReactiveProperty showIcon;
        [SerializeField]
        private BoolReactiveProperty showCheckBox;
        [SerializeField]
        private BoolReactiveProperty showButton;

        [SerializeField]
        private SettingsItemType settingsType;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Toggle checkBox;
        [SerializeField]
        private UnityEngine.UI.Button button;

        /// <summary>
        /// Filled lazily by ResolvedSessionData. The local variable of the same name in Start
        /// shadows this field but gets its value from the same resolver.
        /// </summary>
        private SessionData sessionData;

        private void Awake()
        {
            Assertion.AssertNotNull(icon);
            Assertion.AssertNotNull(checkBox);
            Assertion.AssertNotNull(button);
        }

        private void Start()
        {
            var sessionData = ResolvedSessionData();
            // Types other than the four toggles, such as RestorePurchase, leave the checkbox as it
            // was set in the scene.
            switch(settingsType)
            {
                case SettingsItemType.Alarm:
                    checkBox.isOn = sessionData.ToggleAlarm.Value;
                    break;
                case SettingsItemType.Bgm:
                    checkBox.isOn = sessionData.ToggleBGM.Value;
                    break;
                case SettingsItemType.Facebook:
                    checkBox.isOn = sessionData.ToggleFacebook.Value;
                    break;
                case SettingsItemType.Sfx:
                    checkBox.isOn = sessionData.ToggleSFX.Value;
                    break;
            }
        }

        private void OnEnable()
        {
            // UniRx reactive properties emit their current value on subscribe, so each part takes
            // its configured visibility at once. TakeUntilDisable ends the subscription when this
            // component is disabled.
            showIcon.TakeUntilDisable(this)
                .Subscribe(isActive =>
                {
                    icon.gameObject.SetActive(isActive);
                });

            showCheckBox.TakeUntilDisable(this)
                .Subscribe(isActive =>
                {
                    checkBox.gameObject.SetActive(isActive);
                });

            showButton.TakeUntilDisable(this)
                .Subscribe(isActive =>
                {
                    button.gameObject.SetActive(isActive);
                });

            // Skip(1) drops the current value that UniRx emits on subscribe. A change made later
            // in Start, which runs after the first OnEnable, still reaches this listener, but it
            // writes back the value that was just read.
            checkBox.OnValueChangedAsObservable()
                .Skip(1)
                .TakeUntilDisable(this)
                .Subscribe(toggled =>
                {
                    Debug.LogFormat("SettingsItem::CheckBox Type:{0} Value:{1}\n",
                        settingsType, toggled);
                    switch(settingsType)
                    {
                        case SettingsItemType.Alarm:
                            ResolvedSessionData().ToggleAlarm.Value = toggled;
                            break;
                        case SettingsItemType.Bgm:
                            ResolvedSessionData().ToggleBGM.Value = toggled;
                            break;
                        case SettingsItemType.Facebook:
                            ResolvedSessionData().ToggleFacebook.Value = toggled;
                            break;
                        case SettingsItemType.Sfx:
                            ResolvedSessionData().ToggleSFX.Value = toggled;
                            break;
                    }
                });

            // Clicks are logged with the row's type.
            button.OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(unit =>
                {
                    Debug.LogFormat("SettingsItem::Button Clicked Type:{0}\n",
                        settingsType);
                    switch(settingsType)
                    {
                        case SettingsItemType.RestorePurchase:
                            break;
                    }
                });
        }

        public void ButtonClick()
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
        }

        /// <summary>
        /// Gets SessionData from Factory the first time it is needed and reuses it. If the result
        /// is null, the lookup is repeated on the next call.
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
}
