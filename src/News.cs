/*
 * Downloads a JSON news list from NewsUrl, parses it into a NewsCollection and builds one UI row
 * per item, reusing ItemTemplate as the first row and cloning it for the rest. LoadNews is a
 * coroutine that tears down old rows before each download. PopulateNews then stacks rows downward,
 * sizes each by how tall its title renders, and sets Content to the total height. Four parallel
 * lists hold each row's object, date label, title label and image at the same index as its news
 * item, and the highlight, scroll and link methods index into them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using TMPro;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;


public class News : MonoBehaviour
{
    /// <summary>
    /// Last parsed collection; it stays null until a download succeeds, so the count and link
    /// members need LoadNews to have completed first.
    /// </summary>
    private NewsCollection news;

    public GameObject ItemTemplate;
    public bool Populated = false;

    public string NewsUrl = "https://news.example/json/news.json";

    public RectTransform Content;
    public ScrollRect ScrollView;

    public int SelectedIndex;
    public Color NormalColor;
    public Color HighlightColor;

    public float ExpandedItemHeight = 120.0f;
    public float CollapsedItemHeight = 90.0f;

    /// <summary>
    /// Opens the url of item id with the platform's default handler; OpenNewsUrl, OpenNewsPage and
    /// OpenNewsArticle do the same.
    /// </summary>
    public void OpenNewsLink(int id)
    {
        Application.OpenURL(news.news[id].url);
    }

    /// <summary>
    /// A selected row gets black text on HighlightColor and any other row white text on
    /// NormalColor; ApplyItemHighlight and RefreshItemColors are identical.
    /// </summary>
    public void SetItemHighlight(bool selected, int id)
    {
        dateLabels[id].color = selected ? Color.black : Color.white;
        titleLabels[id].color = selected ? Color.black : Color.white;
        itemImages[id].color = selected ? HighlightColor : NormalColor;
    }

    public void ApplyItemHighlight(bool selected, int id)
    {
        dateLabels[id].color = selected ? Color.black : Color.white;
        titleLabels[id].color = selected ? Color.black : Color.white;
        itemImages[id].color = selected ? HighlightColor : NormalColor;
    }
    /// <summary>
    /// PopulateNews fills these lists in item order, so index id in each refers to news item id,
    /// and index 0 of itemList is the template.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();
    private List<TextMeshProUGUI> dateLabels = new List<TextMeshProUGUI>();
    private List<TextMeshProUGUI> titleLabels = new List<TextMeshProUGUI>();
    private List<Image> itemImages = new List<Image>();

    public IEnumerator LoadNews() {
        // Starts at 1 so the template at index 0 is kept for reuse as the source of new rows; the
        // other rows are destroyed before the lists are cleared, highlights included.
        for (int i = 1; i < itemList.Count; i++)
        {
            Destroy(itemList[i]);
        }
        itemList.Clear();
        dateLabels.Clear();
        titleLabels.Clear();
        itemImages.Clear();
        UnityWebRequest www = UnityWebRequest.Get(NewsUrl);
        yield return www.SendWebRequest();
        // On failure only the error is logged, which leaves the lists empty and the old rows
        // destroyed.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            news = new NewsCollection();
            news = JsonUtility.FromJson<NewsCollection>(www.downloadHandler.text);
            PopulateNews(news);
        }
    }

    private void PopulateNews(NewsCollection news)
    {
        // With no items the template itself is destroyed and Populated is not set.
        if (news.news.Length == 0)
        {
            Destroy(ItemTemplate);
            return;
        }

        itemList.Add(ItemTemplate);
        if (news.news.Length > 1)
        {
            for (int i = 1; i < news.news.Length; i++)
            {
                itemList.Add(Instantiate(ItemTemplate, ItemTemplate.transform.parent));
            }
        }

        // yPos goes negative by each row's height. For example, one expanded row and then one
        // collapsed row at the default heights give -120 and then -210, so Content becomes 210
        // tall.
        float yPos = 0;
        for (int i = 0; i < news.news.Length; i++)
        {
            var texts = itemList[i].GetComponentsInChildren<TextMeshProUGUI>();
            RectTransform rect = itemList[i].transform as RectTransform;
            // The offset is added to the row's current position, which each clone copies from the
            // template, so the rows stack downward.
            rect.localPosition += Vector3.up * yPos;
            // The date must be year, month and day separated by hyphens; it is shown as the day,
            // the month's abbreviated name in the current culture, and then the year.
            string[] dates = news.news[i].date.Split('-');
            string month = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(int.Parse(dates[1]));
            texts[0].text = $"{dates[2]} {month}, {dates[0]}";
            texts[1].text = news.news[i].name;
            // Rebuilds the text mesh so the preferredHeight check below reflects the new title.
            texts[1].ForceMeshUpdate();
            dateLabels.Add(texts[0]);
            titleLabels.Add(texts[1]);
            Image image = itemList[i].GetComponentInChildren<Image>();
            itemImages.Add(image);

            // A title taller than 1.5 times its font size, meaning it wraps past one line, gets
            // the expanded height; at font size 20 the threshold is 30.
            if (texts[1].preferredHeight > texts[1].fontSize*1.5f)
            {
                yPos -= ExpandedItemHeight;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ExpandedItemHeight);
            }
            else
            {
                yPos -= CollapsedItemHeight;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, CollapsedItemHeight);
            }
        }

        Content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Abs(yPos));
        Content.gameObject.AddComponent<UnrollChildMenuitems>();
        Populated = true;
    }

    public int NewsCount { get => news.news.Length; }
    public int GetNewsCount() { return news.news.Length; }

    public void OpenNewsUrl(int id)
    {
        Application.OpenURL(news.news[id].url);
    }

    public void ScrollToItem(int id)
    {
        // Out-of-range ids are ignored and leave the highlight unchanged.
        if (id >= 0 && id < NewsCount)
        {
            ApplyItemHighlight(false, SelectedIndex);
            SelectedIndex = id;
            ApplyItemHighlight(true, SelectedIndex);
            // A value of 1 is the top of the scroll view. With 5 items, id 2 gives 1 - 2 * 0.25 =
            // 0.5. A single item stays at the top, which avoids dividing by zero.
            scrollToNormalized(NewsCount > 1 ? 1f - id * (1f / (NewsCount - 1)) : 1f);
        }
    }

    private void scrollToNormalized(float position)
    {
        ScrollView.verticalNormalizedPosition = position;
    }

    /// <summary>
    /// Returns the LoadNews coroutine without starting it; the caller must pass it to
    /// StartCoroutine.
    /// </summary>
    public IEnumerator ReloadNews()
    {
        return LoadNews();
    }

    public void RefreshItemColors(bool selected, int id)
    {
        dateLabels[id].color = selected ? Color.black : Color.white;
        titleLabels[id].color = selected ? Color.black : Color.white;
        itemImages[id].color = selected ? HighlightColor : NormalColor;
    }

    public void OpenNewsPage(int id)
    {
        Application.OpenURL(news.news[id].url);
    }

    public void OpenNewsArticle(int id)
    {
        Application.OpenURL(news.news[id].url);
    }
}
