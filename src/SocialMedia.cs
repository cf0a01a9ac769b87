using System;
using UnityEngine;

public class SocialMedia
{
    [Serializable]
    public class Entry
    {
        public string Name;
        public string URL;
        /// <summary>
        /// Base64 image data of the icon, decoded into sprite after loading.
        /// </summary>
        public string IconEncoding;
        public Sprite sprite;
    }
}
