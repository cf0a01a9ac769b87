/*
 * Finds, launches, moves, uninstalls and installs game builds under one base directory, laid out
 * as base/game/version. Static dictionaries keyed "game_version" share progress with the UI, and
 * removing a key marks an operation as finished or failed. The base directory is cached in gameDir
 * on the first GetGameDirectory call, and Download reads that cache directly, so GetGameDirectory
 * must run before any download. Slow file work, process waits and unzipping run through
 * Task.Factory.StartNew, and the code after each await updates state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

//==============   
//Web System: This handles all downloads through our current system
//==============

#pragma warning disable 1998 // Async has no await warning
#pragma warning disable 0618 // Disable method is deprecated which is will when using UnityWebRequest.

public class BuildsManager : MonoBehaviour
{
    public static BuildsManager instance;

    /// <summary>
    /// Download state per key. Positive values are the download fraction, -0.01 marks the switch to
    /// installing, and other negative values are unzip progress with the sign flipped. A value of
    /// -10 asks the download callback to cancel.
    /// </summary>
    public static Dictionary<string, float> activeDownloads = new Dictionary<string, float>();
    /// <summary>
    /// A key's presence marks a deletion in progress. Its value stays 0.
    /// </summary>
    public static Dictionary<string, float> activeDeletes = new Dictionary<string, float>();

    public static bool ensuringMoving;
    /// <summary>
    /// Move progress as a percentage from 0 to 100, meaningful while ensuringMoving is true.
    /// </summary>
    public static float ensuringMovingProgress;

    public static string gameDir;

    void Awake()
    {
        instance = this;
    }

    public static string GetDefaultDirectory()
    {
        string baseDir = Application.persistentDataPath + "/Games/";
        if (!Directory.Exists(baseDir)) Directory.CreateDirectory(baseDir);

        return baseDir;
    }

    public static string GetGameDirectory(string gameName)
    {
        // Once cached, the same directory is returned whatever gameName is passed.
        if (!string.IsNullOrEmpty(gameDir)) return gameDir;

        string baseDir = FileHelper.LoadDataFile("GameDirectory", false);

        if (string.IsNullOrEmpty(baseDir))
            baseDir = GetDefaultDirectory() + gameName + "/";
        else
            baseDir = baseDir + "/" + gameName + "/";

        // GetParent of a path ending in a separator returns that folder itself, and Parent then
        // drops the game folder. For example, "D:/Games" plus "/Foo/" becomes "D:/Games".
        gameDir = Directory.GetParent(baseDir).Parent.FullName;
        return gameDir;
    }

    public static string GetPreviousGameDirectory(string gameName)
    {
        return FileHelper.LoadDataFile("GameDirectoryPrevious", false);
    }

    private static string GetExecutableName()
    {
        return "LoK-Rebirth.exe";
    }

    //Check if we have a gameversion downloaded
    public static bool HasGameversion(string gameName, string version)
    {
        string baseDir = GetGameDirectory(gameName);
        string exeName = GetExecutableName();

        // An install counts if either a file or a directory exists at the executable path.
        if (File.Exists(baseDir + "/" + gameName + "/" + version + "/" + exeName))
            return true;

        if (Directory.Exists(baseDir + "/" + gameName + "/" + version + "/" + exeName))
            return true;

        return false;
    }

    private static string GetOSCode()
    {
        return "win64";
    }

    public static async void Play(string gameName, string version)
    {
        // Creates empty credentials when none exist, so the analytics fields below can be read.
        if (AccountManager.instance.authCredentials == null)
            AccountManager.instance.authCredentials = new AuthCredentialsModel();
        var analyticsData = new Dictionary<string, object>
        {
            { "name", AccountManager.instance.authCredentials.Fullname },
            { "title", AccountManager.instance.authCredentials.Title },
            { "titleIndex", AccountManager.instance.authCredentials.TitleIndex },
            { "totalDonated", AccountManager.instance.authCredentials.TotalDonated },
            { "game", gameName },
            { "version", version }
        };

        var startTime = Time.time;

        analyticsData.Add("startTime", Time.time);
        UnityEngine.Analytics.AnalyticsEvent.Custom("[START SESSION] " + gameName + "-" + version, analyticsData);

        string baseDir = GetGameDirectory(gameName);
        string exeName = GetExecutableName();
        string gameFile = baseDir + "/" + gameName + "/" + version + "/" + exeName;

        // Returns silently when the build is not installed.
        if (!File.Exists(gameFile) && !Directory.Exists(gameFile)) return;

        float lastvolume = AudioListener.volume;
        // The listener volume is muted while the game runs and restored afterwards.
        AudioListener.volume = 0;

        // Waiting for exit blocks a worker thread, not the Unity main thread; code after the await
        // resumes on Unity's synchronization context. The volume comes back even if the game
        // fails to start.
        try
        {
            await Task.Factory.StartNew(() =>
            {
                using var p = new System.Diagnostics.Process
                {
                    StartInfo = { WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden, CreateNoWindow = true, UseShellExecute = false, FileName = gameFile },
                    EnableRaisingEvents = true
                };
                p.Start();
                p.WaitForExit();

                return;
            });
        }
        finally
        {
            AudioListener.volume = lastvolume;
        }

        analyticsData = new Dictionary<string, object>();

        if (AccountManager.instance.authCredentials != null)
        {
            analyticsData.Add("name", AccountManager.instance.authCredentials.Fullname);
            analyticsData.Add("title", AccountManager.instance.authCredentials.Title);
            analyticsData.Add("titleIndex", AccountManager.instance.authCredentials.TitleIndex);
            analyticsData.Add("totalDonated", AccountManager.instance.authCredentials.TotalDonated);
        }
        analyticsData.Add("game", gameName);
        analyticsData.Add("version", version);

        // Session length in seconds of launcher time; for example, a start at 10 and an end at 610
        // give 600.
        analyticsData.Add("sessionTime", Time.time - startTime);
        UnityEngine.Analytics.AnalyticsEvent.Custom("[END SESSION] " + gameName + "-" + version, analyticsData);
    }

    public static string NormalizePath(string path)
    {
        // The path must be absolute, because the Uri constructor rejects relative strings. The
        // result is full, without trailing separators, and upper-cased, so comparisons ignore case
        // and a trailing slash.
        if (string.IsNullOrEmpty(path)) return "";
        return Path.GetFullPath(new Uri(path).LocalPath)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            .ToUpperInvariant();
    }

    public static async void EnsureFilesMoved(string gameName, Action Callback)
    {
        ensuringMoving = true;

        string previous = GetPreviousGameDirectory(gameName);
        string current = FileHelper.LoadDataFile("GameDirectory", false);
        // A missing saved directory means the default location, for both the old and the new
        // setting.
        string source = (string.IsNullOrEmpty(previous) ? GetDefaultDirectory() : previous) + "/" + gameName;
        string target = (string.IsNullOrEmpty(current) ? GetDefaultDirectory() : current) + "/" + gameName;
        // Nothing moves when both locations resolve to the same folder, or when the old game
        // folder is gone.
        if (NormalizePath(source) != NormalizePath(target) && Directory.Exists(source))
        {
            ensuringMovingProgress = 0;
            await Task.Factory.StartNew(() =>
            {
                string[] files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    // Keeps each file's path relative to the source, and File.Move overwrites any
                    // file already at the target.
                    string destination = Path.Combine(target, Path.GetRelativePath(source, files[i]));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Move(files[i], destination, true);
                    // Percentage after each file; with 4 files it reads 25, 50, 75 and then 100.
                    ensuringMovingProgress = (i + 1) * 100f / files.Length;
                }
                Directory.Delete(source, true);
            });
            // Storing the current setting as the previous one makes the next call see equal paths
            // and skip the move.
            FileHelper.SaveDataFile(current, "GameDirectoryPrevious");
        }

        ensuringMoving = false;
        // The callback runs whether or not anything moved.
        Callback();
    }

    public async void Uninstall(string gameName, string version)
    {
        if (AccountManager.instance.authCredentials == null)
            AccountManager.instance.authCredentials = new AuthCredentialsModel();
        var analyticsData = new Dictionary<string, object>
        {
            { "name", AccountManager.instance.authCredentials.Fullname },
            { "title", AccountManager.instance.authCredentials.Title },
            { "titleIndex", AccountManager.instance.authCredentials.TitleIndex },
            { "totalDonated", AccountManager.instance.authCredentials.TotalDonated },
            { "game", gameName },
            { "version", version }
        };
        // The uninstall event is sent before the checks below, so it is logged even when nothing
        // gets deleted.
        UnityEngine.Analytics.AnalyticsEvent.Custom("[UNINSTALL] " + gameName + "-" + version, analyticsData);

        // A second uninstall of the same build while one is running is ignored.
        if (activeDeletes.ContainsKey(gameName + "_" + version)) return;

        string baseDir = GetGameDirectory(gameName);
        string path = baseDir + "/" + gameName + "/" + version;
        if (!Directory.Exists(path)) return;

        activeDeletes.Add(gameName + "_" + version, 0);
        try
        {
            await Task.Factory.StartNew((object target) =>
            {
                Directory.Delete((string)target, true);
                return;
            }, path);
        }
        finally
        {
            // The key is removed even if the delete throws, so a later uninstall can retry.
            activeDeletes.Remove(gameName + "_" + version);
        }
    }

    //Download BUILD

    public static async void Download(string version, string game, BuildsModule module)
    {
        if (activeDownloads == null) activeDownloads = new Dictionary<string, float>();

        Debug.Log("[Build Manager] Requesting to Download: " + version + " for, " + game);
        //Set the initial state of a singular Build DL
        string key = game + "_" + version;
        // Dictionary.Add throws if this game and version is already downloading, so each build can
        // have only one download at a time.
        activeDownloads.Add(key, 0);

        //Obtain which OS we are able to download for
        string os = "";
        os = "windows";

        if (os == "") os = "unkn";

        //Setup downloading
        string destination = gameDir + "/" + game + "/" + version;
        string zipDestination = destination + "/" + game + "_" + version + ".zip";

        // A leftover archive from an earlier attempt is deleted before downloading again.
        if (File.Exists(zipDestination))
            File.Delete(zipDestination);

        if (!Directory.Exists(Application.temporaryCachePath))
            Directory.CreateDirectory(Application.temporaryCachePath);

        if (AccountManager.instance == null) Debug.Log("Account Manager null");
        if (LauncherManager.instance == null) Debug.Log("Launcher Manager null");
        if (LauncherManager.instance.configData.apiDownloadGameURL == null) Debug.Log("Download link null");
        
        if(AccountManager.instance.authCredentials == null)
        {
            Debug.Log("Auth credentials null");
            AccountManager.instance.authCredentials = new AuthCredentialsModel();
        }
        
        if (AccountManager.instance.authCredentials.AccessToken == null) Debug.Log("Auth credentials null");
        // The download request carries the version, access token, game and OS as query parameters.
        string url = LauncherManager.instance.configData.apiDownloadGameURL
                   + "?version=" + version
                   +"&accessToken=" + AccountManager.instance.authCredentials.AccessToken
                   + "&game="+game
                   + "&os=" + os;
        Debug.Log("[Start: " + (activeDownloads).ToString() + " has " + activeDownloads.Count + "entries................ " + LauncherManager.instance.configData.apiDownloadGameURL);

        DownloadHandler download = await Https.GetWebRequest(url, false, zipDestination, (float x) =>
        {
            if (activeDownloads == null) activeDownloads = new Dictionary<string, float>();
            // Progress arriving after the key has been removed is ignored.
            if (!activeDownloads.ContainsKey(key)) return;

            if (activeDownloads[key] == -10)
            {
                //Cancel the WebRequest
                Https.cancelCurrentRequest = module.activeBuild;

                activeDownloads.Remove(key);
                module.activeBuild = module.activeBuild;//Refresh
                return;
            }

            // Reassigning activeBuild, as the existing Refresh comments mark, happens only when
            // this version is the one on display.
            if (module.activeBuild == version) module.activeBuild = version;//Refresh
            activeDownloads[key] = x;
        }, true);

        Debug.Log("[End");
        // Fails when the request was cancelled, or when no archive exists and progress stayed at
        // or below 0.05. The popup appears only when the archive is missing.
        if (Https.cancelCurrentRequest == module.activeBuild ||
            (!File.Exists(zipDestination) && activeDownloads.ContainsKey(key) && activeDownloads[key] <= 0.05f))
        {
            Debug.Log("[3");
            if (!File.Exists(zipDestination))
                PopupModule.instance.Open(true, "Could not download", "The download was not able to be completed, this may be due to it not being available on your platform or it is not available at all.", "Continue", "", null);
            activeDownloads.Remove(key);
            if (download != null) download.Dispose();
            return;
        }

        Debug.Log("[4");
        // Marks the end of downloading; from here, negative values mean install progress.
        activeDownloads[key] = -0.01f;
        module.activeBuild = module.activeBuild;//Refresh

        Debug.Log("[5");
        await Task.Delay(200);

        Debug.Log("[6");
        Debug.Log("placed into: " + zipDestination);

        if (!Directory.Exists(destination))
            Directory.CreateDirectory(destination);

        await Task.Factory.StartNew(() => {
            Debug.Log("[");
            try
            {
                ZipFileWithProgress.ExtractToDirectory(zipDestination, destination, new BasicProgress<double>((double x) =>
                {
                    // Unzip progress is stored negated; for example, 40% extracted is stored as
                    // -0.4.
                    activeDownloads[key] = -(float)x;
                }));
            }
            catch (Exception e)
            {
                print("Error unzipping: " + e);
                // On an unzip error the key is dropped, and the partly installed build is removed
                // below.
                activeDownloads.Remove(key);
            }
            // The download handler is disposed after extraction, whether extraction succeeded or
            // not.
            download.Dispose();
        });

        // A missing key here means extraction failed, so the destination folder is deleted.
        if (!activeDownloads.ContainsKey(key))
        {
            PopupModule.instance.Open(true, "Could not install", "The download was not able to be installed, this may be due to a damaged download or a full disk.", "Continue", "", null);
            Directory.Delete(destination, true);
            module.activeBuild = module.activeBuild;//Refresh
            return;
        }

        Debug.Log("Unzipped into: " + destination);
        // On success, the archive is deleted and the key removed, which ends the build's active
        // state.
        File.Delete(zipDestination);
        Debug.Log("Deleted Zip");
        activeDownloads.Remove(key);
        module.activeBuild = module.activeBuild;//Refresh

        var analyticsData = new Dictionary<string, object>
        {
            { "name", AccountManager.instance.authCredentials.Fullname },
            { "title", AccountManager.instance.authCredentials.Title },
            { "titleIndex", AccountManager.instance.authCredentials.TitleIndex },
            { "totalDonated", AccountManager.instance.authCredentials.TotalDonated },
            { "game", game },
            { "os", os },
            { "version", version }
        };

        UnityEngine.Analytics.AnalyticsEvent.Custom("[DOWNLOADED] " + game + "-" + version, analyticsData);
    }
}
