/*
 * Switches the launcher's account panel between its logged-out and logged-in views, based on the
 * login type stored in the AccountManager singleton. In the logged-in view, Refresh copies the
 * remember-me and hide-me flags into their toggles. A full refresh also downloads the profile
 * picture, builds a sprite from it, stores that sprite on AccountManager and shows the name. The
 * toggle handlers flip an AccountManager flag and then call Refresh(false), which keeps the
 * dropdown open and skips the picture download. They then clear the UI selection. Every Refresh
 * ends by asking LauncherModule to refresh its ad.
 */
using DG.Tweening;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//==============   
//Account Module: An account module to refresh the accounts details from saved logins in AccountManager.cs
// ALSO This handle active toggle state
//==============

public class AccountModule : NetworkedModule
{
    [Header("Not Logged In")]
    public Transform notLoggedIn;
    public Toggle rememberMeToggleNotLoggedIn;
    [Header("Logged In")]
    public Transform loggedIn;
    public Text userText;
    public Image userIcon;
    public Toggle rememberMeToggle;
    public Toggle hideMeToggle;
    public GameObject activeArea;
    public Image activeAreaCancelArea;

    private bool active;

    /// <summary>
    /// Singleton set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static AccountModule instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Refresh is not awaited here, so Start returns while the profile picture request is still
        // pending.
        Refresh(true);
    }

    public override async Task ProcessNetwork()
    {
        // Calls the base throttle only when it is due; the base then waits for the launcher config
        // and pushes the next update 400 seconds ahead.
        if (!NeedsUpdate()) return;
        await base.ProcessNetwork();
    }

    public async Task Refresh(bool disableActiveToggle = true, bool disableUserIcon = false)
    {
        if (disableActiveToggle)
        {
            ToggleActive(false);
        }

        if (AccountManager.instance.loggedInUsing == AccountManager.LoginType.Offline)
        {
            loggedIn.gameObject.SetActive(false);
            notLoggedIn.gameObject.SetActive(true);

            rememberMeToggleNotLoggedIn.isOn = AccountManager.instance.rememberMe;
        }
        else
        {
            loggedIn.gameObject.SetActive(true);
            notLoggedIn.gameObject.SetActive(false);

            rememberMeToggle.isOn = AccountManager.instance.rememberMe;
            hideMeToggle.isOn = AccountManager.instance.hideMe;

            if (disableActiveToggle)
            {
                // Destroys the texture behind the previous sprite before it is replaced, so
                // repeated full refreshes do not keep old textures alive.
                if (AccountManager.instance.profileSprite != null)
                    Destroy(AccountManager.instance.profileSprite.texture);

                // Makes the icon fully transparent while the picture downloads, so a stale sprite
                // is not shown meanwhile.
                userIcon.color = new Color(1f, 1f, 1f, 0f);
                Texture2D tex = await Https.GetImageWebRequest(AccountManager.instance.authCredentials.ProfilePic);
                if (tex == null)
                {
                    Debug.LogError("[Account Module] Could not get your profile picture!");
                    userIcon.sprite = null;
                }
                else
                {
                    // Reads every pixel and writes it back, then Apply(true) uploads the texture
                    // with mipmaps regenerated.
                    tex.SetPixels(tex.GetPixels(0, 0, tex.width, tex.height));
                    tex.Apply(true);

                    // The sprite covers the whole texture with a centred pivot and becomes the
                    // shared profile sprite.
                    AccountManager.instance.profileSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    userIcon.sprite = AccountManager.instance.profileSprite;
                }
            }

            string name = AccountManager.instance.authCredentials.Fullname;
            // Keeps at most 20 characters; for example, a 26-character name shows only its first
            // 20.
            name = name.Length <= 20 ? name : name.Substring(0, 20);
            if (AccountManager.instance.hideMe)
                userText.text = "*************";
            else
                userText.text = name;
            // The icon becomes opaque only if a sprite is set. After a failed download, the sprite
            // is null and the icon stays hidden.
            userIcon.color = new Color(1f, 1f, 1f, userIcon.sprite != null ? 1f : 0f);
        }

        LauncherModule.instance.RefreshPatreonAd();
    }

    public void LoginUsingPatreon()
    {
        string loginPatreonURL = LauncherManager.instance.configData.patreonURL;
        // Without a login URL in the config, a popup is shown instead; its callback only hides
        // that popup.
        if(string.IsNullOrEmpty(loginPatreonURL))
        {
            PopupModule.instance.Open(true, "Could not connect to our servers...", "Please try again later or contact us", "Continue", "Cancel", (x) =>
            {
                PopupModule.instance.animator.SetBool("Show", false);
            });

            return;
        }

        Debug.Log("[Account Module] Login Using Patreon");
        // Passes this module so that AccountManager can hand results back to it.
        AccountManager.instance.Login(AccountManager.LoginType.Patreon, loginPatreonURL, this);
    }

    public void ToggleActive(bool val)
    {
        active = val;
        // Opening fades the cancel area to 0.2 alpha over 0.2 seconds; closing fades it to 0 over
        // 0.3 seconds.
        if (val) activeAreaCancelArea.DOFade(0.2f, 0.2f);
        else activeAreaCancelArea.DOFade(0, 0.3f);

        activeArea.gameObject.SetActive(val);
    }

    public void ToggleRememberMe()
    {
        AccountManager.instance.rememberMe = !AccountManager.instance.rememberMe;
        // Passes false so the dropdown stays open and the profile picture is not downloaded again.
        Refresh(false);
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ToggleRememberMe(bool val)
    {
        AccountManager.instance.rememberMe = val;
        Refresh(false);
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ToggleHideMe()
    {
        AccountManager.instance.hideMe = !AccountManager.instance.hideMe;
        Refresh(false);
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void Logout()
    {
        AccountManager.instance.Logout();
        // Uses the defaults, which close the dropdown and reload the picture when the account is
        // still logged in after logout.
        Refresh();
        EventSystem.current.SetSelectedGameObject(null);
    }
}
