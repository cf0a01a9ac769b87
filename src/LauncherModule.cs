/*
 * Drives the launcher's main view: a home panel plus game entries, each with several screens shown
 * one at a time under header tabs. SelectGameEntry fades every panel out, then either restores the
 * home panel and runs its network modules, or rebuilds the tabs through SetUpGameViews and hands
 * off to SelectGameScreen. SelectGameScreen waits for the launcher config before it shows a screen
 * or opens a link. gameEntryIndex is the shared state: -1 means home, and the screen methods read
 * it to find the active entry. The class also restores and saves a clamped zoom level, and
 * switches the top bar between a subscription ad and the subscriber's rank.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LauncherModule : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened launcher.
    /// </summary>
    public static LauncherModule instance;

    [Header("Read-only")]
    public int gameEntryIndex = -1;

    public CanvasGroup mainCanvasGroup;
    public CanvasGroup splashCanvasGroup;

    public PatronAdModule patreonAdModule;

    [Header("Launcher")]
    public AspectRatio aspectRatio;

    public GameEntry[] gameEntries;
    public CanvasGroup launcherContent;
    public NetworkedModule[] launcherNetworkedModules;

    [Header("Top Panel")]
    public GameObject headerButtonTemplate;

    public Transform headerButtonHolder;
    public Animator topBarAnimator;
    public Button launcherHomeButton;

    public GameObject unsubscribedAd;
    public GameObject subscribedDisplay;
    public Image subscribedIcon;
    public Text subscribedText;

    [Header("Side Panel")]
    public Transform selectionIndicator;

    public Text versionText;

    [Serializable]
    public struct GameEntry
    {
        [HideInInspector]
        public int selectedScreen;

        public Button button;
        public CanvasGroup canvasGroup;
        public GameScreens[] gameScreens;
    }

    [Serializable]
    public struct GameScreens
    {
        public string gameScreenName;

        /// <summary>
        /// Assigned by SetUpGameViews to the tab built for this screen; SelectGameScreen uses it,
        /// so the tabs must exist first.
        /// </summary>
        [HideInInspector]
        public Button button;

        public CanvasGroup canvasGroup;
        /// <summary>
        /// When true, selecting this screen opens the URL chosen by linkType and leaves the current
        /// screen visible.
        /// </summary>
        public bool hyperLink;

        public enum LinkType
        {
            LoKWiki
        }

        public LinkType linkType;
        public NetworkedModule[] networkedModules;
    }

    private void Awake()
    {
        instance = this;
        // A saved zoom is clamped and written back, so an out-of-range value is corrected once;
        // with zoomClamp (0.5, 2), a stored 3 becomes 2.
        if (PlayerPrefs.HasKey("Zoom"))
        {
            aspectRatio.zoom = PlayerPrefs.GetFloat("Zoom");
            aspectRatio.zoom = Mathf.Clamp(aspectRatio.zoom, aspectRatio.zoomClamp.x, aspectRatio.zoomClamp.y);
            PlayerPrefs.SetFloat("Zoom", aspectRatio.zoom);
        }
    }

    public void Start()
    {
        headerButtonTemplate.gameObject.SetActive(false);
        // Going through -1 first shows the home panel and runs the launcher network modules; entry
        // 0 is then selected over it, all without sound.
        SelectGameEntry(-1, false);
        SelectGameEntry(0, false);

        versionText.text = "Version " + Application.version;

        // RefreshPatreonAd runs on each sign-in rather than here, because subscription data comes
        // from the account.
        AccountManager.instance.onSignIn += RefreshPatreonAd;
    }

    /// <summary>
    /// One-argument form that inspector button events can bind; it switches without sound.
    /// </summary>
    public void SelectGameEntry(int index)
    {
        SelectGameEntry(index, false);
    }

    /// <summary>
    /// index must be -1 (or any negative) for home, or below gameEntries.Length; a larger index
    /// throws once SetUpGameViews indexes the array.
    /// </summary>
    public void SelectGameEntry(int index, bool playSound = true, bool forceUpdate = false)
    {
        // Clears the UI selection so the previously clicked button does not stay highlighted.
        EventSystem.current.SetSelectedGameObject(null);
        if (playSound)
        {
            AudioManager.instance.PlayClip(AudioManager.instance.switchViewsClip);
        }

        gameEntryIndex = index;
        topBarAnimator.SetBool("Show", gameEntryIndex >= 0);

        //Main instance
        launcherContent.DOFade(0, .4f);

        launcherContent.interactable = false;
        launcherContent.blocksRaycasts = false;

        //Game view instance
        Array.ForEach(gameEntries, x =>
        {
            x.canvasGroup.DOFade(0, .4f);

            x.canvasGroup.interactable = false;
            x.canvasGroup.blocksRaycasts = false;
        });

        selectionIndicator.gameObject.SetActive(false);
        var colorBlock = launcherHomeButton.colors;
        // The home branch returns early, leaving the selection indicator hidden and the game
        // entries faded out.
        if (gameEntryIndex < 0)
        {
            colorBlock.normalColor = Color.white;
            launcherHomeButton.colors = colorBlock;

            launcherContent.DOFade(1, .4f);

            launcherContent.interactable = true;
            launcherContent.blocksRaycasts = true;

            for (var i = 0; i < launcherNetworkedModules.Length; i++)
            {
                launcherNetworkedModules[i].ProcessNetwork();
            }

            return;
        }

        colorBlock.normalColor = Color.grey;
        launcherHomeButton.colors = colorBlock;

        // The tabs must be rebuilt before SelectGameScreen, because it reads each screen's button,
        // which SetUpGameViews assigns.
        SetUpGameViews();
        SelectGameScreen(gameEntries[gameEntryIndex].selectedScreen, false);
        topBarAnimator.SetTrigger("Popup");

        gameEntries[gameEntryIndex].selectedScreen = 0;

        gameEntries[gameEntryIndex].canvasGroup.DOFade(1, .5f);
        gameEntries[gameEntryIndex].canvasGroup.interactable = true;
        gameEntries[gameEntryIndex].canvasGroup.blocksRaycasts = true;

        var selectedButton = gameEntries[gameEntryIndex].button;
        // Moves the indicator to the selected button's world height while keeping its own x.
        selectionIndicator.position = new Vector3(selectionIndicator.position.x, selectedButton.transform.position.y, 0);

        // Resets local z to 0, since the world-space assignment above can leave a nonzero local
        // depth under a scaled or offset parent.
        selectionIndicator.localPosition = new Vector3(selectionIndicator.localPosition.x, selectionIndicator.localPosition.y, 0);

        selectionIndicator.gameObject.SetActive(true);
    }

    public async void SelectGameScreen(int screenIndex, bool forceRefresh = false)
    {
        // Polls every millisecond until the config is loaded, because link URLs and network
        // modules depend on it; if it is already loaded, the method runs synchronously.
        while (!LauncherManager.instance.loadedConfig)
        {
            await Task.Delay(1);
        }

        // Out-of-range or home-state requests return silently.
        if (gameEntryIndex < 0 ||
            screenIndex < 0 ||
            gameEntryIndex >= gameEntries.Length ||
            screenIndex >= gameEntries[gameEntryIndex].gameScreens.Length)
        {
            return;
        }

        if (gameEntries[gameEntryIndex].gameScreens[screenIndex].hyperLink)
        {
            var url = "";
            switch (gameEntries[gameEntryIndex].gameScreens[screenIndex].linkType)
            {
                case GameScreens.LinkType.LoKWiki:
                    url = LauncherManager.instance.configData.LoKWikiURL;
                    break;
            }

            Application.OpenURL(url);
            return;
        }

        // Every screen of the entry is hidden and its tab re-enabled, with the tab's first child
        // (its selected marker) turned off before the chosen one is turned back on.
        Array.ForEach(gameEntries[gameEntryIndex].gameScreens, x =>
        {
            x.canvasGroup.DOFade(0, .4f);

            x.canvasGroup.interactable = false;
            x.canvasGroup.blocksRaycasts = false;

            x.button.transform.GetChild(0).gameObject.SetActive(false);
            x.button.interactable = true;
        });

        if (gameEntryIndex < 0)
        {
            return;
        }

        // Writing through the array index updates the stored struct, not a copy.
        gameEntries[gameEntryIndex].selectedScreen = screenIndex;

        gameEntries[gameEntryIndex].gameScreens[screenIndex].canvasGroup.DOFade(1, .4f);

        gameEntries[gameEntryIndex].gameScreens[screenIndex].canvasGroup.interactable = true;
        gameEntries[gameEntryIndex].gameScreens[screenIndex].canvasGroup.blocksRaycasts = true;

        // The active tab is made non-interactable, so clicking it again does nothing.
        gameEntries[gameEntryIndex].gameScreens[screenIndex].button.interactable = false;
        gameEntries[gameEntryIndex].gameScreens[screenIndex].button.transform.GetChild(0).gameObject.SetActive(true);

        // Zeroing lastUpdateTime makes the module fetch again instead of reusing recent data.
        Array.ForEach(gameEntries[gameEntryIndex].gameScreens[screenIndex].networkedModules, x =>
        {
            if (forceRefresh)
            {
                x.lastUpdateTime = 0;
            }

            x.ProcessNetwork();
        });
    }

    public void SetUpGameViews()
    {
        // Destroys every tab except the template; Destroy takes effect at the end of the frame, so
        // the old tabs briefly coexist with the new ones.
        foreach (Transform child in headerButtonHolder)
        {
            if (child.gameObject == headerButtonTemplate)
            {
                continue;
            }

            Destroy(child.gameObject);
        }

        for (var i = 0; i < gameEntries[gameEntryIndex].gameScreens.Length; i++)
        {
            var buttonGO = Instantiate(headerButtonTemplate, headerButtonHolder);
            buttonGO.SetActive(true);

            var button = buttonGO.GetComponent<Button>();

            // Copies the loop counter so each listener captures its own index; capturing i would
            // give every tab the final value.
            var screenIndex = i;
            button.onClick.AddListener(() => { SelectGameScreen(screenIndex); });

            // The tab's second child holds the label, and that label's first child is a marker
            // shown only for hyperlink screens.
            buttonGO.transform.GetChild(1).GetComponent<Text>().text = gameEntries[gameEntryIndex].gameScreens[i].gameScreenName;
            gameEntries[gameEntryIndex].gameScreens[i].button = button;
            if (gameEntries[gameEntryIndex].gameScreens[i].hyperLink)
            {
                buttonGO.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    public void RefreshPatreonAd()
    {
        // Shows the ad when no one is signed in or the account has no subscription; otherwise it
        // shows the rank at TitleIndex in ranksData.
        if (AccountManager.instance.loggedInUsing == AccountManager.LoginType.None || !AccountManager.instance.IsSubscribed())
        {
            unsubscribedAd.gameObject.SetActive(true);
            subscribedDisplay.gameObject.SetActive(false);
            return;
        }

        unsubscribedAd.gameObject.SetActive(false);
        subscribedDisplay.gameObject.SetActive(true);

        subscribedIcon.sprite = LauncherManager.instance.ranksData[AccountManager.instance.authCredentials.TitleIndex].sprite;
        subscribedText.text = LauncherManager.instance.ranksData[AccountManager.instance.authCredentials.TitleIndex].Title;
    }

    public void PatreonAd()
    {
        patreonAdModule.Open();
    }

    public void ZoomIn()
    {
        // Steps by zoomChangeAmount, clamps, and saves; for example, zoom 1.0 with step 0.1 and
        // max 1.05 becomes 1.05. ZoomOut mirrors this.
        aspectRatio.zoom += aspectRatio.zoomChangeAmount;
        aspectRatio.zoom = Mathf.Clamp(aspectRatio.zoom, aspectRatio.zoomClamp.x, aspectRatio.zoomClamp.y);
        PlayerPrefs.SetFloat("Zoom", aspectRatio.zoom);
    }

    public void ZoomOut()
    {
        aspectRatio.zoom -= aspectRatio.zoomChangeAmount;
        aspectRatio.zoom = Mathf.Clamp(aspectRatio.zoom, aspectRatio.zoomClamp.x, aspectRatio.zoomClamp.y);
        PlayerPrefs.SetFloat("Zoom", aspectRatio.zoom);
    }
}
