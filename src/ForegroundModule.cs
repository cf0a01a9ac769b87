/*
 * Shows a rotating set of foreground images, each with a header and a description, from the source
 * chosen by foregroundsType. GetData fetches the entry list, downloads each image into a sprite,
 * resets the index and shows the first entry. Refresh displays the entry at foregroundIndex and
 * then advances the index, wrapping to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;

public class ForegroundModule : EntriesModule<Foregrounds.Entry>
{
    public ForegroundType foregroundsType;
    public Foregrounds.Entry[] entries;

    public Image foregroundImage;
    public Text headerText;
    public Text descriptionText;
    public int foregroundIndex;

    string GetURL()
    {
        string url = "";
        switch (foregroundsType)
        {
            case ForegroundType.Launcher:
                url = LauncherManager.instance.configData.LauncherForegroundsURL;
                break;
            case ForegroundType.LoK:
                url = LauncherManager.instance.configData.LoKForegroundURL;
                break;
        }
        return url;
    }

    internal async override Task<Foregrounds.Entry[]> GetData()
    {
        // Fetching happens only while entries is empty; otherwise GetData returns null and leaves
        // the current entries in place.
        if(entries.Length != 0)
        {
            return null;
        }

        //Delete all existing textures
        for (int i = 0; i < entries.Length; i++)
        {
            if(entries[i].sprite != null)
            {
                Destroy(entries[i].sprite.texture);
            }
        }

        entries = await Https.GetForegrounds(GetURL());
        for (int i = 0; i < entries.Length; i++)
        {
            Texture2D texture = await Https.GetImageWebRequest(entries[i].spriteURL);

            // Each downloaded texture is rewritten, set to bilinear filtering, compressed in high
            // quality and applied with mipmaps. A sprite covering the whole texture, with its
            // pivot at the centre, is then made from it.
            Color[] pixels = texture.GetPixels(0, 0, texture.width, texture.height);
            texture.SetPixels(pixels);
            texture.filterMode = FilterMode.Bilinear;
            texture.Compress(true);
            texture.Apply(true);

            entries[i].sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), Vector2.one * 0.5f);
        }
        foregroundIndex = 0;
        Refresh();
        GetComponent<Animator>().SetTrigger("Reset");
        return entries;
    }

    internal override void SpawnEntries(Foregrounds.Entry[] foregroundEntries)
    {
        entries = foregroundEntries;
    }

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (entries == null)
        {
            return;
        }

        if (entries.Length == 0)
        {
            return;
        }

        // A missing first sprite means the images have not loaded yet, so nothing is shown.
        if (entries[0].sprite == null)
        {
            return;
        }

        foregroundImage.sprite = entries[foregroundIndex].sprite;
        headerText.text = entries[foregroundIndex].header;
        descriptionText.text = entries[foregroundIndex].description;
        // The index advances after display, so it names the next entry; with three entries,
        // showing index 2 sets it back to 0.
        foregroundIndex++;
        if(foregroundIndex >= entries.Length)
        {
            foregroundIndex = 0;
        }
    }

    public enum ForegroundType
    {
        Launcher,
        LoK
    }
}
