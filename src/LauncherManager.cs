/*
 * Runs the launcher's startup sequence from Awake. Load shows the splash screen and fetches the
 * config, falling back to defaultConfig when no download URL is set. It then fetches the policies
 * and ranks, loads authentication, and switches from the splash screen to the main screen.
 * loadedConfig is set last, and NetworkedModule.ProcessNetwork waits for it, so networked panels
 * start only after the whole sequence. Update shows a timeout popup and opens the main screen when
 * loading takes 12.5 seconds or longer.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class LauncherManager : MonoBehaviour
{
    public static LauncherManager instance;

    public Config.Data configData;
    public Ranks.Entry[] ranksData;
    public Policies.Entry[] policiesData;

    public bool loadedConfig;
    public bool updateRequired = false;

    private float startLoadTime;

    public string configURL = "https://launcher-config.example/Config.json";
    public string configURLDebug = "https://launcher-config.example/Config.json";

    public Config defaultConfig;//Not tiered
    public LauncherVersions.LauncherVersion[] versions;//Not tiered

    public static bool IsDebug()
    {
        return Debug.isDebugBuild;
    }

    void Awake()
    {
        // A vSyncCount of 2 presents every second vertical blank, for example 30 frames per second
        // on a 60 Hz display.
        QualitySettings.vSyncCount = 2;
        instance = this;

        Load();
    }

    void Update()
    {
        // Clears the UI selection after each left click, so buttons do not stay highlighted.
        if (Input.GetMouseButtonUp(0))
            EventSystem.current.SetSelectedGameObject(null);

        //Default config if cannot get / send
        if (!loadedConfig && LauncherModule.instance.splashCanvasGroup.blocksRaycasts && Time.time - startLoadTime >= 12.5f )
        {
            PopupModule.instance.Open(true, "Timedout", "Timed out while launching...", "Okay", "", null);
            LauncherModule.instance.mainCanvasGroup.blocksRaycasts = true;
            LauncherModule.instance.splashCanvasGroup.blocksRaycasts = false;
            LauncherModule.instance.mainCanvasGroup.DOFade(1, 0.3f);
            LauncherModule.instance.splashCanvasGroup.DOFade(0, 0.3f);
            LauncherModule.instance.Start();
        }
    }

    public async void Load()
    {
        startLoadTime = Time.time;
        LauncherModule.instance.mainCanvasGroup.blocksRaycasts = false;
        LauncherModule.instance.splashCanvasGroup.blocksRaycasts = true;
        LauncherModule.instance.mainCanvasGroup.alpha = 0;
        LauncherModule.instance.splashCanvasGroup.alpha = 1;

        try
        {
            if(IsDebug())
                configData = await Https.GetConfig(configURLDebug);
            else
                configData = await Https.GetConfig(configURL);
        }
        catch (Exception e) { }

        Debug.Log("[Launcher Manager] Recieved Config");
        // An empty download URL means the fetched config is treated as unusable, and the bundled
        // default replaces it.
        if (configData.apiDownloadGameURL == "")
        {
            configData = defaultConfig.data;
        }

        // Destroys the textures of the old rank sprites before the ranks are fetched again.
        for (int i = 0; i < ranksData.Length; i++)
        {
            if (ranksData[i].sprite != null)
                Destroy(ranksData[i].sprite.texture);
        }

        policiesData = await Https.GetPolicies(configData.PoliciesURL);
        
        // Compares the last policy entry's version with the stored accepted version, and shows the
        // terms when they differ.
        if (PlayerPrefs.GetString("Policies_Ver") != policiesData.Last().Version) TermsPolicyAgreementModule.instance.Show();
        
        ranksData = await Https.GetRanks(configData.RanksURL);
        if (ranksData != null)
        {
            for (int i = 0; i < ranksData.Length; i++)
            {
                // Each rank icon is decoded from base64 into a texture and turned into a full-size
                // sprite with a centred pivot.
                Texture2D tex = SerializeHelper.Base64ToTexture2D(ranksData[i].IconEncoding);
                tex.SetPixels(tex.GetPixels(0, 0, tex.width, tex.height));
                tex.Apply(true);
                ranksData[i].sprite = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(tex.width, tex.height)), Vector2.one * 0.5f);
            }
        }

        Debug.Log("[Launcher Manager] Recieved Ranks");
        
        await AccountManager.instance.LoadAuthentication();

        Debug.Log("[Launcher Manager] Authorized");
        
        LauncherModule.instance.mainCanvasGroup.blocksRaycasts = true;
        LauncherModule.instance.splashCanvasGroup.blocksRaycasts = false;
        LauncherModule.instance.mainCanvasGroup.DOFade(1, 0.3f);
        LauncherModule.instance.splashCanvasGroup.DOFade(0, 0.3f);
        LauncherModule.instance.Start();

        UnityEngine.Analytics.AnalyticsEvent.Custom("[Started Launcher] [" + Application.version + "]", null);
        CheckForUpdates();
        // Set after everything else, so modules waiting on this flag start only once
        // authentication and the screen switch are done.
        loadedConfig = true;
    }

    public async void CheckForUpdates()
    {
        updateRequired = false;

        versions = await Https.GetLauncherVersions(configData.LauncherVersionsURL);
        // Any difference between the last listed version and the running version marks an update
        // as required, not only a newer version.
        if (versions != null && versions.Length > 0 && versions[versions.Length - 1].Version != Application.version)
        {
            updateRequired = true;
            PopupModule.instance.Open(true, "Update Required", "A new version of the launcher is available, please update the launcher to continue.", "Okay", "", null);
        }
    }
}
