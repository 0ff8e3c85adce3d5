/*
 * Options dialog that maps the sensitivity slider and the music and sound toggles onto persisted
 * PlayerPrefKeys values, and switches between tabbed panels. It also offers bug reporting by
 * email, iOS purchase restore and account recovery by code. Start loads saved values, wires the
 * tab buttons and picks which buttons appear, then waits for the opening transition before
 * selecting the first tab. Recovery runs as a coroutine that listens to the network's
 * OnRecoverLogin event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using System.Collections;
using System.Collections.Generic;

public class OptionsDialog : BaseDialog
{
    /// <summary>
    /// A tab: Button selects it, and Root is the panel shown while it is active.
    /// </summary>
    [Serializable]
    public class ToggleOption
    {
        public Button Button;
        public GameObject Root;
    }

    public Slider ControlSlider;
    public Toggle MusicToggle;
    public Toggle SoundToggle;
    public GameObject BugButton;
    public GameObject RestorePurchasesButton;
    public InputField RecoveryCodeInput;
    public Text RecoveryCodeOutput;
    /// <summary>
    /// Null until the first tab is selected.
    /// </summary>
    public ToggleOption ActiveToggle { get; private set; }

    /// <summary>
    /// Blocks EnterRecoveryCode while a recovery coroutine is running.
    /// </summary>
    private bool recoveryInProgress;

    public PlayerStats.TestTypes TestType;

    /// <summary>
    /// Inspector-editable copy of the config StatCondition, converted in Start before the profile's
    /// stats are checked.
    /// </summary>
    [Serializable]
    public class StatCondition
    {
        public StatScopeType Scope;
        public StatType Stat;
        public EqualityType Test;
        public long Amount;
    }

    public StatCondition[] BugStatConditions;

    public UIAnimSequence CharacterAnim;

    public List<ToggleOption> ToggleOptions;

    protected override bool CanCloseFromEscKey { get { return true; } }

    protected override void Start()
    {
        base.Start();

        // The stored value is normalised to 0..1, as written by SliderValueChanged. E.g. with a
        // range of 0.5 to 2, a stored 0.5 gives 0.5 + 0.5 × 1.5 = 1.25.
        ControlSlider.value = ControlSlider.minValue + PlayerPrefKeys.ControlSensitivityValue * (ControlSlider.maxValue - ControlSlider.minValue);
        MusicToggle.isOn = PlayerPrefKeys.MusicEnabledValue;
        SoundToggle.isOn = PlayerPrefKeys.SoundEnabledValue;

        foreach(var option in ToggleOptions)
        {
            // The local copy gives each click closure its own option.
            var thisToggle = option;
            thisToggle.Root.SetActive(false);
            thisToggle.Button.onClick.AddListener(() => SetActivetoggle(thisToggle));
        }

        var statConditions = Array.ConvertAll(BugStatConditions, s => new pelvotro.pangolin.config.StatCondition() { Scope = s.Scope, Stat = s.Stat, Amount = s.Amount, Test = s.Test });
        // The bug button appears only when the profile's stats pass the configured conditions
        // under TestType.
        bool showBugButton = App.Instance.Profile.Stats.CheckConditions(statConditions, TestType);

        BugButton.gameObject.SetActive(showBugButton);
        // Restore purchases is offered only on iOS.
        RestorePurchasesButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
        RecoveryCodeInput.characterLimit = GameConfigHandler.Instance.Data.GlobalConfig.RecoveryCodeFieldMaxCharacters;

        StartCoroutine(OnStart());
    }

    /// <summary>
    /// Selects the first tab only after the dialog's transition ends; ToggleOptions must hold at
    /// least one entry.
    /// </summary>
    private IEnumerator OnStart()
    {
        while (IsTransitionActive())
        {
            yield return null;
        }
        SetActivetoggle(ToggleOptions[0]);
    }

    private void SetActivetoggle(ToggleOption thisToggle)
    {
        if (ActiveToggle != thisToggle)
        {
            if (ActiveToggle != null)
            {
                ActiveToggle.Root.SetActive(false);
                // The previous tab's button becomes clickable again, while the new one is disabled
                // so the active tab can't be re-clicked.
                ActiveToggle.Button.interactable = true;
            }
            ActiveToggle = thisToggle;
            ActiveToggle.Root.SetActive(true);
            ActiveToggle.Button.interactable = false;
            CharacterAnim.OnTriggerSequence();
        }
    }

    public void SliderValueChanged(float value)
    {
        // This is the inverse of the mapping in Start, e.g. 1.25 on a 0.5 to 2 slider stores 0.5.
        PlayerPrefKeys.ControlSensitivityValue = (value - ControlSlider.minValue) / (ControlSlider.maxValue - ControlSlider.minValue);
    }

    public void MusicToggleChanged(bool value)
    {
        PlayerPrefKeys.MusicEnabledValue = value;

        // On iOS, music goes through the SAStereo instance if one exists. Elsewhere, turning music
        // off stops it and turning it on restarts the radio.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (SAStereoNS.SAStereo.Instance != null)
            {
                SAStereoNS.SAStereo.Instance.SetOn(value);
            }
        }
        else
        {
            if (value == false)
            {
                App.Instance.Sound.StopMusic();
            }
            else
            {
                App.Instance.RadioManager.Play();
            }
        }
    }

    public void SoundToggleChanged(bool value)
    {
        PlayerPrefKeys.SoundEnabledValue = value;
    }

    public void ReportBug()
    {
        var profile = App.Instance.Profile;

        LogstashLogger.Instance.SendWithStandardFields("bug report");

        // The fallback subject carries a [Clide] placeholder paired with the server or local
        // Clide.
        var subject = Lang.Tran("bug-report-subject2", "Clide", profile.GetServerOrLocalClide(), "Bug Report: [Clide]");
        var body = "bug-report-body2";
        var replacements = new Dictionary<string, string>()
        {
            ["Name"] = profile.Name,
            ["ServerClide"] = profile.ServerClide,
            ["LocalClide"] = profile.LocalClide,
            ["DeviceModel"] = SystemInfo.deviceModel,
            ["AppVersion"] = AppConfig.APP_VERSION,
            ["Language"] = DeviceSettings.Language,
            ["LeagueTier"] = profile.LeagueTier.ToString(),
        };
        // The fallback body's bracketed placeholders match the replacement keys above.
        OptionsDialog.SendMail(subject, Lang.Tran(body, replacements,
                @"Hi!
While playing the game, I found the following bug:



Sincerely,
[Name].

Please do not write below this line
________________________________________________________________________
Clide: [ServerClide] [LocalClide]
Device: [DeviceModel]
Version: [AppVersion]
Language: [Language]
League: [LeagueTier]
"));
    }

    public void EnterRecoveryCode()
    {
        if (!FeatureFlags.RecoveryCodes)
        {
            return;
        }

        // Ignores the request while recovery runs or when no code has been entered.
        if (recoveryInProgress || RecoveryCodeInput == null || string.IsNullOrEmpty(RecoveryCodeInput.text))
        {
            return;
        }

        ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters(
            Lang.Tran("help-recoverycodesconfirm", "Recover your account to this device.\n\nNo other device will be able to access the recovered account.\n\nThe account on this device will be removed."),
            Lang.Tran("CallToAction_OK", "OK"), delegate ()
            {
                // The code is read when OK is pressed, not when the button was clicked.
                StartCoroutine(RecoverAccount(RecoveryCodeInput.text));
            }, prefabPath: "UIPrefabs/RecoveryCodeConfirm"));
    }

    public void RestorePurchases()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PangolinIAP.RestorePurchases();
        }
    }

    private IEnumerator RecoverAccount(string recoveryCode)
    {
        recoveryInProgress = true;

        // Subscribed before the network call so its result reaches OnRecoverLogin. It is removed
        // afterwards, and also in Close, so a dialog closed mid-recovery stops receiving it.
        App.Instance.Network.OnRecoverLogin += OnRecoverLogin;

        RecoveryCodeOutput.color = Color.white;
        RecoveryCodeOutput.text = Lang.Tran("help-recoverycodesprogress", "Recovering account...");

        yield return App.Instance.Network.RecoverAccount(recoveryCode);

        App.Instance.Network.OnRecoverLogin -= OnRecoverLogin;

        recoveryInProgress = false;
    }

    public override void Close()
    {
        base.Close();

        App.Instance.Network.OnRecoverLogin -= OnRecoverLogin;
    }

    private void OnRecoverLogin(string recoveredCinta)
    {
        // A null or empty result means recovery failed, and it is shown in red.
        if (string.IsNullOrEmpty(recoveredCinta))
        {
            RecoveryCodeOutput.color = Color.red;
            RecoveryCodeOutput.text = Lang.Tran("help-recoverycodeserror", "Recovery failed.");
        }
        else
        {
            RecoveryCodeOutput.color = Color.white;
            RecoveryCodeOutput.text = Lang.Tran("help-recoverycodessuccess", "Recovery success.");
        }
    }

    public static void SendMail(string subject, string body)
    {
        // E.g. the subject "Bug Report" yields mailto:<address>?subject=Bug%20Report&body=...; an
        // empty subject or body part is left out.
        string mail = "mailto:" + To()
                              + "?" + URLPart("subject=", subject)
                              + URLPart("&body=", body);

        Debug.Log(mail);
        Application.OpenURL(mail);
    }

    private static string To()
    {
        return GameConfigHandler.Instance.Data.SystemConfig.CCSEmailAddress;
    }

    private static string URLPart(string prefix, string body)
    {
        if (string.IsNullOrEmpty(body))
        {
            return string.Empty;
        }

        // EscapeURL form-encodes spaces as "+", which mailto links don't read as spaces, so they
        // are rewritten to %20. A literal "+" is already escaped and is unaffected.
        return prefix + WWW.EscapeURL(body).Replace("+", "%20");
    }
}
