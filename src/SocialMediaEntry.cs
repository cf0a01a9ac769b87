/*
 * Logs a custom analytics event named after the entry, then opens its URL.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class SocialMediaEntry : EntryModule
{
    public Image icon;
    public SocialMedia.Entry entry;
    public void Click()
    {
        AnalyticsEvent.Custom("[SOCIAL MEDIA] " + entry.Name);
        Application.OpenURL(entry.URL);
    }
}
