/*
 * Builds the credits list. GetData downloads a newline-separated patrons string and then the
 * credit entries. SpawnEntries groups the names by role, adds the patrons under a Patrons role,
 * and instantiates a heading for each role followed by one row per name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Analytics;

public class CreditsModule : EntriesModule<Credits.Entry>
{
    public CreditsType creditsType;
    public EntryModule creditsRoleEntry;
    public string patrons;

    string GetURL()
    {
        string url = "";
        switch (creditsType)
        {
            case CreditsType.LoK:
                url = LauncherManager.instance.configData.LoKCreditsURL;
                break;
        }
        return url;
    }

    /// <summary>
    /// The patrons string is kept in a field because SpawnEntries reads it later, separately from
    /// the returned array.
    /// </summary>
    internal async override Task<Credits.Entry[]> GetData()
    {
        patrons = await Https.GetStringWebRequest(LauncherManager.instance.configData.LoKPatronsURL, true);
        return await Https.GetCredits(GetURL());
    }

    internal override void SpawnEntries(Credits.Entry[] creditsEntries)
    {
        // Roles keep the order in which they first appear: (Art, A), (Code, B), (Art, C) give Art
        // with A and C, then Code with B.
        Dictionary<string, List<string>> credits = new Dictionary<string, List<string>>();
        for (int i = 0; i < creditsEntries.Length; i++)
        {
            if (!credits.ContainsKey(creditsEntries[i].Role))
            {
                credits.Add(creditsEntries[i].Role, new List<string>());
            }
            credits[creditsEntries[i].Role].Add(creditsEntries[i].Name);
        }

        if (patrons != "")
        {
            // Patrons come last, one name per line of the downloaded text; an empty string skips
            // the group.
            credits.Add("Patrons", patrons.Split('\n').ToList());
        }

        for (int i = 0; i < credits.Count; i++)
        {
            GameObject rolename = Instantiate(creditsRoleEntry.gameObject, entryHolder);

            CanvasGroup cg = rolename.GetComponent<CanvasGroup>();
            cg.alpha = 0;
            cg.DOFade(1, 0.15f);

            RectTransform rt = rolename.GetComponent<RectTransform>();
            // Role headings are 80 high and name rows 35, and both fade in over 0.15 s.
            rt.sizeDelta = new Vector2(0, 80);
            rt.ForceUpdateRectTransforms();
            rolename.GetComponent<Text>().text = credits.ElementAt(i).Key;

            List<string> names = credits.ElementAt(i).Value;
            for (int t = 0; t < names.Count; t++)
            {
                GameObject nameEntry = Instantiate(entryTemplate.gameObject, entryHolder);

                CanvasGroup cg2 = nameEntry.GetComponent<CanvasGroup>();
                cg2.alpha = 0;
                cg2.DOFade(1, 0.15f);

                RectTransform rt2 = nameEntry.GetComponent<RectTransform>();
                rt2.sizeDelta = new Vector2(0, 35);
                rt2.ForceUpdateRectTransforms();

                nameEntry.GetComponent<Text>().text = names[t];
            }
        }
    }

    public enum CreditsType
    {
        LoK
    }
}
