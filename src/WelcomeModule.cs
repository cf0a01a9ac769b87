/*
 * Plays a welcome animation once the application has focus, greeting first-time users of the
 * current version differently from returning ones. It fills the texts from the signed-in account
 * and picks the patron clip when the account has a title.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class WelcomeModule : MonoBehaviour
{
    public static WelcomeModule instance;

    public Animation animation;

    public Text welcomeText;
    public Text nameText;

    [Header("Patreon Objects")]
    public Text thanksText;

    public ParticleSystem confettiParticles;

    /// <summary>
    /// Tracks application focus so the welcome waits until the window is in front.
    /// </summary>
    private bool focused;

    [Header("Animations")]
    public AnimationClip regularAnimation;

    public AnimationClip patronAnimation;

    private void Awake()
    {
        instance = this;
        focused = true;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    private void OnApplicationFocus(bool focus)
    {
        focused = focus;
    }

    public async void OpenWelcome()
    {
        // Polls every millisecond while unfocused, then waits a further 500 ms before showing
        // anything.
        while (!focused)
        {
            await Task.Delay(1);
        }

        await Task.Delay(500);

        // The key is the application version, so the first greeting shows again after each version
        // change.
        if (!PlayerPrefs.HasKey(Application.version))
        {
            welcomeText.text = "Welcome to The Tribe, ";
            PlayerPrefs.SetInt(Application.version, 1);
        }
        else
        {
            welcomeText.text = "Welcome back, ";
        }

        var title = AccountManager.instance.authCredentials.Title;
        var patreonName = AccountManager.instance.authCredentials.Fullname;
        var userName = "";

        nameText.text = patreonName;
        // The title appears in bold at size 90 under "Thank You"; userName is empty here, so no
        // third line is added.
        thanksText.text = "Thank You\n<b><size=90>" + title + "</size></b>" + (string.IsNullOrEmpty(userName) ? "" : "\n" + userName);

        // An empty title selects the regular animation; any title selects the patron one.
        if (AccountManager.instance.authCredentials.Title == "")
        {
            animation.clip = regularAnimation;
        }
        else
        {
            animation.clip = patronAnimation;
        }

        animation.Play();
    }

    public void LaunchConfetti()
    {
        confettiParticles.Play();
    }
}
