// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): not Unity itself, only the
// members that Çin Dama calls, with a small frame loop (Host) through which example/ does the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public string name;
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3 (float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator * (Vector3 a, float d) {
            return new Vector3 (a.x * d, a.y * d, a.z * d);
        }

        public override string ToString () {
            return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion {
        public Vector3 eulerAngles;

        public static Quaternion Euler (Vector3 euler) {
            return new Quaternion { eulerAngles = euler };
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color (float r, float g, float b) {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }

        public static Color white { get { return new Color (1, 1, 1); } }
        public static Color red { get { return new Color (1, 0, 0); } }
        public static Color green { get { return new Color (0, 1, 0); } }
        public static Color blue { get { return new Color (0, 0, 1); } }
        public static Color yellow { get { return new Color (1, 0.92f, 0.016f); } }
        public static Color cyan { get { return new Color (0, 1, 1); } }
        public static Color gray { get { return new Color (0.5f, 0.5f, 0.5f); } }
        public static Color magenta { get { return new Color (1, 0, 1); } }

        public override string ToString () {
            return string.Format (CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public class Texture : Object {
    }

    public class AudioClip : Object {
    }

    public class Material : Object {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component> ();

        public GameObject (string name) {
            this.name = name;
            transform = AddComponent<Transform> ();
            Host.objects.Add (this);
        }

        public T AddComponent<T> () where T : Component, new () {
            T component = new T ();
            component.gameObject = this;
            components.Add (component);
            return component;
        }

        public Component GetComponent (Type type) {
            return components.Find (type.IsInstanceOfType);
        }

        public T GetComponent<T> () where T : Component {
            return (T)GetComponent (typeof (T));
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here (FindGameObjectWithTag gives null),
        /// unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag (string tag) {
            return Host.objects.FindAll (o => o.tag == tag).ToArray ();
        }

        public static GameObject FindGameObjectWithTag (string tag) {
            return Host.objects.Find (o => o.tag == tag);
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T> () where T : Component {
            return gameObject.GetComponent<T> ();
        }
    }

    public class Transform : Component {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3 (1, 1, 1);
        public Quaternion rotation;

        public Vector3 lossyScale {
            get {
                if (parent == null) {
                    return localScale;
                }
                Vector3 s = parent.lossyScale;
                return new Vector3 (s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        // world position = the parent's world position + the parent's world scale × localPosition (no rotation)
        public Vector3 position {
            get {
                if (parent == null) {
                    return localPosition;
                }
                Vector3 p = parent.position;
                Vector3 s = parent.lossyScale;
                return new Vector3 (p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
            }
            set {
                if (parent == null) {
                    localPosition = value;
                    return;
                }
                Vector3 p = parent.position;
                Vector3 s = parent.lossyScale;
                localPosition = new Vector3 ((value.x - p.x) / s.x, (value.y - p.y) / s.y, (value.z - p.z) / s.z);
            }
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
        /// <summary>
        /// A plain field, so reading it gives the assigned Material itself, unlike Unity's
        /// Renderer.material, which first makes the renderer its own copy of a shared material.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer {
    }

    public class TextMesh : Component {
        public string text = "";
    }

    public class Collider : Component {
    }

    // plays nothing: the clips are blank placeholders, so a clip is over as soon as it starts
    public class AudioSource : Component {
        public bool mute;
        public AudioClip clip;
        public bool isPlaying;

        public void Play () {
        }
    }

    public class MonoBehaviour : Component {
        public void StartCoroutine (IEnumerator routine) {
            Host.StartCoroutine (routine);
        }

        public static void print (object message) {
            Console.WriteLine (message);
        }
    }

    public class WaitForSeconds {
        public float seconds;

        public WaitForSeconds (float seconds) {
            this.seconds = seconds;
        }
    }

    public static class Time {
        /// <summary>
        /// Fixed at 0.02 and used by Host.Frame as each frame's length, unlike Unity, where it is
        /// the measured time of the last frame.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Mathf {
        public static float SmoothStep (float from, float to, float t) {
            t = Math.Clamp (t, 0f, 1f);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static int Abs (int value) {
            return Math.Abs (value);
        }

        public static int RoundToInt (float f) {
            return (int)Math.Round (f);
        }
    }

    public static class Random {
        static System.Random random = new System.Random ();

        public static int Range (int min, int max) {
            return random.Next (min, max);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public TouchPhase phase;
        public Vector3 position;
    }

    // a tap from the host is a mouse-button-up at one screen point, for exactly one frame; no touches
    public static class Input {
        public static Touch[] touches { get { return new Touch [0]; } }
        public static Vector3 mousePosition { get { return Host.tapPoint; } }

        public static bool GetMouseButtonUp (int button) {
            return button == 0 && Host.tapped;
        }
    }

    public struct Ray {
        public Vector3 origin;
        public Vector3 direction;
    }

    public struct RaycastHit {
        public Transform transform;
        public Vector3 point;
    }

    // looks straight down: screen point (x, y) is world (x, z)
    public class Camera : Component {
        /// <summary>
        /// With no object tagged MainCamera this throws a NullReferenceException, unlike Unity,
        /// whose Camera.main gives null.
        /// </summary>
        public static Camera main { get { return GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<Camera> (); } }

        public Ray ScreenPointToRay (Vector3 pos) {
            return new Ray { origin = new Vector3 (pos.x, transform.position.y, pos.y), direction = new Vector3 (0, -1, 0) };
        }
    }

    public static class Physics {
        // hits, of the objects with a Collider, the highest whose box (world position ± half its world scale) holds the ray's x, z
        public static bool Raycast (Ray ray, out RaycastHit hitInfo) {
            hitInfo = new RaycastHit ();
            bool hit = false;
            foreach (GameObject o in Host.objects) {
                if (o.GetComponent<Collider> () == null) {
                    continue;
                }
                Vector3 p = o.transform.position;
                Vector3 s = o.transform.lossyScale;
                if (Math.Abs (ray.origin.x - p.x) <= Math.Abs (s.x) / 2 && Math.Abs (ray.origin.z - p.z) <= Math.Abs (s.z) / 2 && (!hit || p.y > hitInfo.point.y)) {
                    hit = true;
                    hitInfo.transform = o.transform;
                    hitInfo.point = new Vector3 (ray.origin.x, p.y, ray.origin.z);
                }
            }
            return hit;
        }
    }

    // kept in a plain file in the working directory, a "key<TAB>value" line each
    public static class PlayerPrefs {
        static string FILE = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs () {
            if (prefs == null) {
                prefs = new Dictionary<string, string> ();
                if (File.Exists (FILE)) {
                    foreach (string line in File.ReadAllLines (FILE)) {
                        string[] kv = line.Split ('\t');
                        prefs [kv [0]] = kv [1];
                    }
                }
            }
            return prefs;
        }

        static void Save () {
            List<string> lines = new List<string> ();
            foreach (KeyValuePair<string, string> kv in Prefs ()) {
                lines.Add (kv.Key + "\t" + kv.Value);
            }
            File.WriteAllLines (FILE, lines);
        }

        public static string GetString (string key, string defaultValue) {
            string value;
            return Prefs ().TryGetValue (key, out value) ? value : defaultValue;
        }

        public static int GetInt (string key, int defaultValue) {
            return int.Parse (GetString (key, defaultValue.ToString ()));
        }

        /// <summary>
        /// Every set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetString (string key, string value) {
            Prefs () [key] = value;
            Save ();
        }

        public static void SetInt (string key, int value) {
            SetString (key, value.ToString ());
        }

        public static void DeleteAll () {
            Prefs ().Clear ();
            Save ();
        }
    }

    public static class Application {
        public static void OpenURL (string url) {
            Console.WriteLine ("OpenURL " + url);
        }

        /// <summary>
        /// Only sets Host.quit, which Frame does not check, unlike Unity, where the built player
        /// closes.
        /// </summary>
        public static void Quit () {
            Host.quit = true;
        }
    }

    // the host's part of the engine: the scene's objects, its frames, its coroutines and the tap of the frame
    public static class Host {
        public static List<GameObject> objects = new List<GameObject> ();
        public static Action<string> buildScene;
        public static string sceneName;
        public static bool quit;
        public static Vector3 tapPoint;
        public static bool tapped;
        internal static string pendingScene;

        class Routine {
            public IEnumerator routine;
            public double resumeAt;
            public int frame;
        }

        static List<Routine> routines = new List<Routine> ();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();
        static int frame;
        static double time;

        // every object goes with its coroutines, the scene is built again and Awake runs on each behaviour; static fields stay
        public static void LoadScene (string name) {
            objects.Clear ();
            routines.Clear ();
            started.Clear ();
            quit = false;
            sceneName = name;
            buildScene (name);
            foreach (MonoBehaviour b in Behaviours ()) {
                Call (b, "Awake");
            }
        }

        // Start before the first Update, then Update, the coroutines and LateUpdate; a scene load waits for the frame's end
        public static void Frame () {
            frame++;
            time = frame * (double)Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours ()) {
                if (started.Add (b)) {
                    Call (b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours ()) {
                Call (b, "Update");
            }
            foreach (Routine r in routines.ToArray ()) {
                if (r.frame < frame && time + 1e-6 >= r.resumeAt) {
                    Step (r);
                }
            }
            foreach (MonoBehaviour b in Behaviours ()) {
                Call (b, "LateUpdate");
            }
            tapped = false;
            if (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                LoadScene (name);
            }
        }

        public static void Tap (Vector3 screenPoint) {
            tapPoint = screenPoint;
            tapped = true;
            Frame ();
        }

        internal static void StartCoroutine (IEnumerator routine) {
            Routine r = new Routine { routine = routine };
            routines.Add (r);
            Step (r);
        }

        static void Step (Routine r) {
            if (!r.routine.MoveNext ()) {
                routines.Remove (r);
                return;
            }
            WaitForSeconds wait = r.routine.Current as WaitForSeconds;
            r.frame = frame;
            r.resumeAt = time + (wait != null ? wait.seconds : 0);
        }

        static List<MonoBehaviour> Behaviours () {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
            foreach (GameObject o in objects.ToArray ()) {
                foreach (Component c in o.components) {
                    if (c is MonoBehaviour) {
                        behaviours.Add ((MonoBehaviour)c);
                    }
                }
            }
            return behaviours;
        }

        static void Call (MonoBehaviour b, string method) {
            MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null) {
                m.Invoke (b, null);
            }
        }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public string name;
    }

    public static class SceneManager {
        public static void LoadScene (string sceneName) {
            Host.pendingScene = sceneName;
        }

        public static Scene GetActiveScene () {
            return new Scene { name = Host.sceneName };
        }
    }
}
