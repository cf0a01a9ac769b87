// Stand-in for the game engine's services and built-in components (UnityEngine): time, input, screen,
// application, logging, preferences, textures, audio, animation and analytics. Devices and services
// (audio, cursor, browser, analytics) only record or print.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using StbImageSharp;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class Event
    {
        public static Event current;
        public EventType type;
        public int button;
        public Vector2 mousePosition;
    }

    public static class Input
    {
        internal static readonly ConcurrentQueue<Event> events = new ConcurrentQueue<Event>();
        private static bool held, pendingUp, up;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only the left button (0) is tracked here, while Unity reports ups for every mouse
        /// button; any other button number always gives false.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Only KeyCode.Mouse0 can read as held here, while Unity reports every key; any other key
        /// always gives false.
        /// </summary>
        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && held;

        internal static void Apply(Event e)
        {
            mousePosition = e.mousePosition;
            if (e.type == EventType.MouseDown) held = true;
            if (e.type == EventType.MouseUp)
            {
                held = false;
                pendingUp = true;
            }
            if (held && e.type == EventType.MouseMove) e.type = EventType.MouseDrag;
        }

        internal static void BeginFrame()
        {
            up = pendingUp;
            pendingUp = false;
        }

        internal static void Reset()
        {
            events.Clear();
            held = pendingUp = up = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        /// <summary>
        /// A fixed 1920 x 1080 at 60 Hz, while Unity reports the monitor's actual mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
    }

    public static class Cursor
    {
        public static Texture2D current { get; private set; }

        /// <summary>
        /// Only stores the texture; the hotspot and the cursor mode are ignored, and no cursor on
        /// screen changes.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// A fixed value, while Unity reads the version from the player settings.
        /// </summary>
        public static string version = "1.0.0";
        /// <summary>
        /// Points into the system's temporary folder here; Unity uses a per-company, per-product
        /// folder that outlives temporary clean-ups.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "launcher-data");
        public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "launcher-data", "cache");
        public static int targetFrameRate;
        public static event LogCallback logMessageReceived;
        public static readonly List<string> openedURLs = new List<string>();
        public static bool isQuitting { get; internal set; }

        /// <summary>The browser's stand-in: prints the address it would open.</summary>
        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("[Browser] Opening " + url);
        }

        /// <summary>
        /// Only raises the flag; Unity ends the player, while here the program goes on running.
        /// </summary>
        public static void Quit() => isQuitting = true;

        internal static void Log(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, while Unity returns true in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(message, "", LogType.Log);
        public static void LogError(object message) => Write(message, "", LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);

        private static void Write(object message, string stackTrace, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Log(text, stackTrace, type);
        }
    }

    /// <summary>Preferences kept in a file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || loadedFrom != path)
                {
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                    loadedFrom = path;
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// A key stored with SetString that holds no number makes int.Parse throw here; Unity keeps
        /// each key's type and gives the default value instead.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        /// <summary>
        /// Every change is written to disk at once here, while Unity writes preferences only on
        /// PlayerPrefs.Save or on quitting.
        /// </summary>
        private static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }

        internal static void Reset() => values = null;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
        public FilterMode filterMode;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            colors.CopyTo(pixels, 0);
        }

        /// <summary>
        /// Does nothing here: pixels live only in memory and are never uploaded to a graphics
        /// device as Unity does.
        /// </summary>
        public void Apply(bool updateMipmaps = true)
        {
        }

        public void Compress(bool highQuality)
        {
        }
    }

    public static class ImageConversion
    {
        /// <summary>Decodes a PNG or JPEG into the texture, resizing it; false when the data is no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.Resize(image.Width, image.Height);
            var colors = new Color[image.Width * image.Height];
            for (int i = 0; i < colors.Length; i++)
            {
                int row = image.Height - 1 - i / image.Width, p = (row * image.Width + i % image.Width) * 4;
                colors[i] = new Color(image.Data[p] / 255f, image.Data[p + 1] / 255f, image.Data[p + 2] / 255f, image.Data[p + 3] / 255f);
            }
            tex.SetPixels(colors);
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// An empty body; no layout or canvas is rebuilt, unlike Unity.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    /// <summary>The audio device's stand-in: records the clips it is asked to play.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();

        /// <summary>
        /// Only records the clip; no sound plays, unlike Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] public bool isPlaying;

        /// <summary>
        /// Only sets the flag, and nothing here ever clears it, while Unity's isPlaying turns false
        /// once the system stops.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] public readonly List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// Triggers are only appended and never consumed, while Unity's animator resets a trigger
        /// once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt) => events.Add(evt);
    }

    public enum WrapMode { Once, Loop }

    public class AnimationState
    {
        public string name;
        public float time;
        public AnimationClip clip;
    }

    /// <summary>Plays clips over time and raises their events on this object.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public List<AnimationClip> clips = new List<AnimationClip>();
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] private AnimationState playing;

        public bool isPlaying => playing != null;

        public AnimationState this[string name]
        {
            get
            {
                if (!states.ContainsKey(name))
                {
                    AnimationClip found = clips.FirstOrDefault(c => c.name == name);
                    if (found == null) return null;
                    states[name] = new AnimationState { name = name, clip = found };
                }
                return states[name];
            }
        }

        public void AddClip(AnimationClip newClip, string newName)
        {
            newClip.name = newName;
            clips.Add(newClip);
        }

        public bool Play()
        {
            if (clip == null) return false;
            playing = this[clip.name] ?? new AnimationState { name = clip.name, clip = clip };
            playing.time = 0;
            Advance(0);
            return true;
        }

        private void OnEnable()
        {
            if (playAutomatically) Play();
        }

        private void Update() => Advance(Time.deltaTime);

        private void Advance(float deltaTime)
        {
            if (playing == null) return;
            float from = playing.time;
            playing.time += deltaTime;
            foreach (AnimationEvent e in playing.clip.events)
            {
                if ((e.time > from || (from == 0 && e.time == 0)) && e.time <= playing.time) gameObject.SendMessage(e.functionName);
            }
            if (playing == null || playing.time < playing.clip.length) return;
            if (wrapMode == WrapMode.Loop) playing.time -= playing.clip.length;
            else playing = null;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum ScreenName { FeaturePromo }

    public enum AnalyticsResult { Ok }

    /// <summary>The analytics service's stand-in: prints each event with its data and keeps it.</summary>
    public static class AnalyticsEvent
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>
        /// Prints and keeps the event; nothing is sent to the analytics service, and Ok always
        /// comes back.
        /// </summary>
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Console.WriteLine("[Analytics] " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult ScreenVisit(ScreenName screenName) => Custom("screen_visit: " + screenName);
        public static AnalyticsResult ScreenVisit(string screenName) => Custom("screen_visit: " + screenName);
    }
}
