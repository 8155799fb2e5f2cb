// Stand-in for the Unity engine (namespace UnityEngine), which is not rebuilt here: only the members that
// the project's code, the example and the game-code stand-in call, each doing its plain work on this
// machine. GameObject.StartNewComponents is the host's step that Unity takes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public struct Vector2
    {
        public float x;

        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class Coroutine
    {
    }

    public class GameObject : Object
    {
        private static List<Component> _newComponents = new List<Component>();

        private List<Component> _components = new List<Component>();

        public Component AddComponent(Type type)
        {
            if (type == null)
            {
                return null;
            }
            // Unlike Unity, which calls Awake inside AddComponent on an active GameObject, this
            // stub calls Awake later, in StartNewComponents.
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            _components.Add(component);
            _newComponents.Add(component);
            return component;
        }

        public Component AddComponent(string className)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className);
                if (type != null)
                {
                    return AddComponent(type);
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in _components)
            {
                if (component is T)
                {
                    return (T)component;
                }
            }
            return null;
        }

        /// <summary>
        /// The host's step: Awake on each new component, then Start, and again for those added meanwhile.
        /// </summary>
        public static void StartNewComponents()
        {
            while (_newComponents.Count > 0)
            {
                List<Component> components = new List<Component>(_newComponents);
                _newComponents.Clear();
                foreach (string message in new string[] { "Awake", "Start" })
                {
                    foreach (Component component in components)
                    {
                        MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (method != null)
                        {
                            method.Invoke(component, null);
                        }
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get
            {
                return _gameObject;
            }
            internal set
            {
                _gameObject = value;
            }
        }

        public T GetComponent<T>() where T : Component
        {
            return _gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the coroutine to its end; what it yields (a WWW, or a coroutine started in place) is done already.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unlike Unity, which resumes a coroutine frame by frame after each yield, the whole
            // routine runs inside this call.
            while (routine.MoveNext())
            {
            }
            return new Coroutine();
        }
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class Application
    {
        private static string _persistentDataPath;

        private static string _streamingAssetsPath;

        private static string _loadedLevelName;

        /// <summary>
        /// Set by the host, as Unity does for its platform.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                return _persistentDataPath;
            }
            set
            {
                _persistentDataPath = value;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                return _streamingAssetsPath;
            }
            set
            {
                _streamingAssetsPath = value;
            }
        }

        public static string loadedLevelName
        {
            get
            {
                return _loadedLevelName;
            }
        }

        /// <summary>
        /// Records the level for the host, which builds that scene next.
        /// </summary>
        public static void LoadLevel(string name)
        {
            // Nothing is destroyed or checked here, unlike Unity, which replaces the current
            // scene's objects and logs an error for a level that is not in the build.
            _loadedLevelName = name;
        }
    }

    public class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Gives the machine name, unlike Unity, whose identifier is meant to tell devices
                // apart.
                return Environment.MachineName;
            }
        }
    }

    /// <summary>
    /// Kept in a file in Application.persistentDataPath, so that the next start sees what this one saved.
    /// </summary>
    public class PlayerPrefs
    {
        private static string FilePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            }
        }

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, string>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            // Each read goes back to the file and SetString writes at once, unlike Unity, which
            // keeps prefs in memory and writes them on Save or on quit.
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    /// <summary>
    /// Fetches at once: http:// through HttpClient (which honours http_proxy), file:// from disk; a plain path is an error, as in Unity.
    /// </summary>
    public class WWW : IDisposable
    {
        private byte[] _bytes = new byte[0];

        private string _error;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpClient client = new HttpClient())
                    {
                        // The fetch finishes inside the constructor, unlike Unity, whose WWW
                        // downloads in the background until isDone.
                        HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                            return;
                        }
                        MemoryStream data = new MemoryStream();
                        response.Content.ReadAsStream().CopyTo(data);
                        _bytes = data.ToArray();
                    }
                }
                else if (url.StartsWith("file://"))
                {
                    _bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                else
                {
                    _error = "unsupported URL " + url;
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        public string error
        {
            get
            {
                return _error;
            }
        }

        public byte[] bytes
        {
            get
            {
                return _bytes;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                return _error == null ? new AssetBundle(_bytes) : null;
            }
        }

        public void Dispose()
        {
            _bytes = null;
        }
    }

    /// <summary>
    /// An asset bundle here is a zip file whose entries are its assets.
    /// </summary>
    public class AssetBundle : Object
    {
        private byte[] _data;

        internal AssetBundle(byte[] data)
        {
            _data = data;
        }

        /// <summary>
        /// The type argument is ignored and any match comes back as a TextAsset, unlike Unity,
        /// which loads an asset of the requested type.
        /// </summary>
        public Object Load(string name, Type type)
        {
            using (ZipArchive zip = new ZipArchive(new MemoryStream(_data)))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (Path.GetFileNameWithoutExtension(entry.Name) == name)
                    {
                        MemoryStream data = new MemoryStream();
                        entry.Open().CopyTo(data);
                        return new TextAsset(data.ToArray());
                    }
                }
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // Unlike Unity's Unload(true), objects already loaded from the bundle stay usable.
            _data = null;
        }
    }

    public class TextAsset : Object
    {
        private byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get
            {
                return _bytes;
            }
        }
    }
}
