using System;
using UnityEngine;

/// <summary>
/// Fallback launcher configuration. The same Data is fetched from the config URL at start-up and
/// this asset is used only when that fails.
/// </summary>
public class Config : ScriptableObject
{
    public Data data;

    [Serializable]
    public struct Data
    {
        public string apiDownloadGameURL;
        public string apiCheckLoggedInPatreonURL;
        public string apiRefreshTokenURL;
        public string patreonURL;
        public string PoliciesURL;
        public string RanksURL;
        public string NewsURL;
        public string LoKNewsURL;
        public string SocialMediaURL;
        public string LauncherForegroundsURL;
        public string LoKForegroundURL;
        public string LoKCreditsURL;
        public string LoKPatronsURL;
        public string LoKBuildsURL;
        public string LoKWikiURL;
        public string LauncherVersionsURL;
    }
}
