/*
 * Serializable policy entry that pairs a version string with a URL.
 */
using System;

public class Policies
{
    [Serializable]
    public class Entry
    {
        public string Version;
        public string URL;
    }
}
