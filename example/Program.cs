/*
 * Starts the launcher under a scripted driver. Settings come from arguments or environment
 * variables, the scene is built, and Engine.Run is called on the main thread while a background
 * thread reads commands from standard input. Each command other than wait and quit is posted to
 * Engine, and the reader blocks until that command has run, so commands take effect one at a time
 * and in input order. Execute resolves object names through LauncherScene.Find, and show prints
 * the active hierarchy with the state of its UI components.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Program
{
    const string Help = "Commands: click NAME | hover NAME | mouse X Y [down|up] | wait SECONDS | show | quit";

    public static void Main(string[] args)
    {
        // Settings are positional: argument 0 is the config URL, 1 is the data folder and 2 is the
        // version. Any of them can instead come from the named environment variable.
        var configUrl = Setting(args, 0, "LAUNCHER_CONFIG_URL", "http://127.0.0.1:5080/Config.json");
        var data = Setting(args, 1, "LAUNCHER_DATA", Path.Combine(Path.GetTempPath(), "launcher-data"));
        Application.version = Setting(args, 2, "LAUNCHER_VERSION", "1.0.0");
        Application.persistentDataPath = data;
        Application.temporaryCachePath = Path.Combine(data, "cache");
        // The cache folder sits inside the data folder, so creating it also creates the data
        // folder.
        Directory.CreateDirectory(Application.temporaryCachePath);
        var uri = new Uri(configUrl);
        UnityWebRequest.hostAliases["google.com"] = uri.Host + ":" + uri.Port;

        Console.WriteLine(Help);
        LauncherScene.Build(configUrl);
        // IsBackground stops a reader that is blocked on input from keeping the process alive.
        new Thread(ReadCommands) { IsBackground = true }.Start();
        Engine.Run();
    }

    /// <summary>
    /// Precedence is a non-empty argument, then a non-empty environment variable, then the
    /// fallback. Example: args ["", "/data"] at index 0 skips the empty argument and reads
    /// LAUNCHER_CONFIG_URL; if that is unset or empty, the default URL is used.
    /// </summary>
    static string Setting(string[] args, int index, string variable, string fallback)
    {
        if (args.Length > index && args[index] != "")
        {
            return args[index];
        }
        var value = Environment.GetEnvironmentVariable(variable);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    static void ReadCommands()
    {
        string line;
        // ReadLine returns null at end of input, which ends the loop the same way quit does.
        while ((line = Console.In.ReadLine()) != null)
        {
            // RemoveEmptyEntries collapses runs of spaces, so "click   Home" still gives two
            // parts.
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            if (parts[0] == "quit")
            {
                break;
            }
            // wait sleeps on this reader thread, which delays later commands without posting
            // anything to the engine. A wait with a missing or unparseable number falls through
            // and is posted, and Execute then prints the help text.
            if (parts[0] == "wait" && parts.Length == 2 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                Thread.Sleep(TimeSpan.FromSeconds(seconds));
                continue;
            }
            // The event lets this thread block until the engine has run the command. Setting it in
            // finally keeps the reader from waiting forever when Execute throws.
            var done = new ManualResetEventSlim();
            Engine.Post(() =>
            {
                try
                {
                    Execute(parts);
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }
        // Quit is posted like any command, so it runs after every earlier command has finished.
        Engine.Post(Application.Quit);
    }

    static void Execute(string[] parts)
    {
        var command = parts[0];
        if ((command == "click" || command == "hover") && parts.Length >= 2)
        {
            // The words after the command are joined with single spaces, so a name may contain
            // spaces, a slash path or a #N suffix that Find understands.
            var name = string.Join(" ", parts, 1, parts.Length - 1);
            var target = LauncherScene.Find(name);
            if (target == null)
            {
                Console.WriteLine("No object " + name);
            }
            else if (command == "hover")
            {
                Engine.Hover(target);
            }
            else if (!Engine.Click(target))
            {
                Console.WriteLine("Cannot click " + name);
            }
        }
        else if (command == "mouse" && parts.Length >= 3
            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
        {
            // The pointer always moves first; a fourth word other than down or up is ignored,
            // which leaves just a move.
            Engine.MouseMove(x, y);
            if (parts.Length > 3 && parts[3] == "down")
            {
                Engine.MouseDown();
            }
            else if (parts.Length > 3 && parts[3] == "up")
            {
                Engine.MouseUp();
            }
        }
        else if (command == "show")
        {
            var text = new StringBuilder();
            foreach (var root in Engine.roots)
            {
                Show(root, 0, text);
            }
            Console.Write(text);
        }
        else
        {
            Console.WriteLine(Help);
        }
    }

    /// <summary>
    /// Writes one line per listed object: two spaces of indent per depth level, the name, then its
    /// state markers. An object is listed only if it has state or a listed descendant, so plain
    /// containers appear only on the way to something with state.
    /// </summary>
    static void Show(GameObject go, int depth, StringBuilder output)
    {
        // Inactive objects and their whole subtrees are skipped.
        if (!go.activeInHierarchy)
        {
            return;
        }
        var state = new StringBuilder();
        var hidden = false;
        var text = go.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            var shown = text.text.Replace("\n", "\\n");
            // Newlines are escaped to keep one line per object. Text longer than 200 characters is
            // cut to its first 200, followed by "...".
            state.Append(" \"").Append(shown.Length > 200 ? shown.Substring(0, 200) + "..." : shown).Append('"');
        }
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            state.Append(button.interactable ? " [button]" : " [button, disabled]");
        }
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null)
        {
            state.Append(toggle.isOn ? " [on]" : " [off]");
        }
        var group = go.GetComponent<CanvasGroup>();
        if (group != null)
        {
            state.Append(" alpha ").Append(group.alpha.ToString("0.##", CultureInfo.InvariantCulture));
            // Only an alpha of exactly 0 counts as hidden; an alpha of 0.5 stays visible.
            hidden = group.alpha == 0;
        }
        var animator = go.GetComponent<Animator>();
        if (animator != null)
        {
            // Every true animator bool is printed in braces, for example {Show}.
            foreach (var pair in animator.bools)
            {
                if (pair.Value)
                {
                    state.Append(" {").Append(pair.Key).Append('}');
                }
            }
            // A Show bool that exists and is false also hides the object. An animator without a
            // Show bool leaves hidden unchanged.
            hidden |= animator.bools.TryGetValue("Show", out var show) && !show;
        }
        var image = go.GetComponent<Image>();
        // Fill is printed only below 1; for example, 0.35 shows as "fill 0.35".
        if (image != null && image.fillAmount < 1)
        {
            state.Append(" fill ").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
        }
        if (hidden)
        {
            state.Append(" (hidden)");
        }
        // Children are rendered into their own buffer first. This lets the parent's line come
        // before them and be skipped when nothing was found.
        var children = new StringBuilder();
        if (!hidden)
        {
            foreach (Transform child in go.transform)
            {
                Show(child.gameObject, depth + 1, children);
            }
        }
        if (state.Length > 0 || children.Length > 0)
        {
            output.Append(new string(' ', depth * 2)).Append(go.name).Append(state).AppendLine();
            output.Append(children);
        }
    }
}
