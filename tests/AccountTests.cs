using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Run;

public class AccountTests
{
    [Fact]
    public void SignInThroughTheBrowserShowsTheAccountAndWelcome()
    {
        using var run = new Run();
        run.Started();
        Assert.True(Shown("NotLoggedIn") && !Shown("LoggedIn"));
        Assert.True(Click("Login"));
        string page = Application.openedURLs.Last();
        Assert.Contains("/patreon?sessionToken=", page);
        // Sign-in completes only after the opened page is fetched, so the view still shows signed
        // out after 2.5 seconds of frames.
        Frames(2.5f);
        Assert.True(Shown("NotLoggedIn"));

        // Fetching the opened page plays the part of the user finishing sign-in in the browser.
        using (var browser = new HttpClient()) browser.GetStringAsync(page).Wait();
        Assert.True(Until(() => Shown("LoggedIn") && Text("User") == "Sample Patron"));
        Assert.True(Until(() => Get<Image>("UserIcon").sprite != null && Get<Image>("UserIcon").color.a == 1));
        Assert.True(Until(() => Get<ParticleSystem>("Confetti").isPlaying));
        Assert.Equal("Sample Patron", Text("WelcomeName"));
        Assert.Contains("Champion", Text("Thanks"));
    }

    [Fact]
    public void LoginWithoutASignInAddressSaysItCannotConnect()
    {
        using var run = new Run();
        // With the sign-in address blanked in the served config, Login fails before any URL is
        // opened.
        run.Edit("Config.json", "{base}/patreon", "");
        run.Started();
        Assert.True(Click("Login"));
        Assert.True(PopupShows("Could not connect to our servers..."));
        Assert.Empty(Application.openedURLs);
    }

    [Fact]
    public void RememberedSessionSignsInAtStartHideMeAndLogout()
    {
        using var run = new Run(serverUp: false);
        // The server starts with expired tokens, so the session must be refreshed; the stored
        // access token afterwards is access-2.
        run.StartServer(expiredTokens: true);
        File.Delete(Path.Combine(run.Data, "Profile.png"));
        run.Started();
        SignIn();
        // Profile.png was deleted, so the icon stays fully transparent.
        Assert.Equal(0, Get<Image>("UserIcon").color.a);
        Assert.True(Click("AccountMenu"));
        Assert.True(Click("RememberMe"));
        Assert.True(Click("HideMe"));
        Assert.Equal("*************", Text("User"));

        // With RememberMe on, a restart restores the session and the HideMe mask without signing
        // in again.
        run.Started();
        Assert.True(Shown("LoggedIn"));
        Assert.Equal("*************", Text("User"));
        Assert.Equal("access-2", AccountManager.instance.authCredentials.AccessToken);
        Assert.True(Get<Toggle>("RememberMe").isOn && Get<Toggle>("HideMeCheck").isOn);

        Assert.True(Click("AccountMenu"));
        Assert.True(Click("HideMe"));
        Assert.Equal("Sample Patron", Text("User"));
        Assert.True(Click("Logout"));
        Assert.True(Shown("NotLoggedIn") && !Shown("LoggedIn"));
        Assert.Null(AccountManager.instance.authCredentials);

        // After Logout nothing is remembered, so a restart stays signed out.
        run.Started();
        Assert.True(Shown("NotLoggedIn"));
    }
}
