/*
 * A collapsible news row. Show fills the title, text, date and optional link, Click toggles the
 * height, and Start picks the background sprite by sibling parity.
 */
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class NewsEntry : EntryModule
{
    public Sprite oddSprite;
    public Sprite evenSprite;

    public bool opened;
    public Image dropdownImage;
    public Text titleText;
    public Text entryText;
    public Text dateText;
    public RectTransform rectTransform;
    public Button hyperLink;
    string url;

    public void Click()
    {
        opened = !opened;
        // Open height is the entry text's height plus 120 and closed height is 80; unlike build
        // rows, the other rows stay as they are.
        rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, opened ? entryText.rectTransform.sizeDelta.y + 120 : 80), 0.4f);
        dropdownImage.transform.DORotate(new Vector3(0, 0, opened ? 90 : -90), 0.1f);
    }

    public void Hyperlink()
    {
        Application.OpenURL(url);
    }

    void Start()
    {
        GetComponent<Image>().sprite = transform.GetSiblingIndex() % 2 == 0 ? oddSprite : evenSprite;
    }

    public void Show(News.Entry entry)
    {
        url = entry.URL;
        // The link button is shown only when the entry has a URL for Hyperlink to open.
        if(string.IsNullOrEmpty(url))
        {
            hyperLink.gameObject.SetActive(false);
        }else
        {
            hyperLink.gameObject.SetActive(true);
        }
        titleText.text = entry.Title;
        entryText.text = entry.Description;
        dateText.text = entry.Date;
    }
}
