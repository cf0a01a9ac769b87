/*
 * Fetches news entries over HTTPS from a config URL picked by newsType and fills a list with
 * fading entry objects. GetData and SpawnEntries are the hooks that the EntriesModule base class
 * calls.
 */
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class NewsFeedModule : EntriesModule<News.Entry>
{
    public enum NewsType
    {
        Launcher,
        LoK
    }

    public NewsType newsType;

    /// <summary>
    /// Reads the URL from the loaded config, so it can only run after LauncherManager has its
    /// configData.
    /// </summary>
    private string GetURL()
    {
        string newsURL = "";
        switch (newsType)
        {
            case NewsType.Launcher:
                newsURL = LauncherManager.instance.configData.NewsURL;
                break;
            case NewsType.LoK:
                newsURL = LauncherManager.instance.configData.LoKNewsURL;
                break;
        }

        return newsURL;
    }

    internal override async Task<News.Entry[]> GetData()
    {
        return await Https.GetNews(GetURL());
    }

    internal override void SpawnEntries(News.Entry[] newsEntries)
    {
        // Old entries are cleared first, so each refresh replaces the list instead of appending to
        // it.
        ClearEntries();

        for (int i = 0; i < newsEntries.Length; i++)
        {
            var newsEntryGo = Instantiate(entryTemplate.gameObject, entryHolder);
            var canvasGroup = newsEntryGo.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, .15f);

            var rectTransform = newsEntryGo.GetComponent<RectTransform>();
            // Width 0 with a fixed height of 80 suits a layout that stretches the width; the
            // forced update applies the size immediately.
            rectTransform.sizeDelta = new Vector2(0, 80);
            rectTransform.ForceUpdateRectTransforms();

            var newsEntry = newsEntryGo.GetComponent<NewsEntry>();
            newsEntry.Show(newsEntries[i]);

            // Each new entry moves to the top, so the list shows the array in reverse: [A, B, C]
            // displays as C, B, A.
            newsEntryGo.transform.SetAsFirstSibling();
        }
    }
}
