// Stand-in for the Unity engine, the host this game's scripts run in: only the members that src/,
// the example and the tests call, doing the engine's part in the plainest way. Nothing is drawn
// or heard; the start prints what a screen would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Stand-in only: runs frames and holds the scene builders by build index.
    public static class Engine
    {
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static bool loading;

        // Awake once for each component of an active object in the scene, never while a scene
        // is being built (its fields are not all set yet).
        internal static void Awake()
        {
            if (loading)
            {
                return;
            }
            foreach (GameObject go in GameObject.all.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.awoken && !go.destroyed && go.activeInHierarchy)
                    {
                        c.awoken = true;
                        c.Call("Awake");
                    }
                }
            }
        }

        // One frame: Start before a component's first Update, then Update and OnGUI while active;
        // delayed destroys and a scene load take effect at its end.
        public static void Frame()
        {
            GUI.drawn.Clear();
            foreach (string step in new[] { "Update", "OnGUI" })
            {
                foreach (Component c in GameObject.all.ToArray().SelectMany(go => go.components.ToArray()))
                {
                    if (c.awoken && !c.gameObject.destroyed && c.gameObject.activeInHierarchy)
                    {
                        if (!c.started)
                        {
                            c.started = true;
                            c.Call("Start");
                        }
                        c.Call(step);
                    }
                }
            }
            Time.time += Time.deltaTime;
            foreach (GameObject go in GameObject.all.Where(go => go.destroyAt <= Time.time).ToArray())
            {
                Object.Destroy(go);
            }
            if (SceneManager.pending is int index)
            {
                SceneManager.pending = null;
                foreach (GameObject go in GameObject.all.Where(go => !go.transform.root.gameObject.keep).ToArray())
                {
                    Object.Destroy(go);
                }
                SceneManager.active = index;
                loading = true;
                scenes[index]();
                loading = false;
                Awake();
            }
        }
    }

    public class Object
    {
        public string name;

        // Copies the object with its components' fields and its children; references inside the
        // copied tree point at the copies.
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(map);
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object to))
                        {
                            f.SetValue(c, to);
                        }
                    }
                }
            }
            Engine.Awake();
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0)
        {
            if (t > 0)
            {
                obj.destroyAt = Time.time + t;
                return;
            }
            obj.transform.SetParent(null);
            foreach (Transform x in obj.transform.Tree())
            {
                x.gameObject.destroyed = true;
                GameObject.all.Remove(x.gameObject);
            }
        }

        public static void DontDestroyOnLoad(GameObject obj)
        {
            obj.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        // The objects of the loaded scenes; prefabs and destroyed objects are not here.
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool active = true, destroyed, keep;
        internal float destroyAt = float.MaxValue;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new RectTransform());
            all.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                Engine.Awake();
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = Add(new T());
            Engine.Awake();
            return c;
        }

        // Stand-in only: makes this tree a prefab asset, out of the scene, so only its copies run.
        public GameObject AsPrefab()
        {
            foreach (Transform t in transform.Tree())
            {
                all.Remove(t.gameObject);
            }
            return this;
        }

        T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            foreach (Component c in components.Skip(1))
            {
                map[c] = copy.Add(c.Clone());
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Calls a lifecycle method found by name, as the engine does, private ones too.
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal Component Clone()
        {
            var c = (Component)MemberwiseClone();
            c.awoken = c.started = false;
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
        // To the log, not the screen.
        public static void print(object message) => System.Diagnostics.Trace.WriteLine(message);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localEulerAngles, localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public Transform root => parent == null ? this : parent.root;

        public int childCount => children.Count;

        // The stand-in ignores rotation and scale of parents.
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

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

        // Turns about the z axis through point, the only axis the game turns about.
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            double r = angle * Math.PI / 180;
            Vector3 d = position - point;
            position = point + new Vector3((float)(d.x * Math.Cos(r) - d.y * Math.Sin(r)), (float)(d.x * Math.Sin(r) + d.y * Math.Cos(r)), d.z);
            localEulerAngles.z += angle;
        }

        internal IEnumerable<Transform> Tree() => children.ToArray().SelectMany(c => c.Tree()).Prepend(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = value;
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        internal static float time;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        // Equal when closer than 0.00001, as the engine compares.
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
        }

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object o) => o is Vector3 v && this == v;

        public override int GetHashCode() => (x, y, z).GetHashCode();

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class AudioClip : Object
    {
        public float[] samples;
        public int frequency;

        public AudioClip(string name, float[] samples = null, int frequency = 1000)
        {
            this.name = name;
            this.samples = samples ?? new float[0];
            this.frequency = frequency;
        }

        // A clip without samples never ends.
        public float length => samples.Length / (float)frequency;
    }

    public enum FFTWindow { Triangle }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioSource : Component
    {
        public bool loop;
        public float volume = 1;
        AudioClip current;
        float at;
        bool startSet;

        public bool isPlaying { get; private set; }

        // A new clip starts from its beginning.
        public AudioClip clip
        {
            get => current;
            set
            {
                if (value != current)
                {
                    at = 0;
                    startSet = false;
                }
                current = value;
            }
        }

        // Set before Play, it is where Play starts; set while playing, it seeks.
        public float time
        {
            get => at;
            set
            {
                at = value;
                startSet = !isPlaying;
            }
        }

        public void Play()
        {
            at = startSet ? at : 0;
            startSet = false;
            isPlaying = clip != null;
        }

        // Effects are not heard in the stand-in.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            at += Time.deltaTime;
            if (clip.length > 0 && at >= clip.length)
            {
                at = loop ? at % clip.length : 0;
                isPlaying = loop;
            }
        }

        // Magnitudes of samples.Length bands over the next 2 * samples.Length samples of the
        // clip from the current time (no window is applied); zeros while nothing plays.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            float[] data = isPlaying ? clip.samples : new float[0];
            int n = samples.Length, start = isPlaying ? (int)(at * clip.frequency) : 0;
            for (int k = 0; k < n; k++)
            {
                double re = 0, im = 0;
                for (int j = 0; j < 2 * n && start + j < data.Length; j++)
                {
                    re += data[start + j] * Math.Cos(Math.PI * k * j / n);
                    im += data[start + j] * Math.Sin(Math.PI * k * j / n);
                }
                samples[k] = (float)(Math.Sqrt(re * re + im * im) / n);
            }
        }
    }

    public class Camera
    {
        public static Camera main = new Camera();

        // One world unit is one pixel.
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    public static class GUI
    {
        // What OnGUI drew in the last frame: where, which texture and which part of it.
        public static List<(Rect position, Texture2D image, Rect texCoords)> drawn = new List<(Rect, Texture2D, Rect)>();

        public static void DrawTextureWithTexCoords(Rect position, Texture2D image, Rect texCoords) => drawn.Add((position, image, texCoords));
    }

    public static class PlayerPrefs
    {
        // Kept in a file beside the program, so the next start sees this one's values.
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> values = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            values.Clear();
            File.Delete(file);
        }
    }

    public static class Resources
    {
        // Loads path.* from the Resources folder beside the program: text as a TextAsset, an
        // 8-bit mono PCM .wav with its 44-byte header as an AudioClip.
        public static T Load<T>(string path) where T : Object
        {
            string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
            if (file == null || typeof(T) == typeof(TextAsset))
            {
                return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
            }
            byte[] wav = File.ReadAllBytes(file);
            float[] samples = wav.Skip(44).Select(b => (b - 128) / 128f).ToArray();
            return new AudioClip(path, samples, BitConverter.ToInt32(wav, 24)) as T;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // A load takes effect at the end of the frame.
    public static class SceneManager
    {
        internal static int? pending;
        internal static int active;

        public static void LoadSceneAsync(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };
    }
}
