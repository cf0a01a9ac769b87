using System;
using UnityEngine;

public class Ranks
{
    [Serializable]
    public class Entry
    {
        public string Title;
        public string Description;
        public string Cost;
        public string URL;
        /// <summary>
        /// Base64 image data of the rank icon, decoded into sprite after loading.
        /// </summary>
        public string IconEncoding;
        public int RankIndex;
        public Sprite sprite;
    }
}
