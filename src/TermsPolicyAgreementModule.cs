/*
 * Shows the terms and privacy agreement overlay, with text that depends on whether a policy
 * version was ever accepted. Accepting hides the overlay and saves the newest policy version.
 * Review opens the newest policy's URL.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TermsPolicyAgreementModule : MonoBehaviour
{
    public static TermsPolicyAgreementModule instance;

    public CanvasGroup canvasGroup;
    public Text text;

    private void Awake()
    {
        instance = this;
        // Starts hidden; another caller must call Show to display it.
        Hide();
    }

    void Start()
    {
    }

    void Update()
    {
        // Re-evaluated every frame: a saved version means an earlier acceptance, so the text asks
        // for a review of updated terms; without one it asks for a first acceptance.
        var hasPref = PlayerPrefs.HasKey("Policies_Ver");
        if (hasPref)
        {
            text.text = "The terms and conditions have been updated, please review and accept.";
        }
        else
        {
            text.text = "By using The Tribe Launcher you are accepting the privacy policy and terms of conditions. Press Accept to confirm.";
        }
    }

    public void Hide()
    {
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    public void Show()
    {
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Review()
    {
        // Last() is the newest policy entry; Last throws if policiesData is empty.
        Application.OpenURL(LauncherManager.instance.policiesData.Last().URL);
    }

    public void Accept()
    {
        Hide();

        // Stores the accepted version string, which the Update check treats as a prior acceptance.
        PlayerPrefs.SetString("Policies_Ver", LauncherManager.instance.policiesData.Last().Version);
    }
}
