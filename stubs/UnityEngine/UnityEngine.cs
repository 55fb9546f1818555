// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement): only the members the game's code calls, plus Engine, the host's
// part. It is not Unity: nothing is drawn, heard or touched; a host builds each scene's objects,
// runs the frames and presses the buttons.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The host's calls: Frame runs one frame (Awake, Start, Update, coroutines, destroys, then a
    /// pending scene load, which destroys every object and hands the scene name to BuildScene).
    /// </summary>
    public static class Engine
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static string nextScene;
        public static Action<string> BuildScene;
        public static string Scene;

        /// <summary>Runs an action on the frame loop, as engine callbacks from other threads do.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        public static void Frame()
        {
            Thread.Sleep((int)(Time.deltaTime * 1000));
            Time.time += Time.deltaTime;
            Coroutine[] running = coroutines.ToArray();
            while (posted.TryDequeue(out Action action))
            {
                action();
            }
            // Awake runs here at the start of the next Frame for each new behaviour on a shown
            // object. Unity calls it as soon as the component is added or instantiated on an
            // active object.
            foreach (MonoBehaviour b in Live().Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in Live())
            {
                b.Call("Update");
            }
            foreach (Coroutine c in running)
            {
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (GameObject go in doomed.ToArray())
            {
                go.Kill();
            }
            doomed.Clear();
            if (nextScene != null)
            {
                objects.ToList().ForEach(go => go.Kill());
                Scene = nextScene;
                nextScene = null;
                Debug.Log("Scene " + Scene);
                BuildScene(Scene);
            }
        }

        /// <summary>Presses a button the way a player can: only while it is shown.</summary>
        public static bool Click(Button button)
        {
            if (!button.gameObject.activeInHierarchy)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        static MonoBehaviour[] Live() => behaviours.Where(b => b.gameObject.activeInHierarchy).ToArray();
    }

    public class Object
    {
        public string name;

        /// <summary>Copies the whole hierarchy; references inside it point at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            (original as GameObject ?? (original as Component).gameObject).Copy(map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Engine.All | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v is UnityEvent)
                        {
                            f.SetValue(c, new UnityEvent());
                        }
                        else if (v != null && map.TryGetValue(v, out object copy))
                        {
                            f.SetValue(c, copy);
                        }
                    }
                }
            }
            return (T)map[original];
        }

        /// <summary>
        /// Inactive objects are searched too, since no active flag is checked; Unity's
        /// FindObjectOfType skips inactive objects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => Engine.objects.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool destroyed;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object here starts with a RectTransform, which transform relies on as the
            // first component; Unity gives a plain GameObject a Transform.
            AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                b.awoken = b.started = false;
                Engine.behaviours.Add(b);
            }
            return c;
        }

        internal GameObject Copy(Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(name) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            ((RectTransform)copy.transform).sizeDelta = ((RectTransform)transform).sizeDelta;
            foreach (Component c in components.Skip(1))
            {
                map[c] = copy.Attach(c.Clone());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal void Kill()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            transform.SetParent(null);
            transform.children.ToList().ForEach(child => child.gameObject.Kill());
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                b.Call("OnDestroy");
            }
            Engine.behaviours.RemoveAll(b => b.gameObject == this);
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// World position here is only the sum of local positions up the parents; Unity also
        /// applies each parent's rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, Engine.All, Type.EmptyTypes);
            m?.CreateDelegate<Action>(this)();
        }

        /// <summary>Runs to the first yield at once, then on the frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine(GetType().GetMethod(methodName, Engine.All, Type.EmptyTypes).CreateDelegate<Func<IEnumerator>>(this)());
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        float until;

        internal void Step()
        {
            // A coroutine here stops only when its owner is destroyed and keeps running while the
            // object is inactive. Unity stops an object's coroutines when it is deactivated.
            if (done || owner.gameObject.destroyed)
            {
                done = true;
                return;
            }
            if (Time.time < until || routine.Current is WWW www && !www.isDone)
            {
                return;
            }
            done = !routine.MoveNext();
            if (routine.Current is WaitForSeconds wait)
            {
                until = Time.time + wait.seconds;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>A real GET; a coroutine that yields it waits until it is done.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<HttpResponseMessage> request;
        public WWW(string url) => request = client.GetAsync(url);
        public bool isDone => request.IsCompleted;
        public string error => !request.IsCompletedSuccessfully ? request.Exception.GetBaseException().Message
            : request.Result.IsSuccessStatusCode ? null : (int)request.Result.StatusCode + " " + request.Result.ReasonPhrase;
        public byte[] bytes => request.Result.Content.ReadAsByteArrayAsync().Result;
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>The size comes from the PNG header; the pixels are not decoded.</summary>
        public Texture2D texture => new Texture2D { width = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20)) };
        public void Dispose() => request.ContinueWith(t => t.Result.Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);
    }

    public class Texture2D : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Rect and pivot are ignored here; Unity's sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Reads the shipped Resources folder beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            // Whatever the file's type, this stub returns a TextAsset of its text, or null when
            // nothing matches; Unity loads an asset as its own type, such as a texture or prefab.
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    /// <summary>Kept in a file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Read() =>
            System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        static void Write(Dictionary<string, string> prefs)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
        }

        static void Set(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            Write(prefs);
        }

        public static string GetString(string key, string defaultValue = "") => Read().GetValueOrDefault(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => int.Parse(GetString(key, defaultValue.ToString()));
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static float GetFloat(string key, float defaultValue = 0) => float.Parse(GetString(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        /// <summary>
        /// Empty here because every Set already writes the file; Unity's Save writes pending
        /// changes to disk.
        /// </summary>
        public static void Save() { }
        public static void DeleteAll() => Write(new Dictionary<string, string>());
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "galaxy-shooter");
        public static int targetFrameRate;
        /// <summary>What the stand-in records of Quit and OpenURL, for the host.</summary>
        public static bool quitted;
        public static string openedURL;

        /// <summary>From the machine's language setting (LANG).</summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(new CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitted = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
            openedURL = url;
        }
    }

    /// <summary>
    /// Only four values exist, so any other machine language becomes Unknown; Unity's enum names
    /// many more languages.
    /// </summary>
    public enum SystemLanguage { Chinese, English, Vietnamese, Unknown }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size; Unity reports the real screen.
        /// </summary>
        public static int width = 720, height = 1280;
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of one sixtieth of a second, added to time on each Frame; Unity measures
        /// the real frame time.
        /// </summary>
        public static float deltaTime = 1 / 60f, time;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public record struct Vector2(float x, float y);

    public record struct Rect(float x, float y, float width, float height);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new Color(1, 1, 1);
        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        public static Color operator /(Color c, float d) => c * (1 / d);
    }

    /// <summary>Keeps the state it is set to; there is no animation.</summary>
    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    /// <summary>There is no sound device: Play only marks it playing.</summary>
    public class AudioSource : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image => GetComponent<Image>();
    }

    public class CanvasScaler : Component
    {
        public Vector2 referenceResolution;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() => calls.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Records the scene; the frame ends by letting the host build it.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}
