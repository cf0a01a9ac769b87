/*
 * Holds one serializable credit line as a role and a name.
 */
using System;

public class Credits
{
    [Serializable]
    public class Entry
    {
        public string Role;
        public string Name;
    }
}
