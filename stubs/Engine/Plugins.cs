// Stand-ins for the launcher's plug-ins and snippets: the folder dialog (SFB), the borderless window (Window),
// the file browser (OpenInFileBrowser) and zip extraction with progress (ZipFileWithProgress, BasicProgress).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;

namespace SFB
{
    /// <summary>The folder dialog's stand-in: asks for a folder on the console; an empty answer is a cancel.</summary>
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            Console.WriteLine("[Folder dialog] " + title + " (from " + directory + "); type a folder, or nothing to cancel:");
            string answer = Console.ReadLine();
            // Reads one folder from the console instead of opening the native dialog that the
            // folder-dialog plug-in shows, so the multiselect argument is ignored and at most one
            // path comes back.
            return string.IsNullOrWhiteSpace(answer) ? new string[0] : new[] { answer.Trim() };
        }
    }
}

/// <summary>A borderless window's stand-in keeping the window's rectangle; the screen follows its size.</summary>
public static class Window
{
    private enum Drag { None, Move, Left, Right, Down, DownLeft, DownRight }

    private static Rect rect = new Rect(100, 100, 1280, 720);
    private static Rect restore;
    private static bool maximized;
    private static Drag drag;
    private static Vector2 dragFrom;
    private static int minWidth, minHeight;

    public static readonly Rect Maximized = new Rect(0, 0, 1920, 1080);
    public static bool MoveWindow => drag != Drag.None;
    public static bool Minimized { get; private set; }

    public static Rect GetRect() => rect;
    public static bool IsMaximized() => maximized;
    public static void Exit() => Application.Quit();
    public static void Minimize() => Minimized = true;
    public static void SetMinWidth(int width) => minWidth = width;
    public static void SetMinHeight(int height) => minHeight = height;

    public static void Maximize()
    {
        restore = rect;
        maximized = true;
        Set(Maximized);
    }

    public static void UnMaximize()
    {
        maximized = false;
        Set(restore);
    }

    public static void GrabStart() => Start(Drag.Move);
    public static void GrabEnd() => End(Drag.Move);
    public static void ResizeLeftStart() => Start(Drag.Left);
    public static void ResizeLeftEnd() => End(Drag.Left);
    public static void ResizeRightStart() => Start(Drag.Right);
    public static void ResizeRightEnd() => End(Drag.Right);
    public static void ResizeDownStart() => Start(Drag.Down);
    public static void ResizeDownEnd() => End(Drag.Down);
    public static void ResizeDownLeftStart() => Start(Drag.DownLeft);
    public static void ResizeDownLeftEnd() => End(Drag.DownLeft);
    public static void ResizeDownRightStart() => Start(Drag.DownRight);
    public static void ResizeDownRightEnd() => End(Drag.DownRight);

    private static void Start(Drag kind)
    {
        drag = kind;
        dragFrom = Input.mousePosition;
    }

    private static void End(Drag kind)
    {
        if (drag != kind) return;
        drag = Drag.None;
        Vector2 delta = (Vector2)Input.mousePosition - dragFrom;
        Rect r = rect;
        if (kind == Drag.Move)
        {
            r.x += delta.x;
            r.y += delta.y;
        }
        if (kind == Drag.Left || kind == Drag.DownLeft)
        {
            float width = Math.Max(minWidth, r.width - delta.x);
            r.x += r.width - width;
            r.width = width;
        }
        if (kind == Drag.Right || kind == Drag.DownRight) r.width = Math.Max(minWidth, r.width + delta.x);
        if (kind == Drag.Down || kind == Drag.DownLeft || kind == Drag.DownRight) r.height = Math.Max(minHeight, r.height + delta.y);
        Set(r);
    }

    private static void Set(Rect r)
    {
        rect = r;
        Screen.width = (int)r.width;
        Screen.height = (int)r.height;
    }
}

/// <summary>The file browser's stand-in: prints the folder it would show.</summary>
public static class OpenInFileBrowser
{
    public static string lastOpened;

    public static void Open(string path)
    {
        lastOpened = path;
        Console.WriteLine("[File browser] Showing " + path);
    }
}

public class BasicProgress<T> : IProgress<T>
{
    private readonly Action<T> handler;

    public BasicProgress(Action<T> handler)
    {
        this.handler = handler;
    }

    public void Report(T value) => handler(value);
}

public static class ZipFileWithProgress
{
    /// <summary>Extracts every entry, keeping run bits, and reports the share of bytes written, 0 to 1.</summary>
    public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, IProgress<double> progress)
    {
        using ZipArchive archive = ZipFile.OpenRead(sourceArchiveFileName);
        long total = Math.Max(1, archive.Entries.Sum(e => e.Length)), done = 0;
        progress.Report(0);
        foreach (ZipArchiveEntry entry in archive.Entries)
        {
            string path = Path.GetFullPath(Path.Combine(destinationDirectoryName, entry.FullName));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (entry.Name == "") continue;
            entry.ExtractToFile(path, true);
            int mode = (entry.ExternalAttributes >> 16) & 0x1FF;
            if (mode != 0 && !OperatingSystem.IsWindows()) File.SetUnixFileMode(path, (UnixFileMode)mode);
            done += entry.Length;
            progress.Report((double)done / total);
        }
    }
}
