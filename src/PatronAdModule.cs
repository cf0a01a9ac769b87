/*
 * Shows the subscription tiers from the launcher's rank data as selectable entries, with a header,
 * a description and a confirm button that follow the chosen tier. Open displays the user's current
 * tier, or tier 0, through Display. Display fades the texts over to the new tier and labels the
 * confirm button by comparing that tier with the account's TitleIndex. Confirm opens the tier's
 * URL and logs an analytics screen visit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class PatronAdModule : EntriesModule<Ranks.Entry>
{
    public static PatronAdModule instance;

    public List<RankEntry> rankEntries = new List<RankEntry>();
    /// <summary>
    /// Index into ranksData of the tier on display; -1 until Display first runs.
    /// </summary>
    public int activeRankIndex = -1;

    public Text headerText;
    public CanvasGroup headerCanvasGroup;
    public Text descriptionText;
    public Text confirmButtonText;

    public Action<int> Callback;

    public Animator animator;

    private void Awake()
    {
        instance = this;
    }

    public void Open()
    {
        animator.SetBool("Show", true);

        // A signed-in subscriber starts on their own tier; everyone else starts on tier 0.
        if (AccountManager.instance.loggedInUsing != AccountManager.LoginType.None && AccountManager.instance.IsSubscribed())
        {
            Display(AccountManager.instance.authCredentials.TitleIndex);
        }
        else
        {
            Display(0);
        }

        AnalyticsEvent.ScreenVisit(ScreenName.FeaturePromo);
    }

    public void Close()
    {
        animator.SetBool("Show", false);
    }

    public void Confirm()
    {
        AnalyticsEvent.ScreenVisit("Visiting Patreon Ad for: " + LauncherManager.instance.ranksData[activeRankIndex].Title);
        Application.OpenURL(LauncherManager.instance.ranksData[activeRankIndex].URL);
    }

    public void Display(int rankIndex)
    {
        // Re-displaying the same tier returns immediately, so the texts and button label keep
        // their earlier state.
        if (activeRankIndex == rankIndex)
        {
            return;
        }

        activeRankIndex = rankIndex;

        // Resets the description's parent to the origin, which returns a scrolled description to
        // its start.
        descriptionText.transform.parent.localPosition = Vector3.zero;

        for (var i = 0; i < rankEntries.Count; i++)
        {
            if (rankEntries[i].rank.RankIndex == rankIndex)
            {
                rankEntries[i].hovering = true;
            }
            else
            {
                rankEntries[i].hovering = false;
            }
        }

        // Fade canvas group 0 to 1
        headerCanvasGroup.DOFade(0, 0.08f).OnComplete(() =>
        {
            // The rich-text header puts the cost on a second line at size 60: a tier titled Gold
            // costing 5 reads "Gold", then "$5 per month".
            headerText.text = LauncherManager.instance.ranksData[activeRankIndex].Title + "\n<size=60>$" +
                              LauncherManager.instance.ranksData[activeRankIndex].Cost + "</size>" +
                              "<size=50> per month</size>";
            headerCanvasGroup.DOFade(1, 0.08f);
        });

        descriptionText.DOFade(0, 0.08f).OnComplete(() =>
        {
            descriptionText.text = LauncherManager.instance.ranksData[activeRankIndex].Description;
            descriptionText.DOFade(1, 0.08f);

            // The description is laid out again only after its text changes, so the containers
            // resize to the new length.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)descriptionText.transform);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)descriptionText.transform.parent);
        });

        // Non-subscribers always see "Subscribe", regardless of which tier is shown.
        if (!AccountManager.instance.IsSubscribed())
        {
            confirmButtonText.text = "Subscribe";
            return;
        }

        if (AccountManager.instance.loggedInUsing == AccountManager.LoginType.Patreon)
        {
            confirmButtonText.GetComponentInParent<Button>().interactable = true;
            // The label depends on the tier's position relative to the account's: with TitleIndex
            // 2, tier 3 shows Upgrade, tier 1 shows Downgrade, and tier 2 shows a disabled Current
            // button.
            if (activeRankIndex > AccountManager.instance.authCredentials.TitleIndex)
            {
                confirmButtonText.text = "Upgrade";
            }
            else if (activeRankIndex < AccountManager.instance.authCredentials.TitleIndex)
            {
                confirmButtonText.text = "Downgrade";
            }
            else if (activeRankIndex == AccountManager.instance.authCredentials.TitleIndex)
            {
                confirmButtonText.GetComponentInParent<Button>().interactable = false;
                confirmButtonText.text = "Current";
            }
        }
        else
        {
            // A subscriber who signed in some other way than Patreon has the panel closed rather
            // than offered a tier change.
            Close();
        }
    }

    /// <summary>
    /// Returns the rank data already loaded by LauncherManager; no request is made.
    /// </summary>
    internal override async Task<Ranks.Entry[]> GetData()
    {
        return LauncherManager.instance.ranksData;
    }

    internal override void SpawnEntries(Ranks.Entry[] ranks)
    {
        rankEntries.Clear();

        for (int i = 0; i < ranks.Length; i++)
        {
            // Tiers with no URL get no entry, so rankEntries indices can drift from ranksData
            // indices after a skipped tier; Display matches entries by their RankIndex.
            if (ranks[i].URL == "")
            {
                continue;
            }

            var rankEntryGo = Instantiate(entryTemplate.gameObject, entryHolder);
            var canvasGroup = rankEntryGo.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, .15f);

            var rectTransform = rankEntryGo.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(0, 35);
            rectTransform.ForceUpdateRectTransforms();

            var rankEntry = rankEntryGo.GetComponent<RankEntry>();
            // Each entry keeps its tier and a link back to this module.
            rankEntry.rank = ranks[i];
            rankEntry.adModule = this;
            rankEntries.Add(rankEntry);
        }
    }
}
