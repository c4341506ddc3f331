/*
 * Downloads a remote JSON configuration, keeps its values in PlayerPrefs and uses them to gate the
 * app. Awake keeps one persistent instance, whose delayed init applies the saved sound setting and
 * then calls loadConfigFile. That method, and each resume from pause, either reuses the stored
 * values or starts a coroutine. The coroutine reads the cache lifetime from the response headers,
 * stores each parsed section and may start a second download for a localisation CSV. Every load
 * ends in configLoadComplete, which shows a blocking screen when the minimum-version check fails
 * or the kill switch is on, and otherwise notifies listeners. The public getters return the stored
 * values, or built-in defaults when none are stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FullSerializer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text;

public class ConfigManager : MonoBehaviour 
{
    public delegate void OnConfigLoadedEvent ();

    /// <summary>
    /// Raised only from configLoadComplete, and only when both the minimum-version check and the
    /// kill-switch check pass. It fires whether the values came from the server or from the values
    /// stored by an earlier fetch.
    /// </summary>
    public event OnConfigLoadedEvent OnConfigLoaded;

    public const bool DEV = false;

    public const bool LIVE = true;
    
    public const bool ALLOW_OPEN_WITHOUT_CONNECTION = true;

    public const string FILTER_KEY = "Starwars Force Builder";

    /**
    * url to configuration json file
    * version number interpolated for cache busting
    */
    private const string CONFIG_URL = "https://config.example/{LOCALE}/go/222/{PLATFORM}/{VERSION}?format=json";

    private const string INITIAL_LEGO_ENDPOINT = "https://account.example/r/account2/{LOCALE}/services/account/apiconfigservice.ashx";

    private const string KEY_EXPERIENCE = "KEY_EXPERIENCE";
    private const string KEY_KILLSWITCH = "KEY_KILLSWITCH";
    private const string KEY_MIN_VERSION = "KEY_MIN_VERSION";
    private const string KEY_KILLSWITCH_TITLE = "KEY_KILLSWITCH_TITLE";
    private const string KEY_KILLSWITCH_MSG = "KEY_KILLSWITCH_MSG";
    private const string KEY_MIN_VERSION_FAILED_TITLE = "KEY_MIN_VERSION_FAILED_TITLE";
    private const string KEY_MIN_VERSION_FAILED_MSG = "KEY_MIN_VERSION_FAILED_MSG";
    private const string KEY_ENDPOINT_CONFIGURATION = "KEY_ENDPOINT_CONFIGURATION";
    private const string KEY_ENDPOINT_VIDEO_LIST = "KEY_ENDPOINT_VIDEO_LIST";
    private const string KEY_ENDPOINT_VIDEO_DETAIL = "KEY_ENDPOINT_VIDEO_DETAIL";
    private const string KEY_ENDPOINT_LIKES = "KEY_ENDPOINT_LIKES";
    private const string KEY_ENDPOINT_GALLERY = "KEY_ENDPOINT_GALLERY";
    private const string KEY_ENDPOINT_COMMENTS = "KEY_ENDPOINT_COMMENTS";
    private const string KEY_UPDATE_TIMESTAMP_PREFIX = "KEY_UPDATE_TIMESTAMP_";
    /// <summary>
    /// The key carries the app version, so after an update no fetch time is found for it.
    /// getUpdateTimestamp then returns 0 and the next load goes to the server at once.
    /// </summary>
    private const string KEY_UPDATE_TIMESTAMP = KEY_UPDATE_TIMESTAMP_PREFIX + GameStateManager.CURRENT_VERSION;
    private const string KEY_CACHE_TIME = "KEY_CACHE_TIME";
    private const string KEY_SYSTEM = "KEY_SYSTEM";
    private const string KEY_CSV_UPDATE_TIME = "KEY_CSV_UPDATE_TIME";
    private const string KEY_LAST_CSV_UPDATE_PREFIX = "KEY_LAST_CSV_UPDATE_";
    /// <summary>
    /// This key also carries the app version: after an update ParseAssets reads 0 from it and
    /// downloads the CSV again.
    /// </summary>
    private const string KEY_LAST_CSV_UPDATE = KEY_LAST_CSV_UPDATE_PREFIX + GameStateManager.CURRENT_VERSION;

    private const string KEY_SOUND = "key_sound";
    private const string KEY_VIBRATION = "key_vibration";

    public const string PREF_CURRENT_CSV_FORMAT = "PREF_CURRENT_CSV_{0}";

    /// <summary>
    /// configLoadComplete shows these fallback strings when the dialog title or text stored from
    /// the config is empty, for example when no fetch has ever supplied them.
    /// </summary>
    private const string MIN_VERSION_TITLE_FALLBACK = "warning";
    private const string MIN_VERSION_TEXT_FALLBACK = "New features have been added to this app. Please upgrade your app through your store.";
    private const string KILLSWITCH_TITLE_FALLBACK = "warning";
    private const string KILLSWITCH_TEXT_FALLBACK = "This app is no longer being maintained by The LEGO Group. Please delete it from your device.";

    /// <summary>
    /// The getters below return these defaults until a fetched config has stored a replacement
    /// under the matching PlayerPrefs key.
    /// </summary>
    private const string initialLegoIDExperience = "Star Wars";
    private const string initialVideoListEndPoint = "https://content.example/services/contentpromotionapi/";
    private const string initialVideoDetailEndPoint = "https://content.example/en-US/mediaplayer/api/video.json";
    private const string initialLikeEndPoint = "http://likes.example/v3";
    private const string initialGalleryEndPoint = "http://gallery.example/api/v1";
    private const string initialCommentsEndPoint = "http://comments.example/api/v2";
    private const string initialSystem = "starwars-force-builder-app";

    /// <summary>
    /// The first Awake sets this field; every later instance is destroyed.
    /// </summary>
    public static ConfigManager instance;

    /// <summary>
    /// True means idle. A load sets it to false, and configLoadComplete acts only while it is false
    /// and then sets it back to true, so a second loadConfigFile call during a running load returns
    /// at once.
    /// </summary>
    private bool configLoadingComplete = true;

    /// <summary>
    /// This overlay may be left unassigned, in which case showKillSwitch only logs. The two Text
    /// fields are written without a null check whenever the overlay is assigned.
    /// </summary>
    public GameObject killswitchScreen;
    public Text killswitchText;
    public Text killswitchTitle;

    void Awake()
    {
        DontDestroyOnLoad(this.transform.gameObject);

        // The overlay starts hidden; only showKillSwitch makes it visible again.
        if (killswitchScreen != null)
        {
            killswitchScreen.SetActive(false);
        }

        UnityEngine.Object[] instances = Resources.FindObjectsOfTypeAll(typeof(ConfigManager));
        // When a later object awakes, for example one loaded with a scene, it destroys every
        // ConfigManager except the kept instance, itself included, so only one config pipeline
        // keeps running.
        if (instance != null)
        {
            foreach (UnityEngine.Object o in instances)
            {
                if (o != instance)
                {
                    Destroy(((ConfigManager)o).gameObject);
                }
            }
        }
        else
        {
            instance = this;
            instance.init();
        }
    }

    void init()
    {
        StartCoroutine(DelayedInit());
    }

    private IEnumerator DelayedInit()
    {
        yield return new WaitForEndOfFrame();   // we need to give the asset rendering class a chance to setup

        // The saved mute state is applied before any network work, so it holds even when the
        // config load fails.
        initSoundStatus();

        loadConfigFile();
    }

    /// <summary>
    /// Serves both the first start and every resume. Example of the cache rule: a last successful
    /// fetch at 1000 with a stored max-age of 300 means any call before 1300 reuses the stored
    /// values. With no recorded fetch the sum is 0 + 60, and the current clock is far past that, so
    /// the server is asked.
    /// </summary>
    void loadConfigFile()
    {
        if (!configLoadingComplete)
        {
            return;
        }

        configLoadingComplete = false;

        long cacheTime = getCacheTime();
        long updateTimestamp = getUpdateTimestamp();

        // Offline starts also go through configLoadComplete, so the version and kill-switch checks
        // run on the values stored by the last fetch.
        if (Application.internetReachability == NetworkReachability.NotReachable || GetCurrentTimestamp() < cacheTime + updateTimestamp)
        {
            configLoadComplete();
        }
        else
        {
            loadConfigFileFromServer();
        }
    }

    /// <summary>
    /// Loads the config file from server.
    /// </summary>
    /// <param name="forceCSVUpdate">set to true to force reload of CSV file</param>
    public void loadConfigFileFromServer(bool forceCSVUpdate = false)
    {
        // Deleting the last CSV update mark makes ParseAssets read 0 and download the CSV again.
        // This happens only if this fetch succeeds and parsing reaches the assets section.
        if (forceCSVUpdate==true)
        {
            resetCSVTimestamp();
        }

        // Unlike loadConfigFile, this method does not check the flag first, so a call here starts
        // a fetch even while another one is running.
        configLoadingComplete = false;
        StartCoroutine(loadConfigFileFromServerCoroutine());
    }

    /// <summary>
    /// Runs the whole server round trip. Headers are read before the body, so the new cache
    /// lifetime is stored even if the JSON later fails to parse.
    /// </summary>
    IEnumerator loadConfigFileFromServerCoroutine()
    {
        var url = getConfigUrl();

        WWW www = new WWW(url);
        yield return www;
        LegoApi.Log(www);
        // An exception in header or JSON parsing stops parsing at that step. Sections parsed
        // before it stay stored, while the later ones keep their older values.
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                parseResponseHeaders(www.responseHeaders);
                parseJSON(www.text);
                // The fetch time is stamped only on success, so a failed fetch, or a body that is
                // not the expected JSON, is retried on the next load instead of waiting out the
                // cache window.
                updateTimestampToCurrent();
            }
            catch (Exception e)
            {
                Debug.LogWarning("Config: could not read the config: " + e.Message);
            }
        }
        else
        {
            Debug.LogWarning("couldn't load config url (VPN?)");
        }
        // Reached after success, after a network error and after a caught parse error, so the
        // checks run and the flag is reset in each of these cases.
        configLoadComplete();
    }
    
    /// <summary>
    /// Every header value containing max-age has its first run of digits stored as the cache time
    /// in seconds. For example, a value of public, max-age=600 gives 600. When several headers
    /// match, the last one wins. A matching value with no digits makes int.Parse throw, which the
    /// caller catches before the JSON is read.
    /// </summary>
    void parseResponseHeaders(Dictionary<string, string> responseHeaders)
    {
        if (responseHeaders.Count > 0)
        {
            foreach (KeyValuePair<string, string> header in responseHeaders)
            {
                if (header.Value.IndexOf("max-age") > -1)
                {
                    var match = Regex.Match(header.Value, @"\d+").Value;

                    int seconds = int.Parse(match);

                    setCacheTime(seconds);
                }
            }
        }
    }

    /// <summary>
    /// The order of the calls matters. ParseCustomValues stores the CSV update date that
    /// ParseAssets reads next, and ParseEndPoints runs after ParseCommonConfigurations, so a
    /// top-level endpoints.likes overwrites the value taken from likes.endpoints.postaction. A
    /// valid body without a configuration object only logs, and the caller still stamps the fetch
    /// time.
    /// </summary>
    void parseJSON(string json)
    {
        fsData data = fsJsonParser.Parse(json);
        var dictionary = data.AsDictionary;

        if (dictionary.ContainsKey("configuration"))
        {
            fsData configurationValue;
            dictionary.TryGetValue("configuration", out configurationValue);

            Dictionary<string, fsData> configurationData = configurationValue.AsDictionary;

            ParseKillSwitch(json, configurationData);

            ParseExperience(configurationData);

            ParseMinimumVersion(json, configurationData);

            ParseLikes(configurationData);

            ParseCommonConfigurations(configurationData);

            ParseCustomValues(configurationData);

            ParseAssets(configurationData);

            ParseEndPoints(configurationData);
        }
        else
        {
            Debug.LogWarning("Config: missing key -> configuration");
        }
    }

    /// <summary>
    /// The dialog title and text come from a second parse of the raw JSON with SimpleJSON,
    /// following configuration.commonconfigurations.appdialogue.customvalues. Any failure on that
    /// path is swallowed and leaves the previously stored strings in place.
    /// </summary>
    private void ParseKillSwitch(string json, Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("killswitch"))
        {
            fsData value;
            configurationData.TryGetValue("killswitch", out value);
            try
            {
                var N = I2.Loc.SimpleJSON.JSON.Parse(json);
                PlayerPrefs.SetString(KEY_KILLSWITCH_TITLE, (string)N["configuration"]["commonconfigurations"]["appdialogue"]["customvalues"]["warning"]);
                PlayerPrefs.SetString(KEY_KILLSWITCH_MSG, (string)N["configuration"]["commonconfigurations"]["appdialogue"]["customvalues"]["killswitchtext"]);
            }
            catch (Exception)
            {

            }

            // Only the string 1 turns the switch on; any other value stored under the key turns it
            // off. When the key is missing, the earlier stored state is kept.
            if (value != null && value.AsString.Equals("1"))
            {
                PlayerPrefs.SetInt(KEY_KILLSWITCH, 1);
            }
            else
            {
                PlayerPrefs.SetInt(KEY_KILLSWITCH, 0);
            }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> killswitch");
        }
    }

    /// <summary>
    /// An empty or missing experience keeps whatever value was stored before, or lets
    /// getLegoIDExperience fall back to its default.
    /// </summary>
    private void ParseExperience(Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("experience"))
        {
            fsData value;
            configurationData.TryGetValue("experience", out value);
            string experience = value.AsString;
            if (!string.IsNullOrEmpty(experience))
            {
                PlayerPrefs.SetString(KEY_EXPERIENCE, experience);
            }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> experience");
        }
    }

    /// <summary>
    /// Shares the warning title with the kill switch, read from the same dialog path, but stores
    /// its own copy under a separate key with its own message text.
    /// </summary>
    private void ParseMinimumVersion(string json, Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("minimumversion"))
        {
            fsData value;
            configurationData.TryGetValue("minimumversion", out value);
            if (value != null)
            {
                string minVersion = value.AsString;
                // Stored as it arrives, even when empty; appHasMinimumVersion reads an empty
                // string as version 0, which passes.
                PlayerPrefs.SetString(KEY_MIN_VERSION, minVersion);

                try
                {
                    var N = I2.Loc.SimpleJSON.JSON.Parse(json);
                    PlayerPrefs.SetString(KEY_MIN_VERSION_FAILED_TITLE, (string)N["configuration"]["commonconfigurations"]["appdialogue"]["customvalues"]["warning"]);
                    PlayerPrefs.SetString(KEY_MIN_VERSION_FAILED_MSG, (string)N["configuration"]["commonconfigurations"]["appdialogue"]["customvalues"]["minimumversiontext"]);
                }
                catch (Exception)
                {

                }
            }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> minimumversion");
        }
    }

    /// <summary>
    /// Reads nothing. The likes endpoint is taken from commonconfigurations.likes in
    /// ParseCommonConfigurations and from endpoints.likes in ParseEndPoints.
    /// </summary>
    private void ParseLikes(Dictionary<string, fsData> configurationData)
    {

    }

    /// <summary>
    /// Walks two nested paths, legoid.endpoints.legoidconfiguration and likes.endpoints.postaction.
    /// Each missing level logs its path and skips the rest of that branch, and empty strings never
    /// overwrite a stored value.
    /// </summary>
    private void ParseCommonConfigurations(Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("commonconfigurations"))
        {
            fsData value;
            configurationData.TryGetValue("commonconfigurations", out value);
            Dictionary<string, fsData> commonconfigurationsData = value.AsDictionary;

            if (commonconfigurationsData.ContainsKey("legoid"))
            {
                fsData commonconfigurationsData_LegoIDValue;
                commonconfigurationsData.TryGetValue("legoid", out commonconfigurationsData_LegoIDValue);
                Dictionary<string, fsData> commonconfigurationsData_LegoidData = commonconfigurationsData_LegoIDValue.AsDictionary;

                if (commonconfigurationsData_LegoidData.ContainsKey("endpoints"))
                {
                    fsData commonconfigurationsData_LegoidData_EndpointsValue;
                    commonconfigurationsData_LegoidData.TryGetValue("endpoints", out commonconfigurationsData_LegoidData_EndpointsValue);
                    Dictionary<string, fsData> commonconfigurationsData_LegoidData_EndpointsData = commonconfigurationsData_LegoidData_EndpointsValue.AsDictionary;

                    if (commonconfigurationsData_LegoidData_EndpointsData.ContainsKey("legoidconfiguration"))
                    {
                        fsData commonconfigurationsData_LegoidData_EndpointsValue_LegoidConfigurationValue;
                        commonconfigurationsData_LegoidData_EndpointsData.TryGetValue("legoidconfiguration", out commonconfigurationsData_LegoidData_EndpointsValue_LegoidConfigurationValue);
                        if (commonconfigurationsData_LegoidData_EndpointsValue_LegoidConfigurationValue != null)
                        {
                            string legoIDConfiguration = commonconfigurationsData_LegoidData_EndpointsValue_LegoidConfigurationValue.AsString;
                            if (!string.IsNullOrEmpty(legoIDConfiguration))
                            {
                                PlayerPrefs.SetString(KEY_ENDPOINT_CONFIGURATION, legoIDConfiguration);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Config: missing key -> legoid.endpoints.legoidconfiguration");
                    }
                }
                else
                {
                    Debug.LogWarning("Config: missing key -> legoid.endpoints");
                }
            }
            else
            {
                Debug.LogWarning("Config: missing key -> legoid");
            }

            // The likes endpoint is written here first; ParseEndPoints runs later and may
            // overwrite the same key.
            if (commonconfigurationsData.ContainsKey("likes"))
            {
                fsData commonconfigurationsData_LikesValue;
                commonconfigurationsData.TryGetValue("likes", out commonconfigurationsData_LikesValue);
                Dictionary<string, fsData> commonconfigurationsData_LikesData = commonconfigurationsData_LikesValue.AsDictionary;

                if (commonconfigurationsData_LikesData.ContainsKey("endpoints"))
                {
                    fsData commonconfigurationsData_LikesData_EndpointsValue;
                    commonconfigurationsData_LikesData.TryGetValue("endpoints", out commonconfigurationsData_LikesData_EndpointsValue);
                    Dictionary<string, fsData> commonconfigurationsData_LikesData_EndpointsData = commonconfigurationsData_LikesData_EndpointsValue.AsDictionary;

                    if (commonconfigurationsData_LikesData_EndpointsData.ContainsKey("postaction"))
                    {
                        fsData commonconfigurationsData_LikesData_EndpointsValue_PostActionValue;
                        commonconfigurationsData_LikesData_EndpointsData.TryGetValue("postaction", out commonconfigurationsData_LikesData_EndpointsValue_PostActionValue);
                        if (commonconfigurationsData_LikesData_EndpointsValue_PostActionValue != null)
                        {
                            string likesEndpoint = commonconfigurationsData_LikesData_EndpointsValue_PostActionValue.AsString;
                            if (!string.IsNullOrEmpty(likesEndpoint))
                            {
                                PlayerPrefs.SetString(KEY_ENDPOINT_LIKES, likesEndpoint);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Config: missing key -> likes.endpoints.postaction");
                    }
                }
                else
                {
                    Debug.LogWarning("Config: missing key -> likes.endpoints");
                }
            }
            else
            {
                Debug.LogWarning("Config: missing key -> likes");
            }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> commonconfigurations");
        }
    }

    /// <summary>
    /// The system value is stored only when it is non-empty. The CSV update date is handled so that
    /// ParseAssets, which runs next, sees the value from this fetch.
    /// </summary>
    private void ParseCustomValues(Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("customvalues"))
        {
            fsData value;
            configurationData.TryGetValue("customvalues", out value);
            Dictionary<string, fsData> customValuesData = value.AsDictionary;

            if (customValuesData.ContainsKey("system"))
            {
                fsData value_system;
                customValuesData.TryGetValue("system", out value_system);
                if (value_system != null)
                {
                    string system = value_system.AsString;
                    if (!string.IsNullOrEmpty(system))
                    {
                        PlayerPrefs.SetString(KEY_SYSTEM, system);
                    }
                }
            }
            else { Debug.LogWarning("Config: missing key -> customvalues.system"); }

            // A JSON null date deletes the key, so ParseAssets reads 0 and downloads the CSV. A
            // missing key keeps the old stored date.
            if (customValuesData.ContainsKey("csv_update_date"))
            {
                fsData value_csvupdatedate;
                customValuesData.TryGetValue("csv_update_date", out value_csvupdatedate);
                if (value_csvupdatedate != null && !value_csvupdatedate.IsNull)
                {
                    string strCSVUpdateDate = value_csvupdatedate.AsString;

                    PlayerPrefs.SetString(KEY_CSV_UPDATE_TIME, strCSVUpdateDate.ToString());
                }
                else
                {
                    PlayerPrefs.DeleteKey(KEY_CSV_UPDATE_TIME);
                }
            }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> customvalues");
        }
    }

    /// <summary>
    /// Decides whether the localisation CSV named in the config needs to be downloaded again, by
    /// comparing the server's CSV date with the date of the last successful CSV load.
    /// </summary>
    private void ParseAssets(Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("assets"))
        {
            fsData value;
            configurationData.TryGetValue("assets", out value);
            Dictionary<string, fsData> assetData = value.AsDictionary;

            if (assetData.ContainsKey("languagecsv"))
            {
                fsData value_languagecsv;
                assetData.TryGetValue("languagecsv", out value_languagecsv);
                if (value_languagecsv != null)
                {
                    // Both values are stored as strings of Unix seconds. A non-numeric value makes
                    // long.Parse throw, which ends parsing before ParseEndPoints and leaves the
                    // fetch time unstamped.
                    long lastCSVUpdate = long.Parse(PlayerPrefs.GetString(KEY_LAST_CSV_UPDATE, "0"));
                    long CSVupdateTime = long.Parse(PlayerPrefs.GetString(KEY_CSV_UPDATE_TIME, "0"));

                    // Examples: a last load of 1500 and a server date of 1600 triggers a download,
                    // while a server date of 1400 skips it. A 0 on either side, meaning never
                    // loaded or no date sent, also triggers a download.
                    if (CSVupdateTime > lastCSVUpdate || lastCSVUpdate == 0 || CSVupdateTime == 0)
                    {
                        // The download runs in its own coroutine; configLoadComplete does not wait
                        // for it to finish.
                        loadCopyFromServer(value_languagecsv.AsString);
                    }
                }
            }
            else { Debug.LogWarning("Config: missing key -> assets.languagecsv"); }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> assets");
        }
    }

    /// <summary>
    /// Each of the five endpoint keys is stored whenever TryGetValue finds it, without the
    /// emptiness check the other sections use. A JSON null endpoints object logs and stores
    /// nothing.
    /// </summary>
    private void ParseEndPoints(Dictionary<string, fsData> configurationData)
    {
        if (configurationData.ContainsKey("endpoints"))
        {
            fsData value;
            configurationData.TryGetValue("endpoints", out value);
            if (value.IsNull)
            {
                Debug.LogWarning("Config: missing keys -> endpoints");
                return;
            }

            Dictionary<string, fsData> endpointsData = value.AsDictionary;

            fsData value_contentpromotion;
            endpointsData.TryGetValue("contentpromotion", out value_contentpromotion);

            if (value_contentpromotion != null)
            {
                PlayerPrefs.SetString(KEY_ENDPOINT_VIDEO_LIST, value_contentpromotion.AsString);
            }
            else
            { Debug.LogWarning("Config: missing key -> endpoints.contentpromotion"); }

            fsData value_videoportallink;
            endpointsData.TryGetValue("videoportallink", out value_videoportallink);

            if (value_videoportallink != null)
            {
                PlayerPrefs.SetString(KEY_ENDPOINT_VIDEO_DETAIL, value_videoportallink.AsString);
            }
            else
            { Debug.LogWarning("Config: missing key -> endpoints.videoportallink"); }

            fsData value_gallery;
            endpointsData.TryGetValue("gallerybackend", out value_gallery);

            if (value_gallery != null)
            {
                PlayerPrefs.SetString(KEY_ENDPOINT_GALLERY, value_gallery.AsString);
            }
            else
            { Debug.LogWarning("Config: missing key -> endpoints.gallerybackend"); }

            fsData value_like;
            endpointsData.TryGetValue("likes", out value_like);

            if (value_like != null)
            {
                PlayerPrefs.SetString(KEY_ENDPOINT_LIKES, value_like.AsString);
            }
            else
            { Debug.LogWarning("Config: missing key -> endpoints.likes"); }

            fsData value_comments;
            endpointsData.TryGetValue("comments", out value_comments);

            if (value_comments != null)
            {
                PlayerPrefs.SetString(KEY_ENDPOINT_COMMENTS, value_comments.AsString);
            }
            else { Debug.LogWarning("Config: missing key -> endpoints.comments"); }
        }
        else
        {
            Debug.LogWarning("Config: missing key -> endpoints");
        }
    }

    /// <summary>
    /// When the overlay is unassigned, the method only logs. No blocking screen appears and
    /// configLoadComplete still skips notifying the listeners.
    /// </summary>
    private void showKillSwitch(string title, string text)
    {
        if (killswitchScreen == null)
        {
            Debug.Log("Failed to show killswitch, reference was null");
            return;
        }

        // Nothing in this class sets timeScale back, so the frozen state lasts for as long as this
        // code is the only thing touching it.
        Time.timeScale = 0.0f;
        AudioListener.volume = 0.0f;

        killswitchScreen.SetActive(true);
        killswitchText.text = text;
        killswitchTitle.text = title;
    }

    /// <summary>
    /// Compares dot-separated numeric parts from left to right, and the first part that differs
    /// decides the result. Example: a current version of 2.3.1 against a required 2.4 compares 2
    /// with 2, then 3 with 4, and returns false.
    /// </summary>
    private bool appHasMinimumVersion(string requiredVersion)
    {
        string[] requiredVersionComponents = requiredVersion.Split('.');
        // The same version is used as the suffix of KEY_UPDATE_TIMESTAMP and KEY_LAST_CSV_UPDATE,
        // and in the failure log in configLoadComplete.
        string[] currentVersionComponents = GameStateManager.CURRENT_VERSION.Split('.');

        // Only as many parts as the shorter version has are compared, so a current 2.3 meets a
        // required 2.3.5.
        for (int i = 0; i < Mathf.Min(currentVersionComponents.Length, requiredVersionComponents.Length); i++)
        {
            // A part that fails to parse counts as 0, so an empty or missing required version
            // passes for any current version made of non-negative parts.
            int appVersion = 0;
            int minVersion = 0;
            try
            {
                appVersion = int.Parse(currentVersionComponents[i]);
            }
            catch (Exception) { }
            try
            {
                minVersion = int.Parse(requiredVersionComponents[i]);
            }
            catch (Exception) { }

            if (appVersion < minVersion)
            {
                return false;
            }
            if (appVersion > minVersion)
            {
                return true;
            }
        }
        return true;
    }
    /// <summary>
    /// Builds the config address from the current language's ISO code and the platform. The version
    /// slot is always filled with 1.
    /// </summary>
    private string getConfigUrl()
    {
        var isoCode = LocalizationManager.Instance.getCurrentLanguageISOCode();
        var url = CONFIG_URL.Replace("{LOCALE}", isoCode);

        // Any platform other than Android, the editor included, asks for the ios configuration.
        var platform = "ios";

        if (Application.platform == RuntimePlatform.Android)
        {
            platform = "android";
        }

        url = url.Replace("{PLATFORM}", platform);
        url = url.Replace("{VERSION}", "1");

        return url;
    }

    /// <summary>
    /// Reloads only on resume. The Time.time check skips resume callbacks that arrive before any
    /// game time has passed, while DelayedInit is still handling the first load.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (Time.time > 0)
            {
                loadConfigFile();
            }
        }
    }

    /// <summary>
    /// The minimum-version check comes first, so an outdated app shows that message even when the
    /// kill switch is also on. The login object and the event subscribers are notified only when
    /// neither screen is shown.
    /// </summary>
    void configLoadComplete()
    {
        if (!configLoadingComplete)
        {
            // Empty when no config has ever stored a minimum version; that passes the check below.
            string minimumVersion = PlayerPrefs.GetString(KEY_MIN_VERSION);
            long timestamp = getUpdateTimestamp();

            if (!appHasMinimumVersion(minimumVersion))
            {
                var title = PlayerPrefs.GetString(KEY_MIN_VERSION_FAILED_TITLE);
                var msg = PlayerPrefs.GetString(KEY_MIN_VERSION_FAILED_MSG);
                showKillSwitch(string.IsNullOrEmpty(title) ? MIN_VERSION_TITLE_FALLBACK : title, string.IsNullOrEmpty(msg) ? MIN_VERSION_TEXT_FALLBACK : msg);
                Debug.Log(string.Format("Failed minimum version check: {0}, must be {1}", GameStateManager.CURRENT_VERSION, minimumVersion));
            }
            else if (PlayerPrefs.GetInt(KEY_KILLSWITCH, 0) != 0)
            {
                var title = PlayerPrefs.GetString(KEY_KILLSWITCH_TITLE);
                var msg = PlayerPrefs.GetString(KEY_KILLSWITCH_MSG);
                showKillSwitch(string.IsNullOrEmpty(title) ? KILLSWITCH_TITLE_FALLBACK : title, string.IsNullOrEmpty(msg) ? KILLSWITCH_TEXT_FALLBACK : msg);
                Debug.Log("Killswitch engaged");
            }
            else
            {
                if (LegoIDLogin.instance != null)
                {
                    LegoIDLogin.instance.onConfigLoaded();
                }

                if (OnConfigLoaded != null)
                {
                    OnConfigLoaded();
                }
            }
        }

        configLoadingComplete = true;
    }

    void updateTimestampToCurrent()
    {
        PlayerPrefs.SetString(KEY_UPDATE_TIMESTAMP, GetCurrentTimestamp().ToString());
    }

    /// <summary>
    /// Returns 0 when no fetch has been stamped for this app version, which forces the next load to
    /// go to the server.
    /// </summary>
    long getUpdateTimestamp()
    {
        if (PlayerPrefs.HasKey(KEY_UPDATE_TIMESTAMP))
        {
            return long.Parse(PlayerPrefs.GetString(KEY_UPDATE_TIMESTAMP));
        }
        return 0;
    }

    void setCacheTime(long time)
    {
        PlayerPrefs.SetString(KEY_CACHE_TIME, time.ToString());
    }

    /// <summary>
    /// Defaults to 60 seconds until a response has carried a max-age header.
    /// </summary>
    long getCacheTime()
    {
        if (PlayerPrefs.HasKey(KEY_CACHE_TIME))
        {
            return long.Parse(PlayerPrefs.GetString(KEY_CACHE_TIME));
        }
        return 60;
    }

    public string getLegoIDExperience()
    {
        return PlayerPrefs.GetString(KEY_EXPERIENCE, initialLegoIDExperience);
    }

    /// <summary>
    /// The locale is put into the default on every call, so the default follows the current
    /// language; a stored endpoint is returned unchanged.
    /// </summary>
    public string getLegoIDEndpointConfiguration()
    {
        string endpoint = INITIAL_LEGO_ENDPOINT.Replace("{LOCALE}", LocalizationManager.Instance.getCurrentLanguageISOCode());
        return PlayerPrefs.GetString(KEY_ENDPOINT_CONFIGURATION, endpoint);
    }

    public string getVideoListUrl()
    {
        return PlayerPrefs.GetString(KEY_ENDPOINT_VIDEO_LIST, initialVideoListEndPoint);
    }

    public string getVideoDetailUrl()
    {
        return PlayerPrefs.GetString(KEY_ENDPOINT_VIDEO_DETAIL, initialVideoDetailEndPoint);
    }

    public string getLikeUrl()
    {
        return PlayerPrefs.GetString(KEY_ENDPOINT_LIKES, initialLikeEndPoint);
    }

    public string getGalleryUrl()
    {
        return PlayerPrefs.GetString(KEY_ENDPOINT_GALLERY, initialGalleryEndPoint);
    }

    public string getCommentsUrl()
    {
        return PlayerPrefs.GetString(KEY_ENDPOINT_COMMENTS, initialCommentsEndPoint);
    }

    public string getSystem()
    {
        return PlayerPrefs.GetString(KEY_SYSTEM, initialSystem);
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC; the cast drops the fractional part.
    /// </summary>
    private long GetCurrentTimestamp()
    {
        return (long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// resets timestamp of last CVS update
    /// </summary>
    private void resetCSVTimestamp()
    {
        PlayerPrefs.DeleteKey(KEY_LAST_CSV_UPDATE);
    }

    public void loadCopyFromServer(string csvUrl)
    {
        StartCoroutine(loadCopyFromServerCoroutine(csvUrl));
    }

    /// <summary>
    /// The localisation CSV is cached so later loads can skip the download until the server reports
    /// a newer date.
    /// </summary>
    private IEnumerator loadCopyFromServerCoroutine(string csvUrl)
    {
        WWW www = new WWW(csvUrl);
        yield return www;
        // The body is read as UTF-16 first. If the import rejects it, the text as decoded by WWW
        // is imported instead.
        string CSVresult = Encoding.Unicode.GetString(www.bytes);
        if (string.IsNullOrEmpty(www.error))
        {
            var success = LocalizationManager.Instance.importCSVData(CSVresult);
            if (!success)
            {
                LocalizationManager.Instance.importCSVData(www.text);
            }

            // Whichever text was used for the import is stored under the current language's CSV
            // key.
            PlayerPrefs.SetString(LocalizationManager.CurrentLanguageCsvKey, success ? CSVresult : www.text);

            // The last-update mark becomes the server's CSV date, or the current time when no date
            // is stored, and ParseAssets compares against it on later loads. A failed download
            // leaves the mark unchanged.
            string timestamp = PlayerPrefs.GetString(KEY_CSV_UPDATE_TIME);
            if (string.IsNullOrEmpty(timestamp))
            {
                timestamp = GetCurrentTimestamp().ToString();
            }

            PlayerPrefs.SetString(KEY_LAST_CSV_UPDATE, timestamp);
        }
        else
        {
            Debug.Log("warning : CSV not loaded from server");
        }
    }

    /// <summary>
    /// The new volume takes effect at once and is saved as 1 or 0; initSoundStatus reapplies it on
    /// the next start.
    /// </summary>
    public void setSoundStatus(bool status)
    {
        var newVolumeLevel = status == true ? 1 : 0;

        AudioListener.volume = newVolumeLevel;
        PlayerPrefs.SetInt(KEY_SOUND, newVolumeLevel);
    }

    /// <summary>
    /// Defaults to on when never set; any stored value other than 1 counts as off.
    /// </summary>
    public bool isSoundOn()
    {
        return (PlayerPrefs.GetInt(KEY_SOUND, 1) == 1) ? true : false;
    }

    void initSoundStatus()
    {
        var volume = (isSoundOn() == true) ? 1 : 0;
        AudioListener.volume = volume;
    }

    /// <summary>
    /// The flag is only stored here; isVibrationOn reads it back and defaults to on.
    /// </summary>
    public void setVibrationStatus(bool status)
    {
        PlayerPrefs.SetInt(KEY_VIBRATION, (status == true) ? 1 : 0);
    }

    public bool isVibrationOn()
    {
        return (PlayerPrefs.GetInt(KEY_VIBRATION, 1) == 1) ? true : false;
    }

}
