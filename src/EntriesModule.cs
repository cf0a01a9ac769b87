/*
 * Base class for list panels. When an update is due, ProcessNetwork waits for the base throttle,
 * destroys the current rows and shows five placeholder rows. It then awaits GetData from the
 * subclass, fades the placeholders out and spawns the real entries once. When GetData returns
 * null, the placeholders stay in place.
 */
using UnityEngine;
using System.Threading.Tasks;
using System;
using DG.Tweening;

//==============   
//Entries Module: This is an abstracted .cs file as an archtype for individual networked modules to process data in realtime
//==============

public class EntriesModule<T> : NetworkedModule where T : class
{
    public GameObject loadingTemplate;
    public EntryModule entryTemplate;
    public Transform entryHolder;

    public void ForceRefresh()
    {
        // Resetting lastUpdateTime to 0 makes NeedsUpdate pass, so the list reloads at once.
        Https.promptNoInternet = 0;
        lastUpdateTime = 0;
        ProcessNetwork();
    }

    public override async Task ProcessNetwork()
    {
        if (!NeedsUpdate()) return;
        await base.ProcessNetwork();
        ClearEntries(true);
        MakeLoadingEntries(5);

        T[] entries = await GetData();
        if (entries == null) return;

        ClearEntries(false, () =>
        {
            SpawnEntries(entries);
        });
    }

    internal void ClearEntries(bool instant = false, Action onComplete = null)
    {
        if (entryHolder == null || entryHolder.childCount == 0)
        {
            // With no holder or no children, the callback runs immediately, so entries still
            // spawn.
            onComplete?.Invoke();
            return;
        }
        foreach (Transform entry in entryHolder)
        {
            if (instant)
                Destroy(entry.gameObject);
            else
                entry.GetComponent<CanvasGroup>().DOFade(0, 0.15f).OnComplete(() =>
                {
                    // Only the first fade to finish runs the callback; clearing the captured
                    // variable stops the other fades from spawning entries again.
                    if (onComplete != null)
                    {
                        onComplete();
                        onComplete = null;
                    }

                    Destroy(entry.gameObject);
                });
        }
    }

    void MakeLoadingEntries(int amount)
    {
        if (loadingTemplate == null) return;

        for (int i = 0; i < amount; i++)
        {
            GameObject g = Instantiate(loadingTemplate, entryHolder);
            RectTransform t = g.GetComponent<RectTransform>();
            // Each placeholder row is 80 units tall, with no width offset.
            t.sizeDelta = new Vector2(0, 80);
            t.ForceUpdateRectTransforms();
            // Rows fade out down the list; with 5 rows, the alphas are 1, 0.8, 0.6, 0.4 and 0.2.
            g.GetComponent<CanvasGroup>().alpha = (amount - i) * (1f / amount);
        }
    }

    internal virtual async Task<T[]> GetData()
    {
        return null;
    }

    internal virtual void SpawnEntries(T[] entries)
    {
    }
}
