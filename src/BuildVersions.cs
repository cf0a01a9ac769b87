/*
 * Describes one downloadable build and turns its minimum rank into display text, looking up the
 * rank title through LauncherManager.
 */
using System;

public class BuildVersions
{
    [Serializable]
    public class BuildVersion
    {
        public string Version;
        public string Title;
        public string Date;
        public string Description;
        public string Changelog;
        public string URL;
        /// <summary>
        /// Index into LauncherManager.ranksData; negative for a public build.
        /// </summary>
        public int MinimumRankRequired;

        public string GetMinRankText()
        {
            if (MinimumRankRequired < 0)
            {
                return "Public build";
            }

            // Example: a value of 2 reads the Title of ranksData[2], so the value must be a valid
            // index there.
            return "Requires " + LauncherManager.instance.ranksData[MinimumRankRequired].Title + " or higher";
        }
    }
}
