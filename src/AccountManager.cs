using System;
using System.Threading.Tasks;
using UnityEngine;

//==============
//Account Manager: Signs in through the browser and restores remembered logins
//==============

public class AccountManager : MonoBehaviour
{
    public static AccountManager instance;

    public enum LoginType
    {
        None,
        Offline,
        Patreon
    }

    public LoginType loggedInUsing = LoginType.Offline;

    /// <summary>
    /// Null while signed out.
    /// </summary>
    [NonSerialized]
    public AuthCredentialsModel authCredentials;
    public Sprite profileSprite;

    public Action onSignIn;

    /// <summary>
    /// Token of the login waiting for approval in the browser; null when none is pending.
    /// </summary>
    private string pendingSessionToken;

    public bool rememberMe
    {
        get { return PlayerPrefs.GetInt("RememberMe", 0) == 1; }
        set { PlayerPrefs.SetInt("RememberMe", value ? 1 : 0); }
    }

    public bool hideMe
    {
        get { return PlayerPrefs.GetInt("HideMe", 0) == 1; }
        set { PlayerPrefs.SetInt("HideMe", value ? 1 : 0); }
    }

    void Awake()
    {
        instance = this;
    }

    public bool IsSubscribed()
    {
        return authCredentials != null && authCredentials.TitleIndex >= 0;
    }

    /// <summary>
    /// Opens the sign-in page and polls every 2 seconds until it is approved. Starting another
    /// login replaces the pending one.
    /// </summary>
    public async void Login(LoginType type, string url, AccountModule module)
    {
        string sessionToken = Guid.NewGuid().ToString("N");
        pendingSessionToken = sessionToken;

        Debug.Log("[Account Manager] Waiting for the login to be approved");
        Application.OpenURL(url + "?sessionToken=" + sessionToken);

        while (pendingSessionToken == sessionToken)
        {
            await Task.Delay(2000);
            if (pendingSessionToken != sessionToken) return;

            AuthCredentialsModel credentials = await Https.CheckLoginStatus(type, sessionToken);
            if (credentials != null && pendingSessionToken == sessionToken)
            {
                pendingSessionToken = null;
                SignIn(type, credentials, sessionToken, module);
            }
        }
    }

    public void CancelLoggingIn(bool expired)
    {
        if (pendingSessionToken == null) return;

        pendingSessionToken = null;
        Debug.Log(expired ? "[Account Manager] The login request expired" : "[Account Manager] Cancelled logging in");
    }

    /// <summary>
    /// Restores the remembered login, refreshing its access token when expired. Stays offline
    /// when there is nothing to restore or it fails.
    /// </summary>
    public async Task LoadAuthentication()
    {
        string sessionToken = PlayerPrefs.GetString("SessionToken", "");
        if (!rememberMe || string.IsNullOrEmpty(sessionToken))
        {
            Debug.Log("[Account Manager] No remembered login, staying offline");
            return;
        }

        AuthCredentialsModel credentials = await Https.CheckLoginStatus(LoginType.Patreon, sessionToken);
        if (credentials != null && credentials.Expiration <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
        {
            credentials = await Https.RefreshAccessToken(LoginType.Patreon, credentials.AccessToken, credentials.RefreshToken, credentials.Expiration);
        }

        if (credentials == null)
        {
            Debug.Log("[Account Manager] Could not restore the login, staying offline");
            return;
        }

        SignIn(LoginType.Patreon, credentials, sessionToken, AccountModule.instance);
    }

    /// <summary>
    /// The session token is saved even with remember me off, so turning it on later still
    /// restores this login.
    /// </summary>
    private void SignIn(LoginType type, AuthCredentialsModel credentials, string sessionToken, AccountModule module)
    {
        authCredentials = credentials;
        loggedInUsing = type;
        PlayerPrefs.SetString("SessionToken", sessionToken);

        Debug.Log("[Account Manager] Signed in using " + type);
        onSignIn?.Invoke();
        module.Refresh();
    }

    public void Logout()
    {
        loggedInUsing = LoginType.Offline;
        authCredentials = null;
        PlayerPrefs.DeleteKey("SessionToken");

        if (profileSprite != null)
            Destroy(profileSprite.texture);
        profileSprite = null;

        Debug.Log("[Account Manager] Logged out");
    }
}
