using UnityEngine;
using UnityEngine.UI;

public class UISettingsMenu : UIBasePopupMenu
{
    public Text SupportIDText;
    public Text VersionText;
    public Toggle SoundToggle;
    public Toggle MusicToggle;
    public Toggle NotificationToggle;
    public Text ToggleGameCenterButtonText;

    public GameObject FacebookConnectedPanel;
    public GameObject FacebookDisconnectedPanel;
    public GameObject GameCenterPanel;
    public GameObject AuthenticationIssuePanel;

    public Text FacebookNameText;

    public GameObject SoundCheckmarkV;
    public GameObject MusicCheckmarkV;
    public GameObject NotificationSoundCheckmarkV;

    private float _openPopupCoolDown;

    public void Awake()
    {
        SupportIDText.text = LocalizationManager.GetString("menu_support_id") + " " +
                             (AdventureFrameworkGrandWizard.Instance.IsAuthenticated
                                 ? AdventureFrameworkGrandWizard.Instance.user.UserId.ToString()
                                 : PlayerPrefs.GetString("MobileId", string.Empty));
        VersionText.text = "Candy Bandit v " + AdventureSettings.AppVersion;

        if (AdventureFrameworkGrandWizard.Instance.HasAuthenticationIssues())
        {
            AuthenticationIssuePanel.SetActive(true);
        }
        else if (Assets.Account.Account.Instance.Facebook.IsEnabled)
        {
            FacebookConnectedPanel.SetActive(true);

            string currentName = Assets.Account.Account.Instance.User.Name.Length > 9 ? Assets.Account.Account.Instance.User.Name.Substring(0, 8) + "." : Assets.Account.Account.Instance.User.Name;
            FacebookNameText.text = currentName;
        }
        FacebookDisconnectedPanel.SetActive(
            !AdventureFrameworkGrandWizard.Instance.HasAuthenticationIssues() &&
            !Assets.Account.Account.Instance.Facebook.IsConnected &&
            !Assets.Account.Account.Instance.Facebook.IsEnabled);

        SoundToggle.isOn = (Mathf.Abs(PlayerPrefs.GetFloat("audio_volume", 1f)) < 0.03f);
        MusicToggle.isOn = (Mathf.Abs(PlayerPrefs.GetFloat("music_volume", 1f)) < 0.03f);
        NotificationToggle.isOn = PlayerPrefs.GetInt("notifications_enabled", 1) == 0;

        SoundCheckmarkV.SetActive(!SoundToggle.isOn);
        MusicCheckmarkV.SetActive(!MusicToggle.isOn);
        NotificationSoundCheckmarkV.SetActive(!NotificationToggle.isOn);

        FacebookWrapper.OnFacebookLoginSuccess += OnFacebookLoginSuccess;

        GameCenterPanel.SetActive(false);
        string platform = "gamecenter";

#if UNITY_ANDROID
        platform = "googleplay";
#endif

        GameCenterPanel.SetActive(true);

        if (!AchievementManager.IsEnabled())
        {
            ToggleGameCenterButtonText.text = LocalizationManager.GetFormattedString(platform + "_connect");
        }
        else
        {
            ToggleGameCenterButtonText.text = LocalizationManager.GetFormattedString(platform + "_achivements");
        }

        base.Awake();
    }

    private void OnDestroy()
    {
        FacebookWrapper.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
    }

    private void Update()
    {
        if (_openPopupCoolDown > 0)
        {
            _openPopupCoolDown -= Time.deltaTime;
        }
    }

    private void OnFacebookLoginSuccess()
    {
        FacebookConnectedPanel.SetActive(true);
        FacebookNameText.text = Assets.Account.Account.Instance.User.Name;
        FacebookDisconnectedPanel.SetActive(false);
    }

    public void ToggleSound(bool off)
    {
        CBAudioManager.volume = !off ? 1f : 0f;
        PlayerPrefs.SetFloat("audio_volume", CBAudioManager.volume);
        CBAudioManager.Instance.UpdateVolume();
        CBAmbientManager.Instance.UpdateVolume();
        SoundCheckmarkV.SetActive(!off);
    }

    public void ToggleMusic(bool off)
    {
        CBMusicManager.Volume = !off ? 1f : 0f;
        CBMusicManager.Instance.UpdateVolume();
        PlayerPrefs.SetFloat("music_volume", CBMusicManager.Volume);
        MusicCheckmarkV.SetActive(!off);
    }

    public void ToggleNotifications(bool off)
    {
        PlayerPrefs.SetInt("notifications_enabled", !off ? 1 : 0);
        if (off)
        {
            LocalPushWrapper.ClearAll();
        }

        NotificationSoundCheckmarkV.SetActive(!off);
    }

    public void ShowHelpMenu()
    {
        if (_openPopupCoolDown > 0)
        {
           return;
        }

        _openPopupCoolDown = 1f;

        GameObject popup;

        popup = OpenPopup("popups/FAQCanvas");
        popup.SetActive(true);
    }

    public void ConnectToFacebook()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable ||
            !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            GameObject connectionPopup = OpenPopup("popups/ConnectionInfoCanvas");
            ConnectionInfo connectionInfo = connectionPopup.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            return;
        }
        Assets.Account.Account.Instance.Facebook.Connect();
    }

    public override void OnAnimationRemove()
    {
        Destroy(gameObject);
    }

    public void ToogleGameCenter()
    {
        if (_openPopupCoolDown > 0)
        {
            return;
        }

        _openPopupCoolDown = 1f;

        if (Application.internetReachability == NetworkReachability.NotReachable ||
            !AdventureFrameworkGrandWizard.Instance.IsAuthenticated)
        {
            GameObject connectionPopup = (GameObject)Instantiate(Resources.Load("popups/ConnectionInfoCanvas"));
            ConnectionInfo connectionInfo = connectionPopup.GetComponent<ConnectionInfo>();
            connectionInfo.Show(ConnectionType.NotConnected, false, string.Empty);
            return;
        }

        if (!AchievementManager.IsEnabled())
        {
            AchievementManager.AuthenticateGameCenter();
        }
        else
        {
            Social.ShowAchievementsUI();
        }

        Close();
    }
}
