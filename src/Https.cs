using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Static helpers for all launcher web requests, with a fallback to locally cached responses.
/// </summary>
public class Https
{
    /// <summary>
    /// Time.time until which the connection-lost popup is not shown again.
    /// </summary>
    public static float promptNoInternet;
    /// <summary>
    /// A file download whose path contains this non-empty text is aborted. Each new request resets
    /// it to empty.
    /// </summary>
    public static string cancelCurrentRequest;
    

    /// <summary>
    /// A class to manage several types of data loading from the server.
    /// Since it uses cache when available.
    /// </summary>
    public static class GetData<T>
    {
        // If use cache is true, warning this might return an older copy of the data /message of the day

        /// <summary>
        /// Loads data from the URL's response, with cache enabled and
        /// automatically refreshes the cache should the data be different.
        /// </summary>
        /// <typeparam name="T">This is the data type we are loading.</typeparam>
        /// <param name="url">The arbitrary API/URL Response.</param>
        /// <param name="useCache">if cache should be enabled.</param>
        /// <returns></returns>
        public static async Task<T[]> Get(string url, bool useCache = true)
        {
            T[] returnData = null;
            // While an update is pending, no network request is made and only cached data can be
            // returned.
            if (LauncherManager.instance.updateRequired)
            {
                string cacheData = "";
                if (useCache) cacheData = Https.LoadFromCache(url);

                LauncherManager.instance.CheckForUpdates();
                // Returns null when there is no usable cache, so callers must handle a null array.
                returnData = JsonConvert.DeserializeObject<T[]>(cacheData);
                if (string.IsNullOrEmpty(cacheData) || returnData == null)
                    return null;

                return returnData;
            }

            Debug.Log($"[HTTPS] Getting @ {url}");

            string data = await Https.GetStringWebRequest(url);
            // The body may arrive as a JSON string, so the surrounding quotes are stripped first.
            data = data.Trim('\"');
            // Drops exactly one leading character when the body does not start with '['.
            if (data.Length > 0 && data[0] != '[')
                data = data.Substring(1, data.Length - 1);

            // A failed parse is swallowed here and retried below after cleanup.
            try { returnData = JsonConvert.DeserializeObject<T[]>(data); }
            catch (Exception) { }

            // note: could not deserialize data
            if (returnData == null)
            {
                // Removes escape backslashes and line breaks, e.g. [{\"a\":1}] becomes [{"a":1}].
                data = data.Replace("\\", string.Empty);
                data = data.Replace("\n", string.Empty);
                data = data.Replace("\r", string.Empty);

                try { returnData = JsonConvert.DeserializeObject<T[]>(data); }
                catch (Exception) { }

                // Failed to retrieve data object
                if (returnData == null)
                {
                    Debug.LogError($"[HTTPS] Error retrieving @ {url}");
                    string cacheData = "";
                    if (useCache) cacheData = Https.LoadFromCache(url);

                    returnData = JsonConvert.DeserializeObject<T[]>(cacheData);
                    if (string.IsNullOrEmpty(cacheData) || returnData == null)
                    {
                        Debug.Log($"[HTTPS] Not Found Cached @ {url}");
                        return null;
                    }
                    else
                    {
                        Debug.Log($"[HTTPS] Found Cached @ {url}");
                        data = cacheData;
                    }
                }
            }

            // The cache stores the string as processed above, not the raw response, or keeps its
            // own copy when the response could not be read.
            if (useCache) Https.SaveToCache(url, data);

            // returnData is non-null here because every null path has already returned.
            Debug.Log("[HTTPS] Found and Cached, " + returnData.Length);
            return returnData;
        }
    }

    /// <summary>
    /// Checks the login status, used to auto-login or to confirm login.
    /// </summary>
    /// <param name="loginType">Login Type, such as Patreon</param>
    /// <param name="sessionToken">The session token that is used to auto-login</param>
    /// <returns></returns>
    public static async Task<AuthCredentialsModel> CheckLoginStatus(AccountManager.LoginType loginType, string sessionToken)
    {
        string api = "";
        // Only Patreon is handled. Any other login type leaves api empty.
        switch (loginType)
        {
            case AccountManager.LoginType.Patreon:
                api = LauncherManager.instance.configData.apiCheckLoggedInPatreonURL + "?sessionToken=" + sessionToken;
                break;
        }

        string response = await GetStringWebRequest(api);
        // fix the data
        response = response.Replace("\\", string.Empty);
        response = response.Trim('\"');

        if (string.IsNullOrEmpty(response))
        {
            Debug.LogError("[Account Manager] Receiving an empty response checking login status...");
            return null;
        }
        if (response == "Expired")
        {
            AccountManager.instance.CancelLoggingIn(true);
            PopupModule.instance.Open(true, "Expired!", "Oh no! Your request expired, you have 15 minutes to approve access to your Patreon account, try again!", "Okay", "", (x) => { });
            return null;
        }
        // This means no pending session exists, which is expected during auto-login, so nothing is
        // logged.
        if (response == "Not found")
        {
            // No session, don't complain
            return null;
        }

        AuthCredentialsModel returnLogin = JsonConvert.DeserializeObject<AuthCredentialsModel>(response);
        if (returnLogin == null)
        {
            Debug.LogError("[Account Manager] Could not deserialize the credentials");
            return null;
        }

        Debug.Log("[Account Manager] Successfully logged in to Patreon");
        // Opens the welcome screen as a side effect on success, in addition to returning the
        // credentials.
        WelcomeModule.instance.OpenWelcome();

        return returnLogin;
    }

    /// <summary>
    /// This request refreshes the login token.
    /// </summary>
    /// <param name="loginType">Login Type, such as Patreon</param>
    /// <param name="accessToken">Your Access Token.</param>
    /// <param name="refreshToken">Your Refresh Token.</param>
    /// <param name="expiration">Expiration</param>
    /// <returns></returns>
    public static async Task<AuthCredentialsModel> RefreshAccessToken(AccountManager.LoginType loginType, string accessToken, string refreshToken, int expiration)
    {
        string api = "";
        switch (loginType)
        {
            case AccountManager.LoginType.Patreon:
                // All three values are sent as query parameters.
                api = LauncherManager.instance.configData.apiRefreshTokenURL +
                    "?accessToken=" + accessToken +
                    "&refreshToken=" + refreshToken +
                    "&expiration=" + expiration;
                break;
        }

        string response = await GetStringWebRequest(api);
        // fix the data
        response = response.Replace("\\", string.Empty);
        response = response.Trim('\"');
        if (string.IsNullOrEmpty(response))
        {
            Debug.LogError("[Account Manager] Receiving an empty response refreshing the token...");
            return null;
        }

        AuthCredentialsModel returnLogin = JsonConvert.DeserializeObject<AuthCredentialsModel>(response);
        if (returnLogin == null)
        {
            Debug.LogError("[Account Manager] Could not deserialize the credentials");
            return null;
        }

        Debug.Log("[Account Manager] Successfully refresh the token");
        return returnLogin;
    }

    /// <summary>
    /// Get the launcher versions, we use this to determine if an update is required.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiLauncherVersions</param>
    /// <returns>The array of CSharp classes for launcher version.</returns>
    public static async Task<LauncherVersions.LauncherVersion[]> GetLauncherVersions(string url)
    { return await GetData<LauncherVersions.LauncherVersion>.Get(url, useCache: false); }

    /// <summary>
    /// The configuration information gets loaded first.
    /// When it cannot be loaded, the cached copy is used instead. This contains important
    /// API & URL endpoints to let us know of data to process.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiConfigURL</param>
    /// <returns>The configuration data.</returns>
    public static async Task<Config.Data> GetConfig(string url)
    {
        Debug.Log("[HTTPS] Getting @ " + url ?? "");
        string data = "";
        Config.Data entries = default(Config.Data);

        // Network and parse exceptions are swallowed. A body that does not parse counts as no
        // body.
        try
        {
            data = await GetStringWebRequest(url);
            entries = JsonConvert.DeserializeObject<Config.Data>(data);

        } catch (Exception)
        { data = ""; }

        // The cached config is used only when no readable body arrived. A body that parsed
        // replaces Config.cache.
        if (string.IsNullOrEmpty(data))
        {
            // Even when failing, you will not enter offline mode if you have cache
            data = FileHelper.LoadDataFile("Config.cache");
            entries = JsonConvert.DeserializeObject<Config.Data>(data);
        } 
        else
        {
            FileHelper.SaveDataFile(data, "Config.cache");
        }

        return entries;
    }

    /// <summary>
    /// Ranks are required for chat messages, since we need to know what color your group
    /// should be. We use this list to find out what color your ranked user should be.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiRanksURL</param>
    /// <returns>The array of CSharp classes for chat ranks.</returns>
    public static async Task<Ranks.Entry[]> GetRanks(string url)
    {
        Debug.Log("[HTTPS] Getting @ " + url ?? "");
        return await GetData<Ranks.Entry>.Get(url);
    }

    /// <summary>
    /// Policies contain information of content for what policies look like.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiPoliciesURL</param>
    /// <returns>The array of CSharp classes for policies information.</returns>
    public static async Task<Policies.Entry[]> GetPolicies(string url)
    {
        Debug.Log("[HTTPS] Getting @ " + url ?? "");
        return await GetData<Policies.Entry>.Get(url);
    }

    /// <summary>
    /// Loads the current news.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiNewsURL</param>
    /// <returns>The array of CSharp classes for news information.</returns>
    public static async Task<News.Entry[]> GetNews(string url)
    { return await GetData<News.Entry>.Get(url); }

    /// <summary>
    /// Loads the Social Media entries, the icons of each entry are
    /// decoded into sprites.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiSocialMediaURL</param>
    /// <returns>The array of CSharp classes for Social Media information.</returns>
    public static async Task<SocialMedia.Entry[]> GetSocialMedia(string url)
    { 
        SocialMedia.Entry[] entries = await GetData<SocialMedia.Entry>.Get(url);
        if (entries == null) return null;
        for (int i = 0; i < entries.Length; i++)
        {
            // Each IconEncoding is expected to decode to a texture. The pixels are written back
            // and Apply uploads them to the GPU before the sprite is built.
            Texture2D iconTexture = SerializeHelper.Base64ToTexture2D(entries[i].IconEncoding);
            iconTexture.SetPixels(iconTexture.GetPixels(0, 0, iconTexture.width, iconTexture.height));
            iconTexture.Apply();

            // Create sprite
            entries[i].sprite = Sprite.Create(iconTexture, new Rect(Vector2.zero, new Vector2(iconTexture.width, iconTexture.height)), Vector2.one * 0.5f);
        }

        // Sprites are set, return finished values
        return entries; 
    }

    /// <summary>
    /// Foregrounds are used for when we load our backgrounds of the launcher
    /// so we can draw a picture, as the foreground, over the already loaded
    /// pictures there.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiForegroundURL</param>
    /// <returns>The array of CSharp classes for Foreground information.</returns>
    public static async Task<Foregrounds.Entry[]> GetForegrounds(string url)
    { return await GetData<Foregrounds.Entry>.Get(url); }

    /// <summary>
    /// Loads the credits list.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiCreditsURL</param>
    /// <returns>The array of CSharp classes for Credit information.</returns>
    public static async Task<Credits.Entry[]> GetCredits(string url)
    { return await GetData<Credits.Entry>.Get(url); }

    /// <summary>
    /// This gets the different build versions of the game.
    /// </summary>
    /// <param name="url">The API from Config:Data:apiBuildVersionsURL</param>
    /// <returns>The array of CSharp classes for Build Version information.</returns>
    public static async Task<BuildVersions.BuildVersion[]> GetBuildVersions(string url)
    { return await GetData<BuildVersions.BuildVersion>.Get(url); }

    /// <summary>
    /// Perform a Get Image Web Request
    /// </summary>
    /// <param name="url">API used for collecting the Get Image Web Request</param>
    /// <returns>Texture2D of the downloaded image</returns>
    public static async Task<Texture2D> GetImageWebRequest(string url)
    {
        DownloadHandler request = await GetWebRequest(url, image: true);
        if (request != null)
        {
            // The texture is read before the handler is disposed.
            Texture2D tex = ((DownloadHandlerTexture)request).texture;
            request.Dispose();
            return tex;
        }
        return null;
    }

    /// <summary>
    /// Perform a Get String Web Request
    /// </summary>
    /// <param name="url">API used for collecting the Get String Web Request</param>
    /// <param name="showErrorPopup">Should it show an error popup? Depends...</param>
    /// <returns>Collected string downloaded from the Web Request</returns>
    public static async Task<string> GetStringWebRequest(string url, bool showErrorPopup = true)
    {
        // Returns an empty string, not null, when the request fails or is skipped, so callers test
        // with IsNullOrEmpty.
        DownloadHandler request = await GetWebRequest(url, errorPopup: showErrorPopup);
        if (request != null)
        {
            string data = request.text;
            request.Dispose();
            return data;
        }
        return "";
    }


    /// <summary>
    /// Get WebRequest
    /// </summary>
    /// <param name="url">URL used for getting data</param>
    /// <param name="image">Is ImageWebRequest? Text / Image reasoning</param>
    /// <param name="fileUrl">Used to download a file of aurl</param>
    /// <param name="ProgressUpdate">Used for updating the progress of downloading a file</param>
    /// <param name="errorPopup">Prompt an error popup on server issue?</param>
    /// <returns>DownloadHandler of request body.</returns>
    public static async Task<DownloadHandler> GetWebRequest(string url, bool image = false, string fileUrl = "", Action<float> ProgressUpdate = null, bool errorPopup = true)
    {
        // Returns null before any request if no LauncherManager exists yet.
        if (LauncherManager.instance == null)
            return null;

        if (LauncherManager.instance.updateRequired)
        {
            LauncherManager.instance.CheckForUpdates(); return null;
        }

        // Clearing this first means a cancellation set earlier does not abort the new request.
        cancelCurrentRequest = "";
        Debug.Log($"[HTTPS] Performing STRING | GET Web Request to: {url.Split('?')[0]}");

        UnityWebRequest www = UnityWebRequest.Get(url);
        if (fileUrl != "")
            www.downloadHandler = new DownloadHandlerFile(fileUrl);
        // Replaces the request built above, so when image is true the fileUrl handler is not used.
        if (image)
            www = UnityWebRequestTexture.GetTexture(url);


        UnityWebRequestAsyncOperation webRequest = www.SendWebRequest();
        // Polls about once a millisecond, reporting download progress from 0 to 1 to
        // ProgressUpdate.
        while (!webRequest.isDone)
        {
            // Only file downloads can be cancelled; an empty fileUrl never contains a non-empty
            // token.
            if (fileUrl.Contains(cancelCurrentRequest) && cancelCurrentRequest != "")
            {
                www.Abort();
                return null;
            }

            ProgressUpdate?.Invoke(webRequest.webRequest.downloadProgress);
            await Task.Delay(TimeSpan.FromMilliseconds(1));
        }

        if (www.isNetworkError || www.isHttpError || www.downloadHandler == null)
        {
            if (fileUrl != "")
                Debug.LogError("[HTTPS] Network Connection Lost " + www.error + " Data: " + fileUrl);

            // Prevent overlapping
            if (Time.time < promptNoInternet) return null;
            // After one popup, further failures return silently for 500 seconds.
            promptNoInternet = Time.time + 500;

            if (errorPopup)
            {
                PopupModule.instance.Open(false, "Connection Lost!", "We're having trouble connecting to our servers...", "Try Again", "No Thanks", (x) =>
                {
                    if (x) ConfirmInternetConnection();
                });
            }

            www.Dispose();
            return null;
        }

        if (fileUrl != "")
            Debug.Log($"[HTTPS] Performed GET FILE Web Request to: {url.Split('?')[0]}");
        else
            Debug.Log($"[HTTPS] Performed GET Web Request to: {url.Split('?')[0]}");

        // The caller owns the returned handler and must dispose it.
        return www.downloadHandler;
    }


    /// <summary>
    /// Used for the "Try Again" or "Perform a Get Web Request" to confirm if the
    /// user has internet access.
    /// </summary>
    public async static void ConfirmInternetConnection()
    {
        PopupModule.instance.Close();
        // Resets the suppression window so this check can show the popup again if it fails.
        promptNoInternet = 0;

        DownloadHandler www = await GetWebRequest("https://google.com/", errorPopup: true);
        if (www == null)
        {
            return;
        }
        else
        {
            // Reached only when the test request succeeds, closing any popup opened since.
            PopupModule.instance.Close();
        }    
    }


    #region Cache Request
    public static string LoadFromCache(string url)
    { return FileHelper.LoadDataFile(GetCacheFileName(url)); }

    public static void SaveToCache(string url, string data)
    { FileHelper.SaveDataFile(data, GetCacheFileName(url)); }

    private static string GetCacheFileName(string url)
    {
        return url.Replace("https://", "").Replace("http://", "").Replace("/", "") + ".cache";
    }
    #endregion
}
