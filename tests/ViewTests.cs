/*
 * Exercises the launcher's views end to end through the static Run helpers. Each fact except the
 * last opens a Run in a using block and brings it to its started state. It then drives clicks,
 * hovers and frame steps, and asserts on scene objects looked up by name. The facts cover
 * navigation and tabs, zoom limits and persistence, the news, social and credits lists, cycling
 * foreground pictures, the supporter tier picker and small effects. The last fact only resets the
 * Engine and checks the DOTween sprite extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using static Run;

public class ViewTests
{
    /// <summary>
    /// Keeps only active header buttons and reads each label from the Text on the button's second
    /// child, so hidden tabs drop out of the comparison.
    /// </summary>
    private static string[] Tabs() => Rows<Button>("HeaderButtons").Where(b => b.gameObject.activeSelf).Select(b => b.transform.GetChild(1).GetComponent<Text>().text).ToArray();

    [Fact]
    public void NavigationSwitchesBetweenHomeTheGameAndItsTabs()
    {
        using var run = new Run();
        run.Started();
        // Game entry 0 shows four tabs, and Tab(Clone)#3 is the Wiki tab, whose label carries a
        // link.
        Assert.Equal(0, LauncherModule.instance.gameEntryIndex);
        Assert.Equal(new[] { "News", "Builds", "Credits", "Wiki" }, Tabs());
        Assert.True(Shown("Tab(Clone)/Label/Link#3"));
        Assert.True(Shown("Tab(Clone)/Selected#0") && Shown("SelectionIndicator"));
        Assert.True(Get<Animator>("TopBar").GetBool("Show"));

        // Selecting Credits cross-fades the screens. The Until holds once Credits is fully opaque
        // and News fully transparent, and the selected tab can no longer be clicked.
        Assert.True(Click("Tab(Clone)#2"));
        Assert.True(Until(() => Get<CanvasGroup>("CreditsScreen").alpha == 1 && Get<CanvasGroup>("NewsScreen").alpha == 0));
        Assert.True(Shown("Tab(Clone)/Selected#2") && !Shown("Tab(Clone)/Selected#0"));
        Assert.False(Get<Button>("Tab(Clone)#2").interactable);

        // The Wiki tab opens an external page instead of a screen, so the selection marker stays
        // on Credits.
        Assert.True(Click("Tab(Clone)#3"));
        Assert.EndsWith("/wiki.html", Application.openedURLs.Last());
        Assert.True(Shown("Tab(Clone)/Selected#2"));

        // Going Home hides both the top bar and the selection indicator, and returning to Game
        // shows both again.
        Assert.True(Click("Home"));
        Assert.True(Until(() => Get<CanvasGroup>("HomeView").alpha == 1 && Get<CanvasGroup>("GameView").alpha == 0));
        Assert.False(Get<Animator>("TopBar").GetBool("Show"));
        Assert.False(Shown("SelectionIndicator"));

        Assert.True(Click("Game"));
        Assert.True(Until(() => Get<CanvasGroup>("GameView").alpha == 1));
        Assert.True(Get<Animator>("TopBar").GetBool("Show") && Shown("SelectionIndicator"));
    }

    [Fact]
    public void ZoomIsHeldInItsRangeSavedAndRestored()
    {
        using var run = new Run();
        run.Started();
        AspectRatio aspect = Get<AspectRatio>("Canvas");
        // Five ZoomIn clicks end at 1.3, so zoom is held at that upper bound.
        for (int i = 0; i < 5; i++) Click("ZoomIn");
        Assert.Equal(1.3f, aspect.zoom, 4);
        Assert.True(Click("ZoomOut"));
        Frames(0.1f);
        // The scaler's reference width is max(width × 1.8, 1980) times zoom. On a 1000-pixel
        // screen, 1800 loses to 1980, and 1980 × 1.2 gives 2376.
        Assert.Equal(Math.Max(Screen.width * 1.8f, 1980) * 1.2f, Get<CanvasScaler>("Canvas").referenceResolution.x, 2);

        // Starting again must restore the saved 1.2. Eight ZoomOut clicks then stop at the 0.7
        // floor.
        run.Started();
        Assert.Equal(1.2f, Get<AspectRatio>("Canvas").zoom, 4);
        for (int i = 0; i < 8; i++) Click("ZoomOut");
        Assert.Equal(0.7f, Get<AspectRatio>("Canvas").zoom, 4);
    }

    [Fact]
    public void NewsFeedsListNewestFirstExpandAndRefresh()
    {
        using var run = new Run();
        run.Started();
        Assert.True(Click("Home"));
        // Both the launcher and game feeds must reach three rows, and the launcher list runs
        // newest first.
        Assert.True(Until(() => Rows<NewsEntry>("NewsEntries").Length == 3 && Rows<NewsEntry>("GameNewsEntries").Length == 3));
        NewsEntry[] rows = Rows<NewsEntry>("NewsEntries");
        Assert.Equal(new[] { "New look", "Faster downloads", "Launcher opened" }, rows.Select(r => r.titleText.text));
        Assert.Equal("Public build", Rows<NewsEntry>("GameNewsEntries")[0].titleText.text);
        // Only the first and third rows show their hyperlink button.
        Assert.Equal(new[] { true, false, true }, rows.Select(r => r.hyperLink.gameObject.activeSelf));

        // Clicking a row toggles its height between 80 and 120, and clicking its link opens the
        // news page.
        Assert.True(Engine.Click(rows[0].gameObject));
        Assert.True(Until(() => rows[0].rectTransform.sizeDelta.y == 120));
        Assert.True(Engine.Click(rows[0].gameObject));
        Assert.True(Until(() => rows[0].rectTransform.sizeDelta.y == 80));
        Assert.True(Engine.Click(rows[0].hyperLink.gameObject));
        Assert.EndsWith("/news.html", Application.openedURLs.Last());

        // A refresh first fills the list with five loading placeholders, then replaces them with
        // the three entries.
        Assert.True(Click("NewsRefresh"));
        Frames(0.05f);
        Assert.Equal(5, Rows<LoadingEntry>("NewsEntries").Length);
        Assert.True(Until(() => Rows<NewsEntry>("NewsEntries").Length == 3 && Rows<LoadingEntry>("NewsEntries").Length == 0));

        // With the loading template removed, a queued refresh must still end with the three
        // entries.
        Get<NewsFeedModule>("News").loadingTemplate = null;
        Engine.Post(() => Click("NewsRefresh"));
        Frames(0.05f);
        Assert.True(Until(() => Rows<NewsEntry>("NewsEntries").Length == 3));
    }

    [Fact]
    public void SocialLinksShowTheirIconsAndOpenWithAnEvent()
    {
        using var run = new Run();
        run.Started();
        Assert.True(Click("Home"));
        // The first social entry has a 2-pixel-wide icon. Clicking it both sends an analytics
        // event keyed with its name and opens its page.
        Assert.True(Until(() => Rows<SocialMediaEntry>("SocialEntries").Length == 2));
        SocialMediaEntry chat = Rows<SocialMediaEntry>("SocialEntries")[0];
        Assert.Equal(2, chat.icon.sprite.texture.width);
        Assert.True(Engine.Click(chat.gameObject));
        Assert.Equal("[SOCIAL MEDIA] Chat", AnalyticsEvent.sent.Last().Key);
        Assert.EndsWith("/chat.html", Application.openedURLs.Last());
    }

    [Fact]
    public void ForegroundPicturesAreDownloadedOnceAndCycle()
    {
        using var run = new Run();
        run.Started();
        // Each view shows its own foreground text, and the first picture is 8 pixels wide.
        Assert.True(Until(() => Text("ForegroundHeader") == "Welcome back" && Text("GameForegroundHeader") == "The old kingdom"));
        Assert.Equal("Pick up where you left off.", Text("ForegroundDescription"));
        Sprite first = Get<Image>("ForegroundImage").sprite;
        Assert.Equal(8, first.texture.width);

        // The header cycles to the next picture and back, so the list wraps around.
        Assert.True(Until(() => Text("ForegroundHeader") == "Stay up to date"));
        Assert.True(Until(() => Text("ForegroundHeader") == "Welcome back"));
        // After zeroing lastUpdateTime and revisiting Home, the first entry's sprite must be kept.
        // Assert.Same checks the reference, so any replacement sprite fails even if it looks
        // identical.
        Get<ForegroundModule>("Foreground").lastUpdateTime = 0;
        Assert.True(Click("Home"));
        Frames(1);
        Assert.Same(first, Get<ForegroundModule>("Foreground").entries[0].sprite);
    }

    [Fact]
    public void CreditsGroupNamesUnderRolesInFirstSeenOrderThenPatrons()
    {
        using var run = new Run();
        run.Started();
        Assert.True(Click("Tab(Clone)#2"));
        // Each role heading is followed by its names, and roles appear in the order they are first
        // met. Patrons come last under their own heading.
        string[] expected = { "Programming", "Alex Stone", "Sam Reed", "Art", "Robin Vale", "Kim Hale", "Music", "Jo Marsh", "Patrons", "Ada Brook", "Lee Fern", "Mina Oak" };
        Assert.True(Until(() => Rows<Text>("CreditsEntries").Select(t => t.text).SequenceEqual(expected)));
    }

    [Fact]
    public void SupporterBannerTiersAndTheSubscribedRank()
    {
        using var run = new Run();
        run.Started();
        // While signed out, the banner shows instead of the subscribed badge. It opens the picker
        // with three tiers and Subscribe as the action.
        Assert.True(Shown("Banner") && !Shown("Subscribed"));
        Assert.True(Click("Banner"));
        Assert.True(Get<Animator>("TierPicker").GetBool("Show"));
        Assert.True(Until(() => Rows<RankEntry>("TierEntries").Length == 3 && Text("TierHeader").StartsWith("Supporter")));
        Assert.Equal("Subscribe", Text("TierConfirmText"));

        RankEntry[] tiers = Rows<RankEntry>("TierEntries");
        // Hovering a tier rewrites the header with its name, price and period in rich-text size
        // tags and swaps in its description. Only that tier's hovering flag is set, and confirming
        // opens the page for the tier's index.
        Assert.True(Engine.Hover(tiers[2].gameObject));
        Assert.True(Until(() => Text("TierHeader") == "Legend\n<size=60>$50</size><size=50> per month</size>"));
        Assert.True(Until(() => Text("TierDescription") == "Everything above plus a say in new features."));
        Frames(0.1f);
        Assert.True(tiers[2].animator.GetBool("hovering") && !tiers[0].animator.GetBool("hovering"));
        Assert.True(Click("TierConfirm"));
        Assert.EndsWith("/tier-2.html", Application.openedURLs.Last());
        Assert.True(Click("TierClose"));
        Assert.False(Get<Animator>("TierPicker").GetBool("Show"));

        // Once signed in at rank 1, Champion, the badge replaces the banner and uses that rank's
        // sprite.
        SignIn();
        Assert.True(!Shown("Banner") && Shown("Subscribed"));
        Assert.Equal("Champion", Text("SubscribedText"));
        Assert.Same(LauncherManager.instance.ranksData[1].sprite, Get<Image>("SubscribedIcon").sprite);
        Assert.True(Click("Subscribed"));
        Assert.True(Get<Animator>("TierPicker").GetBool("Show"));
        Assert.True(Until(() => Text("TierHeader").StartsWith("Champion")));
        // The current tier cannot be confirmed. Hovering a higher tier reads Upgrade and a lower
        // one Downgrade, and confirming then opens tier 0's page.
        Assert.Equal("Current", Text("TierConfirmText"));
        Assert.False(Get<Button>("TierConfirm").interactable);
        Engine.Hover(tiers[2].gameObject);
        Assert.Equal("Upgrade", Text("TierConfirmText"));
        Engine.Hover(tiers[0].gameObject);
        Assert.Equal("Downgrade", Text("TierConfirmText"));
        Assert.True(Click("TierConfirm"));
        Assert.EndsWith("/tier-0.html", Application.openedURLs.Last());
    }

    [Fact]
    public void SmallBehavioursSoundsDotsRowsAndBackground()
    {
        using var run = new Run();
        run.Start();
        var dots = new HashSet<string>();
        // Add returns false for a repeated text. The condition therefore holds only when a fourth
        // distinct loading text appears, which proves the dots animate.
        Assert.True(Until(() => dots.Add(Text("Loading")) && dots.Count == 4));
        run.Started();

        List<AudioClip> played = Get<AudioSource>("AudioManager").played;
        played.Clear();
        Assert.True(Engine.Hover(Find("Home")));
        Assert.True(Click("Home"));
        // Hovering and then clicking Home plays the hover clip before the click clip.
        Assert.Equal(new[] { "hover", "click" }, played.Select(c => c.name));

        Assert.True(Click("NewsRefresh"));
        Frames(0.05f);
        // Successive loading placeholders run their Loading animation 0.5 seconds apart.
        float[] times = Rows<LoadingEntry>("NewsEntries").Select(r => r.animation["Loading"].time).ToArray();
        Assert.Equal(0.5f, times[0] - times[1], 3);

        // The background scrolls its UV rect, and in this run the reference width carries no zoom
        // factor.
        Assert.True(Get<RawImage>("Background").uvRect.x > 0);
        Assert.Equal(Math.Max(Screen.width * 1.8f, 1980), Get<CanvasScaler>("Canvas").referenceResolution.x, 2);
    }

    [Fact]
    public void SpriteTweensReachTheirEndValues()
    {
        Engine.Reset();
        SpriteRenderer sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        var red = new Color(1, 0, 0, 1);
        sprite.DOColor(red, 0.5f);
        Assert.True(Until(() => sprite.color.Equals(red)));
        // Fade changes only alpha, so red stays at 1.
        sprite.DOFade(0.25f, 0.5f);
        Assert.True(Until(() => sprite.color.a == 0.25f && sprite.color.r == 1));

        var gradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(new Color(0, 0, 1, 1), 0.5f), new GradientColorKey(new Color(0, 1, 0, 1), 1) } };
        // A gradient tween is a Sequence of the given total length, ending on the last key, pure
        // green.
        Sequence sequence = sprite.DOGradientColor(gradient, 1);
        Assert.Equal(1, sequence.Duration(false), 3);
        Assert.True(Until(() => sprite.color.Equals(new Color(0, 1, 0, 1))));

        sprite.color = new Color(0, 0, 0, 1);
        // Two blendable tweens from black add their offsets, 0.5 red plus 0.5 green, giving (0.5,
        // 0.5, 0, 1). Comparing ToString output ignores float differences below the printed
        // precision.
        sprite.DOBlendableColor(new Color(0.5f, 0, 0, 1), 0.5f);
        sprite.DOBlendableColor(new Color(0, 0.5f, 0, 1), 0.5f);
        Frames(1);
        Assert.Equal(new Color(0.5f, 0.5f, 0, 1).ToString(), sprite.color.ToString());
    }
}
