/*
 * Drives one collapsible row in the build list. Show fills it from a BuildVersion and its owning
 * BuildsModule. Update restates the download, install, uninstall or installed status every frame
 * from BuildsManager's static dictionaries. Click expands the row, makes its version the module's
 * activeBuild and collapses every sibling. A few frames after Start, the row whose version already
 * matches activeBuild opens itself without touching the others.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class BuildEntry : EntryModule
{
    /// <summary>
    /// Background sprites chosen by sibling parity in Awake: an even index such as 0 gets
    /// oddSprite, and an odd index gets evenSprite.
    /// </summary>
    public Sprite oddSprite;
    public Sprite evenSprite;

    public bool opened;
    public Image dropdownImage;

    /// <summary>
    /// Sets opened to true so the toggle in Click turns it false and collapses the row. The opening
    /// branch of Click therefore never runs here, so closing one row does not cascade into the
    /// others.
    /// </summary>
    public void Close()
    {
        opened = true;
        Click();
    }

    private void Start()
    {
        // SpawnEntries calls Show right after instantiation, before Start, so entry and
        // buildsModule are already set when the coroutine compares versions.
        StartCoroutine(WaitFrames());
    }

    IEnumerator WaitFrames()
    {
        //Wait 4 frames to pass for the layout system to update otherwise the child width/height's wont be applied
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        //If this entry's version == the buildsModule's active build version, open it
        if(entry.Version == buildsModule.activeBuild)
        {
            Open();
        }
    }

    public void Open()
    {
        // opened is set first, so both ternaries take their open values. Unlike Click, this
        // neither changes activeBuild nor closes siblings.
        opened = true;
        rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, opened ? changelogText.rectTransform.sizeDelta.y + 120 : 80), 0.4f);
        dropdownImage.transform.DORotate(new Vector3(0, 0, opened ? 90 : -90), 0.1f);
    }

    public void Click()
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        opened = !opened;

        //If now opened, set the build's version
        if(opened)
        {
            //And close everything else
            buildsModule.activeBuild = entry.Version;
            // Close always leaves a row with opened false, so rows that are already collapsed
            // simply stay collapsed.
            foreach (Transform child in buildsModule.entryHolder)
            {
                if(child != transform)
                {
                    child.GetComponent<BuildEntry>().Close();
                }
            }
        }
        // Expanded height is the changelog text's current height plus 120, so a 400-high text
        // gives 520. Collapsed height is 80, the same height SpawnEntries gives a new row. The
        // arrow turns to 90 or -90 degrees.
        rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, opened ? changelogText.rectTransform.sizeDelta.y + 120 : 80), 0.4f);
        dropdownImage.transform.DORotate(new Vector3(0, 0, opened ? 90 : -90), 0.1f);
    }

    [Header("Status Downloading")]
    public GameObject statusDownloadingObject;
    public Text progressText;
    public Image foregroundImage;

    [Header("Status Installed")]
    public GameObject statusInstalledObject;
    public Text installedText;

    public Text titleText;
    public Text changelogText;
    public Image exclusiveIcon;
    public Text rankText;
    public Button viewPostButton;

    [Header("Negativebutton")]
    public Button negativeButton;
    public Text negativeButtonText;

    [HideInInspector]
    public RectTransform rectTransform;
    [HideInInspector]
    public BuildsModule buildsModule;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // SpawnEntries moves a row to the front only after Instantiate returns, so for an active
        // row this uses its position at the end of the holder.
        GetComponent<Image>().sprite = transform.GetSiblingIndex() % 2 == 0 ? oddSprite : evenSprite;
    }

    void Update()
    {
        // Key shared with BuildsManager.activeDownloads, activeDeletes and BuildsModule; for
        // example, build type LoK and version 1.0 give LoK_1.0.
        string key = buildsModule.buildType.ToString() + "_" + entry.Version;

        rankText.gameObject.SetActive(false);

        //If the active build is this entry, update negative button
        if (buildsModule.activeBuild == entry.Version)
        {
            // Only the active row can show the negative button; it starts hidden and the checks
            // below re-enable it.
            statusInstalledObject.SetActive(false);
            statusDownloadingObject.SetActive(false);
            negativeButton.gameObject.SetActive(false);

            // A value of zero or more is a running download, so the button cancels it by writing
            // -10. From then on this row shows Installing, because any negative value is treated
            // that way below.
            if (BuildsManager.activeDownloads.ContainsKey(key) && BuildsManager.activeDownloads[key] >= 0)
            {
                negativeButton.gameObject.SetActive(true);
                negativeButton.onClick.RemoveAllListeners();
                negativeButton.onClick.AddListener(() => { BuildsManager.activeDownloads[key] = -10; });
                negativeButtonText.text = "Cancel";
            }
            
            // This check runs after the cancel case, so when both apply it wins by replacing the
            // listeners and the text with Uninstall.
            if (BuildsManager.HasGameversion(buildsModule.buildType.ToString(), entry.Version))
            {
                negativeButton.gameObject.SetActive(true);
                negativeButton.onClick.RemoveAllListeners();
                negativeButton.onClick.AddListener(() =>
                {
                    PopupModule.instance.Open(false, "Are you sure?", "Are you sure you'd like to delete " + entry.Title + ", version " + entry.Version + "?", "Yes", "No", (bool x) =>
                    {
                        if (x)
                        {
                            BuildsManager.instance.Uninstall(buildsModule.buildType.ToString(), entry.Version);
                        }
                    });
                });
                negativeButtonText.text = "Uninstall";
            }
        }
        else
        {
            negativeButton.gameObject.SetActive(false);
        }

        // In the status area, an entry in activeDownloads takes precedence over one in
        // activeDeletes, which takes precedence over the installed check.
        if (BuildsManager.activeDownloads.ContainsKey(key))
        {
            //Downloading
            if(BuildsManager.activeDownloads[key] < 0)
            {
                //Installing
                statusInstalledObject.SetActive(true);
                statusDownloadingObject.SetActive(false);
                installedText.text = "Installing...";
            }else
            {
                statusInstalledObject.SetActive(false);
                statusDownloadingObject.SetActive(true);
                // Non-negative values are fractions: 0.37 shows 37% and fills 0.37 of the bar.
                progressText.text = (BuildsManager.activeDownloads[key] * 100).ToString("0") + "%";
                foregroundImage.fillAmount = BuildsManager.activeDownloads[key];
            }
        }else if (BuildsManager.activeDeletes.ContainsKey(key))
        {
            //Uninstalling
            statusInstalledObject.SetActive(true);
            statusDownloadingObject.SetActive(false);
            installedText.text = "Uninstalling";
        }
        else
        {
            //No active downloads, if we have the gameversion, icon it with we have this version installed
            if(BuildsManager.HasGameversion(buildsModule.buildType.ToString(), entry.Version))
            {
                statusInstalledObject.SetActive(true);
                statusDownloadingObject.SetActive(false);
                installedText.text = "Installed";
            }else
            {
                // The row is neither busy nor installed, so the rank label set in Show is shown
                // instead.
                rankText.gameObject.SetActive(true);
            }
        }
    }
    
    private BuildVersions.BuildVersion entry;
    public void Show(BuildVersions.BuildVersion entry, BuildsModule buildsModule)
    {
        this.buildsModule = buildsModule;
        this.entry = entry;

        if (string.IsNullOrEmpty(entry.URL))
        {
            viewPostButton.gameObject.SetActive(false);
        }
        else
        {
            viewPostButton.gameObject.SetActive(true);
        }

        titleText.text = entry.Version + " - " + entry.Title;
        changelogText.text = "<i>" + entry.GetMinRankText() + "</i>\n<i><size=32>Released " + entry.Date + "</size></i> - " + entry.Description + "\n\n<size=40>Changelog</size>\n" + entry.Changelog;

        // A negative MinimumRankRequired marks a public build, the same rule BuildsModule uses.
        // Otherwise it indexes LauncherManager.instance.ranksData for the title and icon.
        if (entry.MinimumRankRequired >= 0)
        {
            rankText.text = LauncherManager.instance.ranksData[entry.MinimumRankRequired].Title + " +";
            exclusiveIcon.gameObject.SetActive(true);
            exclusiveIcon.sprite = LauncherManager.instance.ranksData[entry.MinimumRankRequired].sprite;
        }
        else
        {
            //Show it's a public build
            rankText.text = "Public";
            exclusiveIcon.gameObject.SetActive(false);
        }

        statusDownloadingObject.SetActive(false);
        statusInstalledObject.SetActive(false);
    }

    public void ViewPost()
    {
        Application.OpenURL(entry.URL);
    }
}
