// Stand-in for the Unity engine: PlayerPrefs, Resources, WWW, WWWForm, Application, Screen, SystemInfo, Debug, AndroidJavaClass (headless; real files and HTTP).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Kept in playerprefs.json in Application.persistentDataPath (GAME_PREFS_DIR), written on every change;
    /// each value carries its type as a first letter (s, i, f).
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        internal static void Reset() { prefs = null; }

        static string Get(string key, char type)
        {
            string v;
            return Prefs.TryGetValue(key, out v) && v[0] == type ? v.Substring(1) : null;
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString(CultureInfo.InvariantCulture)); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key))
            {
                Save();
            }
        }

        /// <summary>
        /// Each SetString, SetInt, SetFloat and DeleteKey rewrites the whole file at once, while
        /// Unity keeps changes in memory until Save is called or the player quits.
        /// </summary>
        static void Set(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8).ReadToEnd(); } }
    }

    /// <summary>
    /// Reads the folder Resources beside the running assembly: images give blank named sprites or textures,
    /// any other file a TextAsset; other asset types are absent.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => Asset(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        static Object Load(string path, Type type)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : Asset(file, type);
        }

        static Object Asset(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Type made = ext != ".png" && ext != ".jpg" && ext != ".jpeg" ? typeof(TextAsset) : type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
            if (!type.IsAssignableFrom(made))
            {
                return null;
            }
            Object o;
            if (!loaded.TryGetValue(file + "|" + made.Name, out o))
            {
                if (made == typeof(TextAsset))
                {
                    o = new TextAsset(File.ReadAllBytes(file));
                }
                else
                {
                    // The image's pixels are never read: every png or jpg comes back as a blank 4
                    // by 4 texture, or as a sprite over one, whereas Unity loads the real image at
                    // its own size.
                    var tex = new Texture2D(4, 4);
                    o = made == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)) : tex;
                }
                o.name = Path.GetFileNameWithoutExtension(file);
                loaded[file + "|" + made.Name] = o;
            }
            return o;
        }
    }

    public class WWWForm
    {
        readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value) { Add(new StringContent(value ?? string.Empty), fieldName, null); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = MediaTypeHeaderValue.Parse(mimeType ?? "application/octet-stream");
            Add(part, fieldName, fileName ?? fieldName + ".dat");
        }

        void Add(HttpContent part, string name, string fileName)
        {
            part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"" + name + "\"",
                FileName = fileName == null ? null : "\"" + fileName + "\""
            };
            content.Add(part);
        }

        internal HttpContent Content { get { return content; } }
    }

    /// <summary>
    /// The request is made before the constructor returns: GET, or a multipart/form-data POST with a form;
    /// isDone turns true from the next frame on, as the engine hands the answer over on a later frame.
    /// The game server's host, game-server.example (http or https), stands for GAME_SERVER_URL; on any
    /// failure text is empty and error is set.
    /// </summary>
    public class WWW
    {
        const string Server = "game-server.example";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly int frame = Time.frameCount;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            text = string.Empty;
            bytes = new byte[0];
            string target = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Host == Server)
            {
                string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                if (string.IsNullOrEmpty(server))
                {
                    error = "Cannot resolve destination host";
                    return;
                }
                target = server.TrimEnd('/') + uri.PathAndQuery;
            }
            try
            {
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
                request.Content = form?.Content;
                using (var response = client.Send(request))
                {
                    var body = new MemoryStream();
                    response.Content.ReadAsStream().CopyTo(body);
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    bytes = body.ToArray();
                    text = Encoding.UTF8.GetString(bytes);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone { get { return Time.frameCount > frame; } }
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown = 42
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit; the host stops when it is.
        /// </summary>
        public static bool quitRequested;

        /// <summary>
        /// The last URL given to OpenURL.
        /// </summary>
        public static string lastOpenedURL;

        /// <summary>
        /// Always English here, while Unity reports the language of the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// GAME_PREFS_DIR, or a folder under the temp dir.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "game-prefs") : dir;
            }
        }

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// Raised as the player closes: the host calls Close when its input ends or after Quit.
        /// </summary>
        public static event Action quitting;

        public static void Close()
        {
            quitting?.Invoke();
        }

        /// <summary>
        /// No browser opens, unlike Unity, which hands the URL to the system; here the URL is only
        /// kept and logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("Application.OpenURL " + url);
        }
    }

    /// <summary>
    /// The host may set the size.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        /// <summary>
        /// Only stored, so setting it changes nothing here, while in Unity NeverSleep keeps the
        /// device's screen on.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Without GAME_DEVICE_ID every run gives the same fixed value, where Unity derives an
        /// identifier from the device itself.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? "device-1"; } }
        public static string deviceName { get { return Environment.GetEnvironmentVariable("GAME_DEVICE_NAME") ?? "Device"; } }
    }

    /// <summary>
    /// Writes to standard error, so the host's output stays readable.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("[Exception] " + exception); }
    }

    /// <summary>
    /// No Android device is here: a call reaches nothing and is logged.
    /// </summary>
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass: no device for " + className + "." + methodName);
        }

        public void Dispose() { }
    }
}
