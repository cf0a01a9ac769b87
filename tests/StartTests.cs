using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using static Run;

public class StartTests
{
    [Fact]
    public void StartLoadsConfigPoliciesAndRanksThenShowsTheMainView()
    {
        using var run = new Run();
        // Start without waiting: the splash is opaque and the main view takes no clicks until
        // loading ends.
        run.Start();
        Assert.Equal(1, Get<CanvasGroup>("Splash").alpha);
        Assert.False(Get<CanvasGroup>("Main").blocksRaycasts);
        run.Started();

        Assert.True(Until(() => Get<CanvasGroup>("Splash").alpha == 0));
        Assert.EndsWith("/News.json", LauncherManager.instance.configData.NewsURL);
        Assert.Equal(new[] { "Supporter", "Champion", "Legend" }, LauncherManager.instance.ranksData.Select(r => r.Title));
        // Each rank sprite is built from its downloaded image, which is 2 pixels wide in the
        // served data.
        Assert.All(LauncherManager.instance.ranksData, r => Assert.Equal(2, r.sprite.texture.width));
        // The last policy entry is the current version.
        Assert.Equal("2", LauncherManager.instance.policiesData.Last().Version);
        Assert.Equal("Version 1.0.0", Text("Version"));
        Assert.Contains(AnalyticsEvent.sent, e => e.Key == "[Started Launcher] [1.0.0]");
    }

    [Fact]
    public void ConfigComesFromTheBackEndElseItsCacheElseTheDefault()
    {
        using var run = new Run();
        run.Edit("Config.json", "/wiki.html", "/wiki-fetched.html");
        run.Started();
        Assert.EndsWith("/wiki-fetched.html", LauncherManager.instance.configData.LoKWikiURL);

        // A response that is not JSON is rejected, and the config is taken from Config.cache.
        File.WriteAllText(Path.Combine(run.Data, "Config.json"), "<html>Down for maintenance</html>");
        run.Started();
        Assert.EndsWith("/wiki-fetched.html", LauncherManager.instance.configData.LoKWikiURL);

        // With the file missing on the server, the cache is still used.
        File.Delete(Path.Combine(run.Data, "Config.json"));
        run.Started();
        Assert.EndsWith("/wiki-fetched.html", LauncherManager.instance.configData.LoKWikiURL);

        // Only when the cache is gone too does the built-in default apply.
        File.Delete(Path.Combine(Application.persistentDataPath, "Config.cache"));
        run.Started();
        Assert.EndsWith("/wiki.html", LauncherManager.instance.configData.LoKWikiURL);
    }

    [Fact]
    public void StalledLoadingTimesOutToTheMainView()
    {
        using var run = new Run(serverUp: false);
        run.Start();
        // The timeout popup must not appear within 12 seconds but must appear later, after which
        // the main view is shown and takes clicks.
        Frames(12);
        Assert.False(PopupShows("Timedout"));
        Assert.True(Until(() => PopupShows("Timedout") && Get<CanvasGroup>("Main").alpha == 1));
        Assert.Equal("Timed out while launching...", Text("PopupDescription"));
        Assert.True(Get<CanvasGroup>("Main").blocksRaycasts);
    }

    [Fact]
    public void ANewerLauncherVersionRequiresAnUpdateAndListsComeFromCache()
    {
        using var run = new Run();
        run.Started();
        Assert.True(Until(() => Rows<NewsEntry>("GameNewsEntries").Length == 3));
        Assert.False(LauncherManager.instance.updateRequired);

        // Listing 1.1.0 after the running 1.0.0 sets updateRequired, and the popup offers no
        // cancel.
        run.Edit("LauncherVersions.json", "\"1.0.0\"}", "\"1.0.0\"}, {\"Version\": \"1.1.0\"}");
        run.Started();
        Assert.True(Until(() => PopupShows("Update Required") && LauncherManager.instance.updateRequired));
        Assert.False(Shown("PopupCancel"));
        Assert.True(Until(() => Rows<NewsEntry>("GameNewsEntries").Length == 3));

        // While an update is required, lists come from the cache, so the server-side change is not
        // picked up on refresh.
        run.Edit("LoKNews.json", "Public build", "Changed on the server");
        Assert.True(Click("GameNewsRefresh"));
        Frames(1);
        Assert.True(Until(() => Rows<NewsEntry>("GameNewsEntries").Length == 3));
        Assert.Equal("Public build", Rows<NewsEntry>("GameNewsEntries")[0].titleText.text);
    }

    [Fact]
    public void TermsShowForEachNewPolicyVersionUntilAccepted()
    {
        using var run = new Run();
        run.Started();
        Assert.Equal(1, Get<CanvasGroup>("Terms").alpha);
        Assert.StartsWith("By using", Text("TermsText"));
        Assert.True(Click("TermsReview"));
        Assert.EndsWith("/policy-2.html", Application.openedURLs.Last());
        Assert.True(Click("TermsAccept"));
        Assert.Equal(0, Get<CanvasGroup>("Terms").alpha);
        // Once the terms are accepted, Accept can no longer be clicked.
        Assert.False(Click("TermsAccept"));

        run.Started();
        Assert.Equal(0, Get<CanvasGroup>("Terms").alpha);

        // Adding version 3 makes the accepted version 2 outdated, so the terms show again with the
        // updated wording.
        run.Edit("Policies.json", "policy-2.html\"}", "policy-2.html\"}, {\"Version\": \"3\", \"URL\": \"{base}/policy-1.html\"}");
        run.Started();
        Frames(0.1f);
        Assert.Equal(1, Get<CanvasGroup>("Terms").alpha);
        Assert.StartsWith("The terms and conditions have been updated", Text("TermsText"));
    }

    [Fact]
    public void ListsCleanAQuotedBodyAndFallBackToTheirCache()
    {
        using var run = new Run();
        // The body is a JSON string holding escaped JSON; it must be unquoted and unescaped before
        // it is parsed.
        File.WriteAllText(Path.Combine(run.Data, "LoKNews.json"), "\"[{\\\"Title\\\": \\\"Quoted\\\", \\\"Description\\\": \\\"d\\\", \\\"Date\\\": \\\"x\\\", \\\"URL\\\": \\\"\\\"}]\"");
        run.Started();
        Assert.True(Until(() => Rows<NewsEntry>("GameNewsEntries").Length == 1));
        Assert.Equal("Quoted", Rows<NewsEntry>("GameNewsEntries")[0].titleText.text);

        // A missing file shows Connection Lost and keeps the rows already listed.
        File.Delete(Path.Combine(run.Data, "LoKNews.json"));
        Assert.True(Click("GameNewsRefresh"));
        Assert.True(Until(() => PopupShows("Connection Lost!")));
        Assert.True(Until(() => Rows<NewsEntry>("GameNewsEntries").Length == 1));
        Assert.Equal("Quoted", Rows<NewsEntry>("GameNewsEntries")[0].titleText.text);

        // A body that is not JSON is rejected as well, and the cached rows stay.
        File.WriteAllText(Path.Combine(run.Data, "LoKNews.json"), "Down for maintenance");
        Assert.True(Click("GameNewsRefresh"));
        Frames(0.05f);
        Assert.True(Until(() => Rows<NewsEntry>("GameNewsEntries").Length == 1));
        Assert.Equal("Quoted", Rows<NewsEntry>("GameNewsEntries")[0].titleText.text);
    }
}
