/*
 * Builds the launcher's whole object tree in code. A root named Launcher holds the managers, a
 * Canvas holding the views, side panel, templates and dialogs, and a LauncherManager whose default
 * config points at files beside the config URL. Helper methods create named children, add
 * components and wire button, toggle and event actions as persistent listeners; every button also
 * gets the shared hover and click sounds. Build fills the static fields and must run before Find,
 * which searches from the stored root by slash-separated name paths that commands and the show
 * output use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class LauncherScene
{
    /// <summary>
    /// Set by Build and searched by Find; Find returns null while it is unset.
    /// </summary>
    static GameObject root;
    /// <summary>
    /// Shared by every button AddButton creates. Build assigns both before making the first button.
    /// </summary>
    static AudioClip hoverClip;
    static AudioClip clickClip;
    /// <summary>
    /// Created in Build before any SetUpList call, which copies it into each list module.
    /// </summary>
    static GameObject loadingTemplate;

    public static GameObject Build(string configUrl)
    {
        Engine.Reset();
        hoverClip = new AudioClip { name = "hover" };
        clickClip = new AudioClip { name = "click" };
        root = new GameObject("Launcher");
        // The root stays inactive while it is filled and is activated only at the end, after every
        // field and listener has been set.
        root.SetActive(false);
        var r = root.transform;

        Make("EventSystem", r).AddComponent<EventSystem>();
        var audio = Make("AudioManager", r);
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>().switchViewsClip = new AudioClip { name = "switchViews" };
        Make("BuildsManager", r).AddComponent<BuildsManager>();
        Make("AccountManager", r).AddComponent<AccountManager>();

        var canvas = Make("Canvas", r);
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1980, 1080);
        var aspect = canvas.AddComponent<AspectRatio>();
        // Zoom starts at 1 and changes in steps of 0.1, clamped to the range 0.7 to 1.3.
        aspect.zoom = 1;
        aspect.zoomChangeAmount = 0.1f;
        aspect.zoomClamp = new Vector2(0.7f, 1.3f);
        var lm = canvas.AddComponent<LauncherModule>();
        lm.aspectRatio = aspect;
        var c = canvas.transform;

        // Templates is inactive and has no parent until it is moved under the Canvas near the end.
        // Show skips inactive objects, so templates never appear in its output.
        var templates = new GameObject("Templates");
        templates.SetActive(false);
        var t = templates.transform;
        loadingTemplate = LoadingTemplate(t);
        var newsEntry = NewsTemplate(t);
        var buildEntry = BuildTemplate(t);
        // Social and rank entry templates are built inline; the rank entry's button gets no
        // listener.
        var socialEntry = Add<SocialMediaEntry>("SocialMediaEntry", t);
        socialEntry.gameObject.AddComponent<CanvasGroup>();
        socialEntry.icon = Add<Image>("SocialIcon", socialEntry.transform);
        AddButton(socialEntry.gameObject, socialEntry.Click);
        var rankEntry = Add<RankEntry>("RankEntry", t);
        rankEntry.gameObject.AddComponent<CanvasGroup>();
        rankEntry.animator = rankEntry.gameObject.AddComponent<Animator>();
        rankEntry.icon = Add<Image>("RankIcon", rankEntry.transform);
        AddButton(rankEntry.gameObject, null);
        var creditsRole = CreditsTemplate("CreditsRole", t);
        var creditsName = CreditsTemplate("CreditsName", t);

        var background = Make("Background", c);
        background.AddComponent<RawImage>();
        var scroll = background.AddComponent<RawImageScroll>();
        // A direction of (1, 0) scrolls along x only.
        scroll.scrollDir = new Vector2(1, 0);
        scroll.scrollSpeed = 0.05f;

        lm.mainCanvasGroup = Add<CanvasGroup>("Main", c);
        var main = lm.mainCanvasGroup.transform;

        var side = Make("SidePanel", main).transform;
        // Home selects entry -1 and Game selects entry 0, which is the index of the only element
        // of gameEntries assigned below.
        lm.launcherHomeButton = MakeButton("Home", side, () => lm.SelectGameEntry(-1));
        var game = MakeButton("Game", side, () => lm.SelectGameEntry(0));
        lm.selectionIndicator = Make("SelectionIndicator", side).transform;
        // Starts inactive, so show does not list it.
        lm.selectionIndicator.gameObject.SetActive(false);
        // The banner and the Subscribed display both call the same lm.PatreonAd action.
        lm.unsubscribedAd = MakeButton("Banner", side, lm.PatreonAd).gameObject;
        lm.subscribedDisplay = MakeButton("Subscribed", side, lm.PatreonAd).gameObject;
        lm.subscribedIcon = Add<Image>("SubscribedIcon", lm.subscribedDisplay.transform);
        lm.subscribedText = MakeText("SubscribedText", lm.subscribedDisplay.transform);
        MakeButton("ZoomIn", side, lm.ZoomIn);
        MakeButton("ZoomOut", side, lm.ZoomOut);
        lm.versionText = MakeText("Version", side);
        BuildAccount(side);

        // TopBar starts with Show false, so show reports it as hidden and omits its header
        // buttons.
        lm.topBarAnimator = ShowAnimator(Make("TopBar", main));
        lm.headerButtonHolder = Make("HeaderButtons", lm.topBarAnimator.transform).transform;
        // Header tab template: a listener-less button with an inactive Selected marker and a Label
        // that carries an inactive Link child. The tab itself is deactivated before it is stored
        // as the template.
        var tab = MakeButton("Tab", lm.headerButtonHolder, null).gameObject;
        Make("Selected", tab.transform).SetActive(false);
        var label = MakeText("Label", tab.transform);
        Make("Link", label.transform).SetActive(false);
        tab.SetActive(false);
        lm.headerButtonTemplate = tab;

        lm.launcherContent = Add<CanvasGroup>("HomeView", main);
        var home = lm.launcherContent.transform;
        var news = Add<NewsFeedModule>("News", home);
        news.newsType = NewsFeedModule.NewsType.Launcher;
        // Adds NewsEntries and NewsRefresh children. GameNews shares the newsEntry template under
        // a different prefix, so the child names differ.
        SetUpList(news, newsEntry, "News");
        var social = Add<SocialMediaModule>("Social", home);
        SetUpList(social, socialEntry, "Social");
        var foreground = MakeForeground("Foreground", home, ForegroundModule.ForegroundType.Launcher);
        // The tier picker is parented to the Canvas rather than to HomeView, yet it is still
        // listed among the launcher's networked modules.
        lm.patreonAdModule = BuildTierPicker(c, rankEntry);
        lm.launcherNetworkedModules = new NetworkedModule[] { news, social, foreground, lm.patreonAdModule };

        var gameView = Add<CanvasGroup>("GameView", main);
        var g = gameView.transform;
        var newsScreen = Add<CanvasGroup>("NewsScreen", g);
        var gameNews = Add<NewsFeedModule>("GameNews", newsScreen.transform);
        gameNews.newsType = NewsFeedModule.NewsType.LoK;
        SetUpList(gameNews, newsEntry, "GameNews");
        var gameForeground = MakeForeground("GameForeground", newsScreen.transform, ForegroundModule.ForegroundType.LoK);
        var buildsScreen = Add<CanvasGroup>("BuildsScreen", g);
        var builds = BuildBuilds(buildsScreen.transform, buildEntry);
        var creditsScreen = Add<CanvasGroup>("CreditsScreen", g);
        var credits = Add<CreditsModule>("Credits", creditsScreen.transform);
        credits.creditsType = CreditsModule.CreditsType.LoK;
        credits.creditsRoleEntry = creditsRole;
        SetUpList(credits, creditsName, "Credits");
        // The wiki screen has an empty module array and is flagged as a hyperlink of type LoKWiki.
        var wiki = GameScreen("Wiki", Add<CanvasGroup>("WikiScreen", g));
        wiki.hyperLink = true;
        wiki.linkType = LauncherModule.GameScreens.LinkType.LoKWiki;
        // One game entry whose four screens are ordered News, Builds, Credits, Wiki.
        lm.gameEntries = new[]
        {
            new LauncherModule.GameEntry
            {
                button = game,
                canvasGroup = gameView,
                gameScreens = new[]
                {
                    GameScreen("News", newsScreen, gameNews, gameForeground),
                    GameScreen("Builds", buildsScreen, builds),
                    GameScreen("Credits", creditsScreen, credits),
                    wiki
                }
            }
        };

        lm.splashCanvasGroup = Add<CanvasGroup>("Splash", c);
        // The splash shows "Loading", and its LoadingTextModule is pointed at that same Text.
        var loading = MakeText("Loading", lm.splashCanvasGroup.transform, "Loading");
        loading.gameObject.AddComponent<LoadingTextModule>().text = loading;

        BuildWindow(c);
        BuildTerms(c);
        BuildWelcome(c);
        BuildPopup(c);
        // Moved after the dialogs are built, so Templates becomes the Canvas's last child.
        templates.transform.SetParent(c);

        var manager = Make("LauncherManager", r).AddComponent<LauncherManager>();
        manager.configURL = configUrl;
        // The normal and debug config URLs get the same value.
        manager.configURLDebug = configUrl;
        manager.defaultConfig = DefaultConfig(configUrl);

        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// Resolves "A/B" or "A/B#N". It collects every object whose name and ancestors' names end with
    /// the given segments, in depth-first order from the root, then returns match N (default 0) or
    /// null. Example: "SidePanel/Home" requires Home's parent to be SidePanel, and "Tab#1" asks for
    /// a second object named Tab.
    /// </summary>
    public static GameObject Find(string path)
    {
        var index = 0;
        var hash = path.LastIndexOf('#');
        // A suffix counts only if the '#' comes after the first character and an integer follows
        // it. "A#x" keeps the whole string as the name. "A#-1" parses to -1 and yields null.
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out index))
        {
            path = path.Substring(0, hash);
        }
        var found = new List<GameObject>();
        if (root != null)
        {
            Collect(root.transform, path.Split('/'), found);
        }
        return index >= 0 && index < found.Count ? found[index] : null;
    }

    /// <summary>
    /// Preorder search: t is tested before its children, and the search continues below a match, so
    /// nested matches are all collected.
    /// </summary>
    static void Collect(Transform t, string[] names, List<GameObject> found)
    {
        var match = true;
        var at = t;
        // Compares from the last segment up through t and its ancestors. Running past the top (at
        // becomes null) fails the match, so a path longer than the chain never matches. A path
        // need not start at the root.
        for (var i = names.Length - 1; i >= 0 && match; i--, at = at.parent)
        {
            match = at != null && at.gameObject.name == names[i];
        }
        if (match)
        {
            found.Add(t.gameObject);
        }
        foreach (Transform child in t)
        {
            Collect(child, names, found);
        }
    }

    static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    static Text MakeText(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// A null onClick gives a Button with no persistent listener. Either way, a ButtonAudio with
    /// the shared clips is attached to the same object.
    /// </summary>
    static Button AddButton(GameObject go, UnityAction onClick)
    {
        var button = go.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddPersistentListener(onClick);
        }
        var audio = go.AddComponent<ButtonAudio>();
        audio.hoverSound = hoverClip;
        audio.clickSound = clickClip;
        return button;
    }

    static Button MakeButton(string name, Transform parent, UnityAction onClick)
    {
        return AddButton(Make(name, parent), onClick);
    }

    static Toggle MakeToggle(string name, Transform parent, UnityAction<bool> onChange)
    {
        var toggle = Add<Toggle>(name, parent);
        toggle.onValueChanged.AddPersistentListener(onChange);
        return toggle;
    }

    /// <summary>
    /// Show false makes show report the object as hidden until the bool is set true.
    /// </summary>
    static Animator ShowAnimator(GameObject go)
    {
        var animator = go.AddComponent<Animator>();
        animator.SetBool("Show", false);
        return animator;
    }

    /// <summary>
    /// The action goes onto the runner's unityEvent, and the runner's button calls
    /// ExecuteUnityEvent.
    /// </summary>
    static void Runner(string name, Transform parent, UnityAction action)
    {
        var runner = Add<UnityEventRunner>(name, parent);
        runner.unityEvent.AddPersistentListener(action);
        AddButton(runner.gameObject, runner.ExecuteUnityEvent);
    }

    /// <summary>
    /// Example: prefix "Builds" adds BuildsEntries and a BuildsRefresh button wired to
    /// ForceRefresh. loadingTemplate must already be set.
    /// </summary>
    static void SetUpList<E>(EntriesModule<E> module, EntryModule template, string prefix) where E : class
    {
        module.loadingTemplate = loadingTemplate;
        module.entryTemplate = template;
        module.entryHolder = Make(prefix + "Entries", module.transform).transform;
        MakeButton(prefix + "Refresh", module.transform, module.ForceRefresh);
    }

    /// <summary>
    /// Because of params, a screen can list no modules at all.
    /// </summary>
    static LauncherModule.GameScreens GameScreen(string name, CanvasGroup group, params NetworkedModule[] modules)
    {
        return new LauncherModule.GameScreens { gameScreenName = name, canvasGroup = group, networkedModules = modules };
    }

    /// <summary>
    /// The loading entry carries a one-second clip registered under the name "Loading".
    /// </summary>
    static GameObject LoadingTemplate(Transform parent)
    {
        var entry = Add<LoadingEntry>("LoadingEntry", parent);
        entry.gameObject.AddComponent<CanvasGroup>();
        entry.animation = entry.gameObject.AddComponent<Animation>();
        entry.animation.AddClip(new AnimationClip { length = 1 }, "Loading");
        return entry.gameObject;
    }

    static NewsEntry NewsTemplate(Transform parent)
    {
        var entry = Add<NewsEntry>("NewsEntry", parent);
        entry.gameObject.AddComponent<Image>();
        entry.gameObject.AddComponent<CanvasGroup>();
        // The Image is added before this cast; the cast throws InvalidCastException if the
        // transform is not a RectTransform.
        entry.rectTransform = (RectTransform)entry.transform;
        entry.dropdownImage = Add<Image>("NewsDropdown", entry.transform);
        entry.titleText = MakeText("NewsTitle", entry.transform);
        entry.entryText = MakeText("NewsText", entry.transform);
        entry.dateText = MakeText("NewsDate", entry.transform);
        entry.hyperLink = MakeButton("NewsLink", entry.transform, entry.Hyperlink);
        AddButton(entry.gameObject, entry.Click);
        return entry;
    }

    static BuildEntry BuildTemplate(Transform parent)
    {
        var entry = Add<BuildEntry>("BuildEntry", parent);
        var e = entry.transform;
        entry.gameObject.AddComponent<Image>();
        entry.gameObject.AddComponent<CanvasGroup>();
        entry.dropdownImage = Add<Image>("BuildDropdown", e);
        // Downloading holds the progress text and bar; Status holds the installed text.
        entry.statusDownloadingObject = Make("Downloading", e);
        entry.progressText = MakeText("Progress", entry.statusDownloadingObject.transform);
        entry.foregroundImage = Add<Image>("ProgressBar", entry.statusDownloadingObject.transform);
        entry.statusInstalledObject = Make("Status", e);
        entry.installedText = MakeText("StatusText", entry.statusInstalledObject.transform);
        entry.titleText = MakeText("BuildTitle", e);
        entry.changelogText = MakeText("Changelog", e);
        entry.exclusiveIcon = Add<Image>("ExclusiveIcon", e);
        entry.rankText = MakeText("Rank", e);
        entry.viewPostButton = MakeButton("ViewPost", e, entry.ViewPost);
        // BuildAction gets no listener here; its text child is stored as negativeButtonText.
        entry.negativeButton = MakeButton("BuildAction", e, null);
        entry.negativeButtonText = MakeText("BuildActionText", entry.negativeButton.transform);
        AddButton(entry.gameObject, entry.Click);
        return entry;
    }

    /// <summary>
    /// Serves both the role and the name templates; the Text sits on the entry object itself.
    /// </summary>
    static EntryModule CreditsTemplate(string name, Transform parent)
    {
        var entry = Add<EntryModule>(name, parent);
        entry.gameObject.AddComponent<Text>();
        entry.gameObject.AddComponent<CanvasGroup>();
        return entry;
    }

    /// <summary>
    /// Child names derive from name; for example, "GameForeground" gives GameForegroundImage,
    /// GameForegroundHeader and GameForegroundDescription.
    /// </summary>
    static ForegroundModule MakeForeground(string name, Transform parent, ForegroundModule.ForegroundType type)
    {
        var go = Make(name, parent);
        go.AddComponent<Animator>();
        var fg = go.AddComponent<ForegroundModule>();
        fg.foregroundsType = type;
        fg.foregroundImage = Add<Image>(name + "Image", go.transform);
        fg.headerText = MakeText(name + "Header", go.transform);
        fg.descriptionText = MakeText(name + "Description", go.transform);
        var cycle = go.AddComponent<Animation>();
        // A looping five-second Cycle clip with a Refresh event placed at its end (time 5).
        cycle.clip = new AnimationClip { name = "Cycle", length = 5 };
        cycle.clip.AddEvent(new AnimationEvent { time = 5, functionName = "Refresh" });
        cycle.wrapMode = WrapMode.Loop;
        return fg;
    }

    /// <summary>
    /// Builds two branches, NotLoggedIn and LoggedIn; the remember-me toggles in both call
    /// ToggleRememberMe.
    /// </summary>
    static void BuildAccount(Transform parent)
    {
        var am = Add<AccountModule>("Account", parent);
        var a = am.transform;
        am.notLoggedIn = Make("NotLoggedIn", a).transform;
        MakeButton("Login", am.notLoggedIn, am.LoginUsingPatreon);
        am.rememberMeToggleNotLoggedIn = MakeToggle("RememberMeLogin", am.notLoggedIn, am.ToggleRememberMe);
        am.loggedIn = Make("LoggedIn", a).transform;
        am.userText = MakeText("User", am.loggedIn);
        am.userIcon = Add<Image>("UserIcon", am.loggedIn);
        // AccountMenu calls ToggleActive(true); the cancel-area image calls ToggleActive(false).
        MakeButton("AccountMenu", am.loggedIn, () => am.ToggleActive(true));
        am.activeAreaCancelArea = Add<Image>("AccountMenuCancel", am.loggedIn);
        AddButton(am.activeAreaCancelArea.gameObject, () => am.ToggleActive(false));
        am.activeArea = Make("AccountMenuArea", am.loggedIn);
        am.rememberMeToggle = MakeToggle("RememberMe", am.activeArea.transform, am.ToggleRememberMe);
        // HideMe is the button that calls ToggleHideMe; HideMeCheck is a listener-less Toggle
        // inside it.
        am.hideMeToggle = Add<Toggle>("HideMeCheck", MakeButton("HideMe", am.activeArea.transform, am.ToggleHideMe).transform);
        MakeButton("Logout", am.activeArea.transform, am.Logout);
    }

    static PatronAdModule BuildTierPicker(Transform parent, RankEntry rankEntry)
    {
        var pa = Add<PatronAdModule>("TierPicker", parent);
        var p = pa.transform;
        pa.animator = ShowAnimator(pa.gameObject);
        SetUpList(pa, rankEntry, "Tier");
        pa.headerText = MakeText("TierHeader", p);
        pa.headerCanvasGroup = pa.headerText.gameObject.AddComponent<CanvasGroup>();
        // The description is nested one level deeper, under TierContent.
        pa.descriptionText = MakeText("TierDescription", Make("TierContent", p).transform);
        pa.confirmButtonText = MakeText("TierConfirmText", MakeButton("TierConfirm", p, pa.Confirm).transform);
        MakeButton("TierClose", p, pa.Close);
        return pa;
    }

    static BuildsModule BuildBuilds(Transform parent, BuildEntry template)
    {
        var bm = Add<BuildsModule>("Builds", parent);
        var b = bm.transform;
        bm.buildType = BuildsModule.BuildType.LoK;
        SetUpList(bm, template, "Builds");
        // Interact gets no listener; it holds its text and a progress image.
        bm.interactButton = MakeButton("Interact", b, null);
        bm.interactButtonText = MakeText("InteractText", bm.interactButton.transform);
        bm.interactButtonProgress = Add<Image>("InteractProgress", bm.interactButton.transform);
        bm.selectFolderButton = MakeButton("OpenDirectory", b, bm.OpenGameDirectory);
        bm.changeDirectoryButton = MakeButton("ChangeDirectory", b, bm.ChangeGameDirectory);
        bm.downloadDirectory = MakeText("Directory", b);
        // Three runners whose buttons call ShowDirectory, ShowChange and HideDirectory.
        Runner("DirectoryHover", b, bm.ShowDirectory);
        Runner("ChangeHover", b, bm.ShowChange);
        Runner("DirectoryExit", b, bm.HideDirectory);
        return bm;
    }

    static void BuildWindow(Transform parent)
    {
        var wm = Add<WindowModule>("Window", parent);
        // Five 32x32 cursor textures, told apart only by name.
        wm.DefaultCursor = new Texture2D(32, 32) { name = "DefaultCursor" };
        wm.VerticalCursor = new Texture2D(32, 32) { name = "VerticalCursor" };
        wm.HorizontalCursor = new Texture2D(32, 32) { name = "HorizontalCursor" };
        wm.DiagonalLeftCursor = new Texture2D(32, 32) { name = "DiagonalLeftCursor" };
        wm.DiagonalRightCursor = new Texture2D(32, 32) { name = "DiagonalRightCursor" };
        wm.text = MakeText("WindowStatus", wm.transform);
        MakeButton("Close", wm.transform, wm.Close);
        MakeButton("Maximize", wm.transform, wm.Maximize);
        MakeButton("Minimize", wm.transform, wm.Minimize);
    }

    static void BuildTerms(Transform parent)
    {
        var terms = Add<TermsPolicyAgreementModule>("Terms", parent);
        terms.canvasGroup = terms.gameObject.AddComponent<CanvasGroup>();
        terms.text = MakeText("TermsText", terms.transform);
        MakeButton("TermsReview", terms.transform, terms.Review);
        MakeButton("TermsAccept", terms.transform, terms.Accept);
    }

    static void BuildWelcome(Transform parent)
    {
        var wm = Add<WelcomeModule>("Welcome", parent);
        wm.animation = wm.gameObject.AddComponent<Animation>();
        // The regular clip lasts 3 seconds. The patron clip lasts 4 and fires LaunchConfetti at 1
        // second. Both are added to the Animation under their own names.
        wm.regularAnimation = new AnimationClip { name = "Welcome", length = 3 };
        wm.patronAnimation = new AnimationClip { name = "WelcomePatron", length = 4 };
        wm.patronAnimation.AddEvent(new AnimationEvent { time = 1, functionName = "LaunchConfetti" });
        wm.animation.AddClip(wm.regularAnimation, wm.regularAnimation.name);
        wm.animation.AddClip(wm.patronAnimation, wm.patronAnimation.name);
        wm.welcomeText = MakeText("WelcomeText", wm.transform);
        wm.nameText = MakeText("WelcomeName", wm.transform);
        wm.thanksText = MakeText("Thanks", wm.transform);
        wm.confettiParticles = Add<ParticleSystem>("Confetti", wm.transform);
    }

    static void BuildPopup(Transform parent)
    {
        var popup = Add<PopupModule>("Popup", parent);
        var p = popup.transform;
        popup.animator = ShowAnimator(popup.gameObject);
        popup.titleText = MakeText("PopupTitle", p);
        popup.descriptionText = MakeText("PopupDescription", p);
        popup.confirmButtonText = MakeText("PopupConfirmText", MakeButton("PopupConfirm", p, popup.Confirm).transform);
        var cancel = MakeButton("PopupCancel", p, popup.Close);
        popup.cancelButtonText = MakeText("PopupCancelText", cancel.transform);
        popup.cancelButton = cancel.gameObject;
    }

    static Config DefaultConfig(string configUrl)
    {
        var b = configUrl.Substring(0, configUrl.LastIndexOf('/'));
        var config = ScriptableObject.CreateInstance<Config>();
        config.data = new Config.Data
        {
            apiDownloadGameURL = b + "/download",
            apiCheckLoggedInPatreonURL = b + "/checkLoggedIn",
            apiRefreshTokenURL = b + "/refreshToken",
            patreonURL = b + "/patreon",
            PoliciesURL = b + "/Policies.json",
            RanksURL = b + "/Ranks.json",
            NewsURL = b + "/News.json",
            LoKNewsURL = b + "/LoKNews.json",
            SocialMediaURL = b + "/SocialMedia.json",
            LauncherForegroundsURL = b + "/LauncherForegrounds.json",
            LoKForegroundURL = b + "/LoKForegrounds.json",
            LoKCreditsURL = b + "/Credits.json",
            LoKPatronsURL = b + "/Patrons.txt",
            LoKBuildsURL = b + "/Builds.json",
            LoKWikiURL = b + "/wiki.html",
            LauncherVersionsURL = b + "/LauncherVersions.json"
        };
        return config;
    }
}
