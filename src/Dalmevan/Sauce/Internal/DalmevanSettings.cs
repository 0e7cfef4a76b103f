/*
 * A ScriptableObject asset that holds per-project service keys, ids and tuning values, edited in
 * the Inspector rather than in code. The CreateAssetMenu attribute lets a designer create it from
 * the Assets menu with a ready default path. The class has no logic, so other code reads these
 * public fields directly. The Header, Tooltip and Range attributes only shape how the fields
 * appear and are edited in the Inspector.
 */
using UnityEngine;

namespace Dalmevan.Sauce.Internal {
    /// <summary>
    /// fileName is the default path offered when the asset is created from the menu, and order only
    /// sets where the entry sits in that menu.
    /// </summary>
    [CreateAssetMenu(fileName = "Assets/Resources/DalmevanSettings", menuName = "DalmevanSauce/Settings file", order = 1000)]
    public class DalmevanSettings : ScriptableObject {
        [Header("Dalmevan Sauce version 3.5.0")]
        [Header("Mixpanel")]
        [Tooltip("The token of the Mixpanel project. Leaving it empty will disable Mixpanel.")]
        public string MixpanelProdToken;

        [Header("GameAnalytics")]
        [Tooltip("Your GameAnalytics Ios Game Key - copy/paste from the GA website")]
        public string GameAnalyticsIosGameKey;

        [Tooltip("Your GameAnalytics Ios Secret Key - copy/paste from the GA website")]
        public string GameAnalyticsIosSecretKey;

        [Tooltip("Your GameAnalytics Android Game Key - copy/paste from the GA website")]
        public string GameAnalyticsAndroidGameKey;

        [Tooltip("Your GameAnalytics Android Secret Key - copy/paste from the GA website")]
        public string GameAnalyticsAndroidSecretKey;

        [Header("Facebook")]
        [Tooltip("The Facebook App Id of your game - copy/paste from Facebook website")]
        public string FacebookAppId;

        [Header("Fabric")]
        [Tooltip("Fabric organization name")]
        public string FabricOrganizationName;

        [Tooltip("Fabric organization id")]
        public string FabricOrganizationId;

        [Tooltip("Fabric organization api key")]
        public string FabricOrganizationApiKey;

        [Tooltip("Fabric organization build secret")]
        public string FabricOrganizationBuildSecret;


        [Header("SafeDK (Optional)")]
        [Tooltip("SafeDK iOS App Id")]
        public string SafeDkIosAppId;

        [Tooltip("SafeDK iOS API Key")]
        public string SafeDkIosApiKey;

        [Tooltip("SafeDK Android App Id")]
        public string SafeDkAndroidAppId;

        [Tooltip("SafeDK Android API Key")]
        public string SafeDkAndroidApiKey;


        [Header("Tapjoy")]
        [Tooltip("Leave blank if you did not receive any Tapjoy key")]
        public string TapjoyIosSdkKey;

        [Tooltip("Leave blank if you did not receive any Tapjoy key")]
        public string TapjoyAndroidSdkKey;

        [Header("Ogury")]
        [Tooltip("Leave blank if you did not receive any Ogury App key")]
        public string OguryAndroidAppKey;

        [Header("AdMob")]
        [Tooltip("Ask your Dalmevan agents for AdMob Android App Id")]
        public string AdMobAndroidAppId;

        [Tooltip("Ask your Dalmevan agents for AdMob Ios App Id")]
        public string AdMobIosAppId;

        [Header("A/B Tests")]
        [Tooltip("The list of currently active A/B tests. Each entry represents a cohort")]
        public string[] RunningABTests;

        /// <summary>
        /// Without its own Header this flag is drawn under the "A/B Tests" header above it, because
        /// a Header applies to the field that follows and the fields after it are grouped visually
        /// beneath it.
        /// </summary>
        public bool EnableCrossPromo = false;

        [Header("App Rater")]
        [Tooltip("Apple Store Id of the game")]
        public string AppleStoreId;

        [Header("Misc")]
        [Tooltip("White logo on black background. If left blank, default Dalmevan log will be used. Please delete all legacy splash images from project.")]
        public Texture2D StudioLogoForSplashScreen;

        /// <summary>
        /// Defaults to false, so a blank key stops the Android build unless this box is ticked.
        /// </summary>
        [Tooltip("If checked, the Android build won't be stopped because the Google Public Key is missing.")]
        public bool IgnoreTheGoogleKeyError;

        /// <summary>
        /// Range only clamps the Inspector slider to 0.001–0.25; a value assigned from code is not
        /// clamped, and the default 0.05 lies inside the range.
        /// </summary>
        [Range(0.001f, 0.25f)]
        public float MixpanelUsersPercentPerCohort = 0.05f;

        [Tooltip("Minimum delay when the App Rater can be displayed after the launch of the game (in seconds)")]
        public int AppRaterDelayAfterLaunchInSeconds = 60;

        /// <summary>
        /// 86400 seconds is 24 hours, so by default the rater waits at least a day between two
        /// displays.
        /// </summary>
        [Tooltip("Minimum delay between two App Rater displays (in seconds)")]
        public int AppRaterPostponeCooldownInSeconds = 86400;

        /// <summary>
        /// The two tooltip strings are joined at compile time into one message; the default of 5
        /// games is the minimum count.
        /// </summary>
        [Tooltip("Minimum number of games at which the App Rater will starts to be shown." +
            "If 0, the App Rater will never be shown after a game played")]
        public int AppRaterMinimumNumberOfGamesPlayed = 5;

        /// <summary>
        /// The three-argument Color constructor sets alpha to 1, and each channel is in the 0–1
        /// range rather than 0–255.
        /// </summary>
        [Tooltip("The primary color that will show on the GDPR popup")]
        public Color GdprPrimaryColor = new Color(0.254f, 0.509f, 0.894f);

        /// <summary>
        /// Defaults to DEBUG, the enum member named here.
        /// </summary>
        [Tooltip("Type of DalmevanSauce logs that will be displayed (only changes in editor. On devices the logs will always be displayed")]
        public DalmevanLogLevel DalmevanLogLevelInEditor = DalmevanLogLevel.DEBUG;
    }
}
