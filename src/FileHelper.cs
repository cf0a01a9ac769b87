/*
 * Loads and saves text files by name under Application.persistentDataPath; a missing file loads as
 * an empty string, and saving first creates any missing folders.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes text files in Application.persistentDataPath.
/// </summary>
public static class FileHelper
{
    public static string LoadDataFile(string fileName, bool logMissing = true)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path))
        {
            if (logMissing)
                Debug.Log("[File Helper] No data file found @ " + path);
            // Callers cannot tell a missing file from an empty one.
            return "";
        }

        return File.ReadAllText(path);
    }

    public static void SaveDataFile(string data, string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, data);
    }
}
