using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using static Run;

public class BuildTests
{
    [Fact]
    public void BuildsListNewestFirstOneOpenAtATimeAndLockedBelowTheirRank()
    {
        using var run = new Run();
        run.Started();
        BuildEntry[] rows = Builds();
        // Rows are newest first; 0.2.0 needs Champion rank, so only that row shows the exclusive
        // icon and hides its view-post button.
        Assert.Equal(new[] { "0.3.0 - Open build", "0.2.0 - Early access", "0.1.0 - First steps" }, rows.Select(r => r.titleText.text));
        Assert.Equal(new[] { "Public", "Champion +", "Public" }, rows.Select(r => r.rankText.text));
        Assert.Equal(new[] { false, true, false }, rows.Select(r => r.exclusiveIcon.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, true }, rows.Select(r => r.viewPostButton.gameObject.activeSelf));
        Assert.StartsWith("<i>Requires Champion or higher</i>", rows[1].changelogText.text);
        Assert.EndsWith("Combat rework.", rows[1].changelogText.text);
        // The newest build opens by itself once the list has loaded.
        Assert.True(Until(() => rows[0].opened));

        // Opening one row closes the others, and the choice is saved under LoK_LastActiveBuild.
        Assert.True(Engine.Click(rows[1].gameObject));
        Frames(0.1f);
        Assert.Equal(new[] { false, true, false }, rows.Select(r => r.opened));
        Assert.Equal("0.2.0", PlayerPrefs.GetString("LoK_LastActiveBuild"));
        Assert.Equal("Locked for Champions", Text("InteractText"));
        // Interact is blocked while the selected build is above the user's rank, so Click returns
        // false.
        Assert.False(Click("Interact"));

        SignIn();
        // Signing in as a Champion unlocks 0.2.0 without selecting it again.
        Assert.True(Until(() => Text("InteractText") == "Download 0.2.0"));
        Assert.True(Engine.Click(rows[0].viewPostButton.gameObject));
        Assert.EndsWith("/wiki.html", Application.openedURLs.Last());

        // The served builds list is removed and its cache blanked before the restart.
        File.Delete(Path.Combine(run.Data, "Builds.json"));
        Https.SaveToCache(LauncherManager.instance.configData.LoKBuildsURL, "");
        run.Started();
        Assert.True(Click("Tab(Clone)#1"));
        Assert.True(Until(() => Text("InteractText") == "Locked for Patrons"));
    }

    [Fact]
    public void DownloadShowsProgressThenInstalls()
    {
        using var run = new Run();
        run.Started();
        Builds();
        Assert.True(Click("Interact"));
        // While the download runs, the button text carries a bracketed progress figure.
        Assert.True(Until(() => Text("InteractText").StartsWith("Downloading 0.3.0 (")));
        Assert.True(Until(() => Shown("BuildEntry(Clone)/Downloading#0")));
        Assert.True(Until(() => Text("InteractText") == "Play (0.3.0)"));
        string game = Path.Combine(BuildsManager.gameDir, "LoK", "0.3.0");
        Assert.True(File.Exists(Path.Combine(game, "LoK-Rebirth.exe")));
        // The archive is deleted after extraction, and only the extracted files remain.
        Assert.False(File.Exists(Path.Combine(game, "LoK_0.3.0.zip")));
        Assert.True(Until(() => Text("BuildEntry(Clone)/Status/StatusText#0") == "Installed"));
        // The downloaded event is sent only after the install succeeds.
        Assert.Contains(AnalyticsEvent.sent, e => e.Key == "[DOWNLOADED] LoK-0.3.0");
    }

    [Fact]
    public void DownloadCanBeCancelledAndFailsForABuildTheBackEndLacks()
    {
        using var run = new Run();
        run.Started();
        BuildEntry[] rows = Builds();
        Assert.True(Click("Interact"));
        // While downloading, the row action reads Cancel; cancelling empties activeDownloads and
        // restores the Download label.
        Assert.True(Until(() => Text("BuildEntry(Clone)/BuildAction/BuildActionText#0") == "Cancel"));
        Assert.True(Click("BuildEntry(Clone)/BuildAction#0"));
        Assert.True(Until(() => BuildsManager.activeDownloads.Count == 0 && Text("InteractText") == "Download 0.3.0"));
        Assert.False(Directory.Exists(Path.Combine(BuildsManager.gameDir, "LoK", "0.3.0", "LoK-Rebirth.exe")));

        // The back end has no archive for 0.1.0, so its download fails with a popup and the button
        // reverts.
        Assert.True(Engine.Click(rows[2].gameObject));
        Assert.True(Until(() => Text("InteractText") == "Download 0.1.0"));
        Assert.True(Click("Interact"));
        Assert.True(Until(() => PopupShows("Could not download")));
        Assert.True(Until(() => Text("InteractText") == "Download 0.1.0"));

        string game = Path.Combine(BuildsManager.gameDir, "LoK", "0.3.0");
        // A directory occupying data.pak makes the install fail; the version folder is then
        // removed and no downloaded event is sent.
        Directory.CreateDirectory(Path.Combine(game, "data.pak"));
        Assert.True(Engine.Click(rows[0].gameObject));
        Assert.True(Until(() => Text("InteractText") == "Download 0.3.0"));
        Assert.True(Click("Interact"));
        Assert.True(Until(() => PopupShows("Could not install") && Text("InteractText") == "Download 0.3.0"));
        Assert.False(Directory.Exists(game));
        Assert.DoesNotContain(AnalyticsEvent.sent, e => e.Key == "[DOWNLOADED] LoK-0.3.0");
    }

    [Fact]
    public void PlayRunsTheGameWithTheLauncherMuted()
    {
        using var run = new Run();
        run.Started();
        Install();
        // The restart after Install makes the row load as installed.
        run.Started();
        Builds("Play");
        Assert.True(Click("Interact"));
        // Launcher audio is muted while the game runs and is set back to 1 when the session ends;
        // the last event carries sessionTime.
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Until(() => AnalyticsEvent.sent.Any(e => e.Key == "[END SESSION] LoK-0.3.0")));
        Assert.Equal(1, AudioListener.volume);
        Assert.Contains(AnalyticsEvent.sent, e => e.Key == "[START SESSION] LoK-0.3.0");
        Assert.True(AnalyticsEvent.sent.Last().Value.ContainsKey("sessionTime"));
    }

    [Fact]
    public void UninstallAsksFirstThenRemovesTheFiles()
    {
        using var run = new Run();
        run.Started();
        string game = Install();
        run.Started();
        Builds("Play");
        Assert.True(Until(() => Text("BuildEntry(Clone)/BuildAction/BuildActionText#0") == "Uninstall"));
        Assert.True(Click("BuildEntry(Clone)/BuildAction#0"));
        Assert.True(PopupShows("Are you sure?"));
        // Cancelling in the confirmation popup must leave the files untouched.
        Assert.True(Click("PopupCancel"));
        Frames(0.5f);
        Assert.True(File.Exists(game));

        Assert.True(Click("BuildEntry(Clone)/BuildAction#0"));
        Assert.True(Click("PopupConfirm"));
        Assert.True(Until(() => !File.Exists(game) && Text("InteractText") == "Download 0.3.0"));
        // Uninstall removes the whole version folder, not only the executable.
        Assert.False(Directory.Exists(Path.GetDirectoryName(game)));
    }

    [Fact]
    public void InstallFolderIsShownChangedWithItsBuildsAndOpened()
    {
        using var run = new Run();
        run.Started();
        string game = Install();
        Assert.True(Click("DirectoryHover"));
        string folder = BuildsManager.GetGameDirectory("LoK");
        // Long paths show their first 30 and last 30 characters joined by "...", so a 70-character
        // path is shown as 63 characters.
        Assert.Equal(folder.Substring(0, 30) + "..." + folder.Substring(folder.Length - 30), Text("Directory"));
        Assert.True(Click("ChangeHover"));
        Assert.Equal("Change Directory", Text("Directory"));

        // The folder picker reads its answer from standard input; an empty line picks nothing, so
        // nothing moves and GameDirectory stays empty.
        System.Console.SetIn(new StringReader("\n"));
        Assert.True(Click("ChangeDirectory"));
        Frames(0.2f);
        Assert.True(File.Exists(game));
        Assert.Equal("", FileHelper.LoadDataFile("GameDirectory"));

        string moved = Path.Combine(run.folder, "elsewhere");
        System.Console.SetIn(new StringReader(moved + "\n"));
        Assert.True(Click("ChangeDirectory"));
        // Changing the directory moves the installed builds, so wait until ensuringMoving clears.
        Assert.True(Until(() => !BuildsManager.ensuringMoving && Text("InteractText") == "Play (0.3.0)"));
        Assert.True(File.Exists(Path.Combine(moved, "LoK", "0.3.0", "LoK-Rebirth.exe")));
        Assert.False(File.Exists(game));
        Assert.True(Click("OpenDirectory"));
        Assert.Equal(moved, OpenInFileBrowser.lastOpened);
    }
}
