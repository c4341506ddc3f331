using System.Collections.Generic;
using MyLego;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's LEGO ID through the MyLego SDK: the sign-in/sign-out button of the settings screen
/// and the legal pages. The SDK is configured once the remote config has loaded; until then the
/// button cannot be used. Lives across scenes; the first instance wins.
/// </summary>
public class LegoIDLogin : MonoBehaviour
{
    public const string LOGIN_KEY = "SETTINGS/LOGIN";
    public const string LOGOUT_KEY = "SETTINGS/LOGOUT";

    public static LegoIDLogin instance;

    private Button legoIDButton;
    private bool configured;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        LegoIdSdk.OnStatusChanged += onStatusChanged;
    }

    void OnDestroy()
    {
        if (instance == this)
            LegoIdSdk.OnStatusChanged -= onStatusChanged;
    }

    /// <summary>
    /// The settings screen's button; a click signs in, or out when signed in.
    /// </summary>
    public Button LegoIDButton
    {
        set
        {
            if (legoIDButton != null)
                legoIDButton.onClick.RemoveListener(toggleSignIn);
            legoIDButton = value;
            if (legoIDButton != null)
                legoIDButton.onClick.AddListener(toggleSignIn);
            updateStatus();
        }
    }

    /// <summary>
    /// Hands the SDK the sign-in experience and the account endpoint from the config.
    /// </summary>
    public void onConfigLoaded()
    {
        LegoIdSdk.Configure(ConfigManager.instance.getLegoIDExperience(), ConfigManager.instance.getLegoIDEndpointConfiguration());
        configured = true;
        updateStatus();
    }

    /// <summary>
    /// Shows the signed-in state on the button, in the current language.
    /// </summary>
    public void updateStatus()
    {
        if (legoIDButton == null)
            return;
        legoIDButton.interactable = configured;
        Text label = legoIDButton.GetComponentInChildren<Text>();
        if (label != null)
            label.text = LocalizationManager.Instance.Translate(LegoIdSdk.IsSignedIn ? LOGOUT_KEY : LOGIN_KEY).ToUpper();
    }

    private void toggleSignIn()
    {
        if (!configured)
            return;
        if (LegoIdSdk.IsSignedIn)
            LegoIdSdk.SignOut();
        else
            LegoIdSdk.SignIn();
    }

    private void onStatusChanged(bool signedIn)
    {
        AnalyticsManager.Instance.LogEvent(AnalyticsManager.EVENT_LEGO_ID,
            new Dictionary<string, string> { { AnalyticsManager.PARAM_LOGGED_IN_SUCCESS, signedIn ? "true" : "false" } });
        updateStatus();
    }

    public void showTerms()
    {
        showLegalDocument(LegalDocument.Terms);
    }

    public void showPolicy()
    {
        showLegalDocument(LegalDocument.Policy);
    }

    public void showCookies()
    {
        showLegalDocument(LegalDocument.Cookies);
    }

    /// <summary>
    /// Opens the document in the current language in the device's browser.
    /// </summary>
    private void showLegalDocument(LegalDocument document)
    {
        string language = LocalizationManager.Instance.getCurrentLanguage();
        Application.OpenURL(LegoIdSdk.LegalDocumentUrl(document, LocalizationManager.Instance.getLanguageLegoCode(language)));
    }
}
