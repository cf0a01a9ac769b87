/*
 * Lists the build versions of one build type and drives the launcher's main button for the
 * selected version. GetData shows Loading, fetches the versions from the URL picked by buildType
 * and restores the last selection; SpawnEntries then creates one BuildEntry row per version. All
 * button state is set in the activeBuild setter: Play, download or install progress, uninstalling,
 * Download, or locked by rank. It is chosen from BuildsManager's static dictionaries and the
 * signed-in account. Update reassigns activeBuild every 0.1 s so the button keeps up with
 * progress, and the directory methods change the install location and ask BuildsManager to move
 * existing files.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Analytics;
using SFB;

public class BuildsModule : EntriesModule<BuildVersions.BuildVersion>
{
    public BuildType buildType;
    public Button interactButton;
    public Text interactButtonText;
    public Image interactButtonProgress;

    public Button selectFolderButton;
    public Button changeDirectoryButton;
    public Text downloadDirectory;

    [HideInInspector]
    private string _activeBuild;
    private string _lastActiveBuild;

    /// <summary>
    /// Every assignment rebuilds the button, even of the same value. PlayerPrefs is written only
    /// when the value differs from the last one saved, so the 0.1 s refresh in Update does not save
    /// each time.
    /// </summary>
    public string activeBuild
    {
        get { return _activeBuild; }
        set
        {
            _activeBuild = value;
            if (_lastActiveBuild != value)
            {
                PlayerPrefs.SetString("LoK_LastActiveBuild", _activeBuild);
                _lastActiveBuild = value;
            }
            
            // An empty selection disables the button; SignedIn sets one when nothing was saved.
            if (_activeBuild == "")
            {
                interactButton.interactable = false;
                interactButtonText.text = "Select a Version";
                return;
            }
            
            // Play is offered only for an installed version that has no entry in activeDownloads.
            // The listener reads _activeBuild when clicked, not when it is added.
            if (!BuildsManager.activeDownloads.ContainsKey(buildType.ToString() + "_" + activeBuild) && BuildsManager.HasGameversion(buildType.ToString(), activeBuild))
            {
                interactButtonProgress.fillAmount = 0;
                interactButton.interactable = true;
                interactButtonText.text = "Play (" + _activeBuild + ")";
                interactButton.onClick.RemoveAllListeners();
                interactButton.onClick.AddListener(() => { BuildsManager.Play(buildType.ToString(), _activeBuild); });
            }
            else
            {
                bool rankMet = false;
                int minRank = 0;
                // A negative MinimumRankRequired marks a public build; otherwise the signed-in
                // account's TitleIndex must be at least the minimum. With no credentials a ranked
                // build stays locked, and so does any build while the list could not be loaded.
                for(int i = 0; versions != null && i < versions.Length; i++)
                {
                    if(versions[i].Version == _activeBuild)
                    {
                        minRank = versions[i].MinimumRankRequired;
                        if (minRank < 0)
                        {
                            rankMet = true;
                            break;
                        }
                        if (AccountManager.instance.authCredentials != null && AccountManager.instance.authCredentials.TitleIndex >= minRank)
                        {
                            rankMet = true;
                            break;
                        }
                    }
                }

                // For an allowed rank, a download or install in activeDownloads comes first, then
                // an uninstall in activeDeletes, then the Download button.
                if (rankMet)
                {
                    if(BuildsManager.activeDownloads.ContainsKey(buildType.ToString() + "_" + activeBuild))
                    {
                        interactButton.onClick.RemoveAllListeners();
                        interactButtonProgress.fillAmount = 0;
                        // A negative value means installing and is shown negated, so -0.4 reads
                        // 40%. A download at 0.25 reads 25% and fills the bar to 0.75, because the
                        // fill shows the part that remains.
                        float progress = BuildsManager.activeDownloads[buildType.ToString() + "_" + activeBuild];
                        if (progress < 0)
                        {
                            interactButton.interactable = false;
                            interactButtonText.text = "Installing... " + _activeBuild + " (" + (-progress * 100).ToString("0") + "%)";
                            interactButtonProgress.fillAmount = 0;
                        }
                        else
                        {
                            interactButton.interactable = false;
                            interactButtonText.text = "Downloading " + _activeBuild + " (" + (progress * 100).ToString("0") + "%)";
                            interactButtonProgress.fillAmount = 1 - progress;
                        }
                        
                    }else if (BuildsManager.activeDeletes.ContainsKey(buildType.ToString() + "_" + activeBuild))
                    {
                        interactButton.onClick.RemoveAllListeners();
                        interactButton.interactable = false;
                        interactButtonProgress.fillAmount = 0;
                        interactButtonText.text = "Uninstalling...";
                        interactButtonProgress.fillAmount = 1;
                    }
                    else
                    {
                        interactButtonProgress.fillAmount = 1;
                        interactButton.interactable = true;
                        interactButtonText.text = "Download " + (_activeBuild ?? "");
                        interactButton.onClick.RemoveAllListeners();
                        // Like Play, this reads _activeBuild at click time and passes this module
                        // to Download.
                        interactButton.onClick.AddListener(() => { BuildsManager.Download(_activeBuild, buildType.ToString(), this); });
                    }
                }
                else
                {
                    // With minRank above 0, the text uses that rank's title plus an s; for
                    // example, minRank 2 gives ranksData[2].Title followed by s. A minRank of 0
                    // reads Patrons. minRank is also 0 when the version is absent from versions.
                    interactButtonProgress.fillAmount = 1;
                    interactButton.interactable = false;
                    string title = "Patrons";
                    if(minRank > 0)
                    {
                        title = LauncherManager.instance.ranksData[minRank].Title + "s";
                    }
                    interactButtonText.text = "Locked for " + title;
                    interactButton.onClick.RemoveAllListeners();
                    interactButton.onClick.AddListener(() => {});
                }
            }
        }
    }

    public BuildVersions.BuildVersion[] versions;

    void Awake()
    {
        changeDirectoryButton.interactable = false;
        BuildsManager.EnsureFilesMoved(buildType.ToString(), FilesAreMoved);
    }

    void Start()
    {
        AccountManager.instance.onSignIn += SignedIn;
        HideDirectory();
    }

    float refreshTimer = 0f;
    void Update()
    {
        // Directory changes stay disabled while any download, uninstall or file move is running.
        if (BuildsManager.activeDownloads.Count > 0 || BuildsManager.activeDeletes.Count > 0 || BuildsManager.ensuringMoving)
        {
            changeDirectoryButton.interactable = false;
        }
        else
        {
            changeDirectoryButton.interactable = true;
        }

        if (Time.time >= refreshTimer)
        {
            // Limits the self-assignment below to once per 0.1 s. Because the setter reads live
            // progress, this is what updates the button text.
            refreshTimer = Time.time + 0.1f;
            //Refresh the active build
            activeBuild = activeBuild;
        }

        // Runs after the refresh, so during a move this text replaces what the setter wrote. Once
        // moving ends with progress still non-zero, the progress is reset and the button is
        // redrawn once.
        if(BuildsManager.ensuringMoving)
        {
            interactButtonText.text = "Moving Directories... " + Mathf.Round(BuildsManager.ensuringMovingProgress) + "%";
        }else if(BuildsManager.ensuringMovingProgress != 0)
        {
            BuildsManager.ensuringMovingProgress = 0;
            activeBuild = _activeBuild;
        }

        // While gameDir is empty, BuildsManager is asked for the directory each frame;
        // ChangeGameDirectory empties gameDir to trigger this.
        if(BuildsManager.gameDir == "")
        {
            BuildsManager.GetGameDirectory(buildType.ToString());
        }
    }

    /// <summary>
    /// Subscribed to onSignIn in Start. It reapplies the saved selection so the rank check runs
    /// again once credentials exist.
    /// </summary>
    void SignedIn()
    {
        if(PlayerPrefs.HasKey("LoK_LastActiveBuild"))
        {
            activeBuild = PlayerPrefs.GetString("LoK_LastActiveBuild");
        }else
        {
            activeBuild = "";
        }
    }

    void FilesAreMoved()
    {

    }

    /// <summary>
    /// Only LoK maps to a URL; any other build type yields an empty string.
    /// </summary>
    string GetURL()
    {
        string url = "";
        switch (buildType)
        {
            case BuildType.LoK:
                url = LauncherManager.instance.configData.LoKBuildsURL;
                break;
        }
        return url;
    }

    /// <summary>
    /// Listeners are cleared and the button is disabled before the await, so it cannot be used
    /// while loading. The saved selection is read before the request. If it is empty, the last
    /// fetched version is chosen, for example index 2 of three. With a null result, the saved value
    /// is still assigned and the rank loop finds nothing.
    /// </summary>
    internal async override Task<BuildVersions.BuildVersion[]> GetData()
    {
        interactButton.onClick.RemoveAllListeners();
        interactButtonProgress.fillAmount = 1;
        
        interactButton.interactable = false;
        interactButtonText.text = "Loading...";

        string tempActiveBuild = "";
        if (PlayerPrefs.HasKey("LoK_LastActiveBuild"))
        {
            tempActiveBuild = PlayerPrefs.GetString("LoK_LastActiveBuild");
        }

        versions = await Https.GetBuildVersions(GetURL());

        activeBuild = tempActiveBuild;
        if (versions != null && versions.Length > 0 && activeBuild == "")
        {
            activeBuild = versions[versions.Length - 1].Version;
        }
        return versions;
    }

    /// <summary>
    /// Each row starts transparent at the collapsed height of 80 and fades in over 0.15 s. It gets
    /// its data through Show, then moves to the top of the holder, so [A, B, C] is listed as C, B,
    /// A.
    /// </summary>
    internal override void SpawnEntries(BuildVersions.BuildVersion[] buildEntries)
    {
        for (int i = 0; i < buildEntries.Length; i++)
        {
            GameObject buildEntry = Instantiate(entryTemplate.gameObject, entryHolder);

            CanvasGroup cg = buildEntry.GetComponent<CanvasGroup>();
            cg.alpha = 0;
            cg.DOFade(1, 0.15f);

            RectTransform rt = buildEntry.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(0, 80);
            rt.ForceUpdateRectTransforms();
            buildEntry.GetComponent<BuildEntry>().Show(buildEntries[i], this);
            buildEntry.transform.SetAsFirstSibling();
        }
    }

    public enum BuildType
    {
        LoK
    }

    /// <summary>
    /// The dialog starts in the saved GameDirectory or, if none is saved, in the default directory.
    /// An empty result from the panel returns without changing anything.
    /// </summary>
    public void ChangeGameDirectory()
    {
        string downloadDir = FileHelper.LoadDataFile("GameDirectory");
        if(string.IsNullOrEmpty(downloadDir))
        {
            downloadDir = BuildsManager.GetDefaultDirectory();
        }

        string[] dir = StandaloneFileBrowser.OpenFolderPanel("Select an Install Location Directory", downloadDir, true);
        if (dir.Length == 0)
            return;

        bool isCancel = false;

        //And then move existing stuff
        string currentDir = FileHelper.LoadDataFile("GameDirectory");
        if(string.IsNullOrEmpty(currentDir))
        {
            currentDir = BuildsManager.GetGameDirectory(buildType.ToString());
        }

        string newDir = dir[0];

        var currentPath = new System.IO.DirectoryInfo(currentDir);
        var newPath = new System.IO.DirectoryInfo(newDir);
        while (newPath.Parent != null)
        {
            if (newPath.Parent.FullName == currentPath.FullName)
            {
                break;
            }
            newPath = newPath.Parent;
        }

        if (!isCancel)
        {
            // The currently saved directory is copied to GameDirectoryPrevious before the new path
            // overwrites GameDirectory, so both are on record when EnsureFilesMoved is called.
            FileHelper.SaveDataFile(FileHelper.LoadDataFile("GameDirectory"), "GameDirectoryPrevious");
        }

        FileHelper.SaveDataFile(dir[0], "GameDirectory");

        if (!isCancel)
        {
            BuildsManager.EnsureFilesMoved(buildType.ToString(), FilesAreMoved);
        }

        //Refresh the directory
        BuildsManager.gameDir = "";
    }

    public void OpenGameDirectory()
    {
        OpenInFileBrowser.Open(BuildsManager.gameDir);
    }

    public void ShowDirectory()
    {
        string gameDir = BuildsManager.GetGameDirectory(buildType.ToString());
        // Paths longer than 60 characters keep their first and last 30 characters with an ellipsis
        // between, so an 80-character path is shown as 63.
        if(gameDir.Length > 60)
        {
            gameDir = gameDir.Substring(0, 30) + "..." + gameDir.Substring(gameDir.Length - 30, 30);
        }
        downloadDirectory.text = gameDir;
        downloadDirectory.DOFade(1, 0.12f);
    }

    public void ShowChange()
    {
        downloadDirectory.text = "Change Directory";
        downloadDirectory.DOFade(1, 0.12f);
    }

    public void HideDirectory()
    {
        downloadDirectory.text = "";
        downloadDirectory.DOFade(1, 0.12f);
    }
}
