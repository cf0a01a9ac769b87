/*
 * Supplies social media links for an entry list, taken from inspector-set entries when there are
 * any and otherwise fetched once over HTTPS from the config's URL. Each entry is shown as a fading
 * icon.
 */
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class SocialMediaModule : EntriesModule<SocialMedia.Entry>
{
    public SocialMedia.Entry[] entries;

    private string GetURL()
    {
        return LauncherManager.instance.configData.SocialMediaURL;
    }

    internal override async Task<SocialMedia.Entry[]> GetData()
    {
        // A non-empty array is returned as is, so inspector entries or an earlier fetch skip the
        // request; an empty result is fetched again next time.
        if (entries.Length > 0)
        {
            return entries;
        }
        
        entries = await Https.GetSocialMedia(GetURL());
        return entries;
    }

    /// <summary>
    /// The parameter shadows the entries field, so this spawns whatever it is given.
    /// </summary>
    internal override void SpawnEntries(SocialMedia.Entry[] entries)
    {
        ClearEntries();

        for (int i = 0; i < entries.Length; i++)
        {
            var socialMediaEntryGo = Instantiate(entryTemplate.gameObject, entryHolder);
            var canvasGroup = socialMediaEntryGo.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, .15f);

            var rectTransform = socialMediaEntryGo.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(0, 80);
            rectTransform.ForceUpdateRectTransforms();

            var socialMediaEntry = socialMediaEntryGo.GetComponent<SocialMediaEntry>();
            socialMediaEntry.entry = entries[i];
            // The icon is set directly from the entry's sprite.
            socialMediaEntry.icon.sprite = entries[i].sprite;

            // Moving each new entry to the top reverses the display order relative to the array.
            socialMediaEntryGo.transform.SetAsFirstSibling();
        }
    }
}
