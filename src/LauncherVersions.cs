/*
 * Serializable wrapper that holds one launcher version string.
 */
using System;

public class LauncherVersions
{
    [Serializable]
    public class LauncherVersion
    {
        public string Version;
    }
}
