/*
 * A serializable foreground entry with header and description text, an image URL and a Sprite
 * field.
 */
using System;
using UnityEngine;

public class Foregrounds
{
    [Serializable]
    public class Entry
    {
        public string header;
        public string description;
        public string spriteURL;
        public Sprite sprite;
    }
}
