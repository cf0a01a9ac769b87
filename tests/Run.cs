using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test's world: a copy of the back end's data served on a free port, a data folder of its own, and
/// the launcher's scene built by the start, with the scripts' static state cleared.
/// </summary>
public sealed class Run : IDisposable
{
    public readonly string folder = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
    public readonly int port = BackEnd.FreePort();
    private BackEnd server;

    public Run(bool serverUp = true)
    {
        // The frame loop runs on a pool thread here, not on a main thread of its own as in the
        // launcher; room in the pool keeps replies and delays from waiting for the pool to grow.
        ThreadPool.SetMinThreads(16, 16);
        Directory.CreateDirectory(Data);
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
        Application.persistentDataPath = Path.Combine(folder, "app");
        Application.temporaryCachePath = Path.Combine(folder, "cache");
        Application.version = "1.0.0";
        UnityWebRequest.hostAliases["google.com"] = "127.0.0.1:" + port;
        if (serverUp) StartServer();
    }

    public string Data => Path.Combine(folder, "server");

    public void StartServer(bool expiredTokens = false) => server = BackEnd.Start(port, Data, expiredTokens);

    public void StopServer()
    {
        server?.Stop();
        server = null;
    }

    public void Edit(string file, string from, string to)
    {
        string path = Path.Combine(Data, file);
        File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
    }

    /// <summary>Starts the launcher anew over the same data folder, as a restart would.</summary>
    public void Start()
    {
        Https.promptNoInternet = 0;
        Https.cancelCurrentRequest = "";
        BuildsManager.activeDownloads.Clear();
        BuildsManager.activeDeletes.Clear();
        BuildsManager.gameDir = null;
        BuildsManager.ensuringMovingProgress = 0;
        AnalyticsEvent.sent.Clear();
        AudioListener.volume = 1;
        LauncherScene.Build("http://127.0.0.1:" + port + "/Config.json");
    }

    /// <summary>Starts the launcher and waits until it has loaded and shows its main view.</summary>
    public void Started()
    {
        Start();
        Assert.True(Until(() => LauncherManager.instance.loadedConfig && Get<CanvasGroup>("Main").alpha == 1));
    }

    /// <summary>Signs in as a person would: Login, then the sign-in page opened in the browser.</summary>
    public static void SignIn()
    {
        Assert.True(Click("Login"));
        using (var browser = new HttpClient()) browser.GetStringAsync(Application.openedURLs[^1]).Wait();
        Assert.True(Until(() => Shown("LoggedIn") && Text("User") == "Sample Patron"));
    }

    /// <summary>Opens the builds tab and waits for its rows and the interact button's action.</summary>
    public static BuildEntry[] Builds(string action = "Download")
    {
        Assert.True(Click("Tab(Clone)#1"));
        Assert.True(Until(() => Rows<BuildEntry>("BuildsEntries").Length == 3 && Text("InteractText").StartsWith(action)));
        return Rows<BuildEntry>("BuildsEntries");
    }

    /// <summary>Downloads and installs the newest build through the interact button.</summary>
    public static string Install()
    {
        Builds();
        Assert.True(Click("Interact"));
        Assert.True(Until(() => Text("InteractText") == "Play (0.3.0)"));
        Frames(0.1f);
        return Path.Combine(BuildsManager.gameDir, "LoK", "0.3.0", "LoK-Rebirth.exe");
    }

    public static T[] Rows<T>(string holder) => Find(holder).transform.Cast<Transform>().Select(t => t.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>Runs frames in real time, as the running launcher does, until the condition holds, for at most the given seconds.</summary>
    public static bool Until(Func<bool> condition, double seconds = 15) => Engine.Run(condition, seconds);

    public static void Frames(float seconds) => Engine.Run(() => false, seconds);

    public static GameObject Find(string path) => LauncherScene.Find(path) ?? throw new ArgumentException("No object " + path);
    public static T Get<T>(string path) => Find(path).GetComponent<T>();
    public static string Text(string path) => Get<Text>(path).text;
    public static bool Click(string path) => Engine.Click(Find(path));
    public static bool Shown(string path) => Find(path).activeInHierarchy;
    public static bool PopupShows(string title) => Get<Animator>("Popup").GetBool("Show") && Text("PopupTitle") == title;

    public void Dispose()
    {
        StopServer();
        try
        {
            Directory.Delete(folder, true);
        }
        catch (IOException)
        {
        }
    }
}
