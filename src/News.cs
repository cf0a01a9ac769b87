/*
 * Serializable news item with title, description, date text and link.
 */
using System;

public class News
{
    [Serializable]
    public class Entry
    {
        public string Title;
        public string Description;
        public string Date;
        public string URL;
    }
}
