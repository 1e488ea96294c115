// NOT Unity: the host-side API of the engine stand-in, for the runner (example/) and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        static string prefsFile;

        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool AdWatched = true;      // how the player ends the next video
        public static string LastGuiLabel;        // the last GUI.Label text drawn
        public static readonly List<string> Errors = new List<string>();   // every Debug.LogError / logged exception

        public static event Action<string> Output;
        public static event Action Resetting;     // other stand-ins clear their own state here

        public static void Print(string line)
        {
            Console.Out.WriteLine(line);
            Output?.Invoke(line);
        }

        // PlayerPrefs file (a JSON dictionary); null keeps prefs in memory only.
        public static string PrefsFile
        {
            get => prefsFile;
            set
            {
                prefsFile = value;
                PlayerPrefs.Load(value);
            }
        }

        public static IReadOnlyDictionary<string, object> Prefs => PlayerPrefs.values;   // int, float or string values

        // Everything goes (DontDestroyOnLoad objects too, without messages); time, input and outside-world settings back to defaults.
        public static void Reset()
        {
            Engine.Clear();
            Scenes.Clear();
            Time.Clear();
            Input.Clear();
            QualitySettings.Clear();
            Application.targetFrameRate = -1;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            AdWatched = true;
            LastGuiLabel = null;
            Errors.Clear();
            PlayerPrefs.Load(prefsFile);
            Resetting?.Invoke();
        }

        public static void RegisterScene(string name, Action build) => Scenes.Register(name, build);
        public static void LoadScene(string name) => Scenes.Load(name);

        public static void Step(float dt) => Engine.Step(dt);
        public static void SetFinger(bool down, Vector2 position) => Input.SetFinger(down, position);
        public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
        public static void Quit() => Engine.Broadcast("OnApplicationQuit");

        // go and its children become an asset: no lifecycle, no Update, not found; Instantiate gives a live copy.
        public static void MarkPrefab(GameObject go)
        {
            foreach (GameObject g in Engine.Subtree(go)) g.isPrefab = true;
        }

        public static IEnumerable<GameObject> SceneObjects => Engine.LiveObjects();
    }
}
