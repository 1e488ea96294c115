// The host's part, as Unity and the Android side would do it: options for what the outside world
// decides, the LoadingScene first, the Android side's startup messages to SdkManager, then frames
// driven by typed commands, one a line, each printing what it did.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        if (!Runner.Start(args))
        {
            return 2;
        }
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (!Runner.Execute(line))
            {
                return 0;
            }
        }
        Runner.Execute("quit");
        return 0;
    }
}

public static class Runner
{
    public const string Usage =
        "options: --prefs FILE  --seed N  --settings appkey@channel@useAd@channelId@version  " +
        "--consent unknown|applies|doesnotapply  --remote-config FILE  --sign-type N  --turntable N  --turntable-type N";

    public const string Commands =
        "commands: wait S | frames N | press | move DX | release | click NAME | toggle NAME on|off | type NAME TEXT | " +
        "send OBJECT METHOD [ARG] | pause | resume | quit | ad watch|skip | net on|off | show | look | prefs | fps N | # comment";

    public const string DefaultSettings = "5f0c8e2a@default@1@1102@1.0.0";
    public const string AdBridgeClass = "com.game.ads.AdBridge";

    // Seconds per frame (fps N changes it).
    public static float FrameStep = 1f / 60f;

    public static TextWriter Out = Console.Out;

    static Text loadingText;
    static string lastLoading;
    static Vector2 fingerPos;
    static bool fingerDown;

    /// <summary>
    /// Reads the options, loads the LoadingScene and sends the Android side's startup messages.
    /// False (after printing the usage) when an option is wrong.
    /// </summary>
    public static bool Start(string[] args)
    {
        // What the options do not set is the build's or the outside world's default.
        string settings = DefaultSettings;
        FrameStep = 1f / 60f;
        GameDatas.SignType = 0;
        GameDatas.IsOpenTurntable = 0;
        GameDatas.TurntableType = 0;
        MaxSdkBase.SdkConfiguration.HostConsentDialogState = MaxSdkBase.ConsentDialogState.Unknown;
        Firebase.RemoteConfig.FirebaseRemoteConfig.HostConfigFile = null;
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            bool ok = value != null;
            switch (args[i])
            {
                case "--prefs": if (ok) Host.PrefsFile = value; break;
                case "--seed":
                    int seed = 0;
                    ok = ok && int.TryParse(value, out seed);
                    if (ok) UnityEngine.Random.InitState(seed);
                    break;
                case "--settings": if (ok) settings = value; ok = ok && value.Split('@').Length >= 5; break;
                case "--consent": ok = ok && SetConsent(value); break;
                case "--remote-config": if (ok) Firebase.RemoteConfig.FirebaseRemoteConfig.HostConfigFile = value; break;
                case "--sign-type": ok = ok && int.TryParse(value, out GameDatas.SignType); break;
                case "--turntable": ok = ok && int.TryParse(value, out GameDatas.IsOpenTurntable); break;
                case "--turntable-type": ok = ok && int.TryParse(value, out GameDatas.TurntableType); break;
                default: ok = false; break;
            }
            if (!ok)
            {
                Out.WriteLine("bad option " + args[i] + (value != null ? " " + value : ""));
                Out.WriteLine(Usage);
                return false;
            }
            i++;
        }

        fingerDown = false;
        fingerPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Scenes.Register();
        Host.LoadScene("LoadingScene");
        loadingText = GameObject.Find("LoadingText")?.GetComponent<Text>();
        lastLoading = loadingText?.text;
        Out.WriteLine("start: LoadingScene" + (loadingText != null ? ", LoadingText: " + lastLoading : ""));
        // Android's UnitySendMessage("SdkManager", ...) reaches the object named SdkManager, which
        // SdkManager.Instance makes on first use.
        SdkManager sdk = SdkManager.Instance;
        GameObject.Find("SdkManager").SendMessage("InitUM", settings);
        GameObject.Find("SdkManager").SendMessage("InitAD", AdBridgeClass);
        Out.WriteLine("android: SdkManager.InitUM(\"" + settings + "\"), SdkManager.InitAD(\"" + AdBridgeClass + "\")");
        return true;
    }

    static bool SetConsent(string value)
    {
        switch (value)
        {
            case "unknown": MaxSdkBase.SdkConfiguration.HostConsentDialogState = MaxSdkBase.ConsentDialogState.Unknown; return true;
            case "applies": MaxSdkBase.SdkConfiguration.HostConsentDialogState = MaxSdkBase.ConsentDialogState.Applies; return true;
            case "doesnotapply": MaxSdkBase.SdkConfiguration.HostConsentDialogState = MaxSdkBase.ConsentDialogState.DoesNotApply; return true;
        }
        return false;
    }

    /// <summary>
    /// Runs one command line; false after quit. An exception out of the game's code is logged and
    /// the runner goes on, as Unity does with an exception in an event handler.
    /// </summary>
    public static bool Execute(string line)
    {
        try
        {
            return Run(line);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Out.WriteLine("error: " + e.GetType().Name + ": " + e.Message + " (during `" + line.Trim() + "`)");
            return true;
        }
    }

    static bool Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string command = words[0];
        string arg = words.Length > 1 ? words[1] : null;
        // Everything after the first two words, for `type NAME TEXT` and `send OBJECT METHOD ARG`.
        string Rest(int n) => string.Join(" ", words.Skip(n));
        switch (command)
        {
            case "wait" when Number(arg, out float seconds) && seconds >= 0:
                int frames = Mathf.RoundToInt(seconds / FrameStep);
                Frames(frames);
                Out.WriteLine("wait " + arg + ": " + frames + " frames, time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
                break;
            case "frames" when int.TryParse(arg, out int n) && n >= 0:
                Frames(n);
                Out.WriteLine("frames " + n + ": time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
                break;
            case "fps" when int.TryParse(arg, out int rate) && rate > 0:
                FrameStep = 1f / rate;
                Out.WriteLine("fps " + rate + ": a frame is " + (FrameStep * 1000f).ToString("0.0", CultureInfo.InvariantCulture) + " ms");
                break;
            case "press":
                fingerDown = true;
                fingerPos = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Out.WriteLine("press: finger down at " + Pos(fingerPos));
                Host.SetFinger(true, fingerPos);
                Frames(1);
                break;
            case "move" when Number(arg, out float dx):
                if (!fingerDown)
                {
                    Out.WriteLine("move: the finger is up (press first)");
                    break;
                }
                // 10 pixels a frame at most, as a finger drags.
                int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(dx) / 10f));
                Out.WriteLine("move " + arg + ": dragged over " + steps + " frames, finger to " + Pos(fingerPos + new Vector2(dx, 0f)));
                for (int i = 0; i < steps; i++)
                {
                    fingerPos.x += dx / steps;
                    Host.SetFinger(true, fingerPos);
                    Frames(1);
                }
                break;
            case "release":
                fingerDown = false;
                Out.WriteLine("release: finger up at " + Pos(fingerPos));
                Host.SetFinger(false, fingerPos);
                Frames(1);
                break;
            case "click" when arg != null:
                Click(arg);
                break;
            case "toggle" when arg != null && (Rest(2) == "on" || Rest(2) == "off"):
                Toggle toggle = Find<Toggle>(arg, "toggle");
                if (toggle != null)
                {
                    Out.WriteLine("toggle " + arg + ": " + Rest(2));
                    toggle.isOn = Rest(2) == "on";
                }
                break;
            case "type" when arg != null:
                InputField field = Find<InputField>(arg, "type");
                if (field != null)
                {
                    Out.WriteLine("type " + arg + ": \"" + Rest(2) + "\"");
                    field.text = Rest(2);
                }
                break;
            case "send" when words.Length >= 3:
                GameObject target = GameObject.Find(arg);
                if (target == null)
                {
                    Out.WriteLine("send: no active object named " + arg);
                    break;
                }
                Out.WriteLine("send: " + arg + "." + words[2] + "(" + (words.Length > 3 ? "\"" + Rest(3) + "\"" : "") + ")");
                if (words.Length > 3)
                {
                    target.SendMessage(words[2], Rest(3));
                }
                else
                {
                    target.SendMessage(words[2]);
                }
                break;
            case "pause":
                Out.WriteLine("pause: the app goes to the background");
                Host.Pause(true);
                break;
            case "resume":
                Out.WriteLine("resume: the app comes back");
                Host.Pause(false);
                break;
            case "quit":
                Out.WriteLine("quit");
                Host.Quit();
                return false;
            case "ad" when arg == "watch" || arg == "skip":
                Host.AdWatched = arg == "watch";
                Out.WriteLine("ad: the next video will be " + (Host.AdWatched ? "watched to the end" : "skipped"));
                break;
            case "net" when arg == "on" || arg == "off":
                Host.InternetReachability = arg == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                Out.WriteLine("net: internet " + (arg == "on" ? "reachable" : "not reachable"));
                break;
            case "show":
                Show();
                break;
            case "look":
                Look();
                break;
            case "prefs":
                Prefs();
                break;
            default:
                Out.WriteLine("unknown command: " + line);
                Out.WriteLine(Commands);
                break;
        }
        return true;
    }

    // Runs n frames. While the LoadingScene is up, its loading text is followed: each new value is
    // collected and printed on one line, and the switch to the MainScene is reported.
    static void Frames(int n)
    {
        List<string> climb = new List<string>();
        for (int i = 0; i < n; i++)
        {
            Host.Step(FrameStep);
            // Read even when the switch has just destroyed it: the last value is 100%.
            if (ReferenceEquals(loadingText, null))
            {
                continue;
            }
            if (loadingText.text != lastLoading)
            {
                lastLoading = loadingText.text;
                climb.Add(lastLoading);
            }
            if (loadingText == null || !loadingText.gameObject.activeInHierarchy)
            {
                Flush(climb);
                loadingText = null;
                Out.WriteLine("scene: MainScene");
            }
        }
        Flush(climb);
    }

    static void Flush(List<string> climb)
    {
        if (climb.Count > 0)
        {
            Out.WriteLine("LoadingText: " + string.Join(" ", climb));
            climb.Clear();
        }
    }

    static bool Number(string s, out float value)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static string Pos(Vector2 p)
    {
        return "(" + p.x.ToString("0", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0", CultureInfo.InvariantCulture) + ")";
    }

    static string F(float v, string format = "0.0")
    {
        return v.ToString(format, CultureInfo.InvariantCulture);
    }

    // The live objects named NAME, the active one first.
    static GameObject Named(string name)
    {
        GameObject found = null;
        foreach (GameObject go in Host.SceneObjects)
        {
            if (go.name == name && (found == null || (go.activeInHierarchy && !found.activeInHierarchy)))
            {
                found = go;
            }
        }
        return found;
    }

    static T Find<T>(string name, string command) where T : Component
    {
        GameObject go = Named(name);
        if (go == null)
        {
            Out.WriteLine(command + ": no object named " + name);
            return null;
        }
        if (!go.activeInHierarchy)
        {
            Out.WriteLine(command + ": " + name + " is not active");
            return null;
        }
        T component = go.GetComponent<T>();
        if (component == null)
        {
            Out.WriteLine(command + ": " + name + " has no " + typeof(T).Name);
            return null;
        }
        string hidden = HiddenBy(go);
        if (hidden != null)
        {
            Out.WriteLine(command + ": " + name + " is off screen (animation " + hidden + ")");
            return null;
        }
        if (component is Selectable selectable && (!selectable.enabled || !selectable.interactable))
        {
            Out.WriteLine(command + ": " + name + " is not interactable");
            return null;
        }
        return component;
    }

    // A tap on the button: it must be active, on screen, enabled, interactable and taking raycasts.
    // As on a phone, the tap is also a finger down and up that the game's Input sees (one frame
    // each, the button answering on the release frame); with a finger already held, only the
    // button answers.
    static void Click(string name)
    {
        Button button = Find<Button>(name, "click");
        if (button == null)
        {
            return;
        }
        if (!TakesTaps(button))
        {
            Out.WriteLine("click: " + name + " does not take taps yet");
            return;
        }
        Out.WriteLine("click " + name);
        if (fingerDown)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            return;
        }
        Vector2 at = ScreenPos(button.transform);
        Host.SetFinger(true, at);
        Frames(1);
        Host.SetFinger(false, at);
        button.OnPointerClick(new PointerEventData(EventSystem.current));
        Frames(1);
    }

    // Where a UI object sits on the screen: its anchored positions added up from the centre.
    static Vector2 ScreenPos(Transform t)
    {
        Vector2 p = new Vector2(Screen.width / 2f, Screen.height / 2f);
        for (; t != null; t = t.parent)
        {
            if (t is RectTransform rt)
            {
                p += rt.anchoredPosition;
            }
        }
        return new Vector2(Mathf.Clamp(p.x, 0f, Screen.width), Mathf.Clamp(p.y, 0f, Screen.height));
    }

    static bool TakesTaps(Button button)
    {
        Image image = button.GetComponent<Image>();
        return image == null || image.raycastTarget;
    }

    static bool IsLabel(Text text)
    {
        Transform parent = text.transform.parent;
        return parent != null && parent.GetComponent<Button>() != null && text.name == parent.name + "Label";
    }

    // Panels, views, windows, the revive countdown and the loading icon while it shows.
    static bool IsPanel(GameObject go)
    {
        return go.name.EndsWith("Panel") || go.name.EndsWith("View") || go.name.EndsWith("Window") || go.name == "ReviveCircle"
            || (go.name == "LoadingIcon" && go.GetComponent<Image>() != null && go.GetComponent<Image>().enabled);
    }

    // Clips that take an object off screen (popped away, shrunk, faded out): while one is on, the
    // object and its children are not seen and take no taps, though still active.
    static readonly string[] HidingClips = new[] { "shop", "noads", "gc", "controls", "challenge" }
        .SelectMany(b => new[] { b + "-button-pop-away", b + "-button-pop-back-disappear" })
        .Concat(new[] { "text-shrink", "settings-shrink-close", "settings-out", "frost-out", "black-frost-out" }).ToArray();

    // "Object clip" when an animation on the object or a parent has taken it off screen, else null.
    static string HiddenBy(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Animation animation = t.GetComponent<Animation>();
            if (animation == null)
            {
                continue;
            }
            foreach (string clip in HidingClips)
            {
                if (animation.IsPlaying(clip))
                {
                    return t.name + " " + clip;
                }
            }
        }
        return null;
    }

    // Every text and 3D text on screen (object name and text; repeated names numbered), the loading
    // scene's notice and the fruit juice splashes by sprite, the panels, buttons and toggles on
    // screen, the GUI label.
    static void Show()
    {
        List<KeyValuePair<string, string>> texts = new List<KeyValuePair<string, string>>();
        List<string> panels = new List<string>();
        List<string> buttons = new List<string>();
        List<string> toggles = new List<string>();
        LoadingScene loader = Object.FindObjectOfType<LoadingScene>();
        foreach (GameObject go in Host.SceneObjects.ToList())
        {
            if (!go.activeInHierarchy || HiddenBy(go) != null)
            {
                continue;
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !IsLabel(text))
            {
                texts.Add(new KeyValuePair<string, string>(go.name, Flat(text.text)));
            }
            // Ball icons (sign days, wheel slots) by sprite, and the wheel's turn.
            Image icon = go.GetComponent<Image>();
            if (icon != null && go.name.EndsWith("Ball"))
            {
                texts.Add(new KeyValuePair<string, string>(go.name, "icon " + (icon.sprite != null ? icon.sprite.name : "none")));
            }
            // The notice image LoadingScene.SwitchHeath picks by channel.
            if (icon != null && loader != null && icon == loader.m_Heath)
            {
                texts.Add(new KeyValuePair<string, string>(go.name, "sprite " + (icon.sprite != null ? icon.sprite.name : "none")));
            }
            // A juice splash (MenuController.ShowFruitJuice): its fruitImg's sprite and size.
            Juice juice = go.GetComponent<Juice>();
            if (juice != null)
            {
                Image splash = (Image)Kit.Get(juice, "fruitImg");
                texts.Add(new KeyValuePair<string, string>(go.name, "juice " + (splash.sprite != null ? splash.sprite.name : "none")
                    + ", scale " + F(splash.transform.localScale.x, "0.00")));
            }
            if (go.name == "Wheel")
            {
                texts.Add(new KeyValuePair<string, string>(go.name, "turned " + F(go.transform.localEulerAngles.z) + " deg"));
            }
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null)
            {
                texts.Add(new KeyValuePair<string, string>(go.name + " (3D)", Flat(mesh.text)));
            }
            if (IsPanel(go))
            {
                panels.Add(go.name);
            }
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable && TakesTaps(button))
            {
                Text label = go.transform.Find(go.name + "Label")?.GetComponent<Text>();
                // A shop circle whose cover is not clear is a locked ball.
                Image cover = go.transform.Find(go.name + "Cover")?.GetComponent<Image>();
                buttons.Add(go.name + (label != null && label.gameObject.activeSelf ? " [" + Flat(label.text) + "]" : "")
                    + (cover != null && cover.color.a > 0f ? " (locked)" : ""));
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled && toggle.interactable)
            {
                toggles.Add(go.name + " " + (toggle.isOn ? "on" : "off"));
            }
        }
        Out.WriteLine("show at " + F(Time.time, "0.00") + " s:");
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (KeyValuePair<string, string> t in texts)
        {
            seen[t.Key] = seen.TryGetValue(t.Key, out int k) ? k + 1 : 1;
            bool repeated = texts.Count(x => x.Key == t.Key) > 1;
            Out.WriteLine("  " + t.Key + (repeated ? " #" + seen[t.Key] : "") + ": " + t.Value);
        }
        Out.WriteLine("  panels: " + (panels.Count > 0 ? string.Join(", ", panels) : "-"));
        Out.WriteLine("  buttons: " + (buttons.Count > 0 ? string.Join(", ", buttons) : "-"));
        Out.WriteLine("  toggles: " + (toggles.Count > 0 ? string.Join(", ", toggles) : "-"));
        if (!string.IsNullOrEmpty(Host.LastGuiLabel))
        {
            Out.WriteLine("  gui label: " + Host.LastGuiLabel);
        }
    }

    static string Flat(string s)
    {
        return s == null ? "" : s.Replace("\n", "\\n");
    }

    // The ball, the pole's turn, and the next platforms' angles from the ball with the drag that
    // brings each under it (and its fruit or shooter, taken near their own place), its colour and
    // scale, measured on the game's own objects. "next 1" is the one the ball lands on when its hop
    // ends (the platforms slide one gap towards the ball each hop); "at the ball" is the one it
    // rests on or has just left. In the tutorial, whether turning is open and whether the ball waits
    // for the turn.
    static void Look()
    {
        GameController game = Object.FindObjectOfType<GameController>();
        if (game == null)
        {
            Out.WriteLine("look: no game yet (the MainScene is not loaded)");
            return;
        }
        Transform pole = (Transform)Kit.Get(game, "poleRotator");
        PlayerController player = (PlayerController)Kit.Get(game, "player");
        AppController app = (AppController)Kit.Get(game, "appController");
        Vector3 ball = player.transform.position;
        Vector3 axis = pole.position;
        float ballAngle = Angle(ball - axis);
        if (new Vector2(ball.x - axis.x, ball.y - axis.y).magnitude < 0.5f)
        {
            ballAngle = 270f;
        }
        float revolutions = (float)Kit.Get(game, "revolutionsToScreenWidths");
        bool inverted = app.controlsInverted;
        Out.WriteLine("look: ball at (" + F(ball.x, "0.00") + ", " + F(ball.y, "0.00") + ", " + F(ball.z, "0.00") + ")"
            + (player.gameObject.activeInHierarchy ? "" : " (hidden)") + ", pole turn " + F(pole.eulerAngles.z) + " deg"
            + (pole.gameObject.activeInHierarchy ? "" : " (hidden)") + (inverted ? ", controls inverted" : ""));
        // The marketing tools: the loaded background (size, scale), the tubes' meshes, the finger.
        SpriteRenderer bg = (SpriteRenderer)Kit.Get(game, "backgroundSprite");
        List<GameObject> tubes = (List<GameObject>)Kit.Get(game, "spawnedTubes");
        Out.WriteLine("  background " + (bg.gameObject.activeSelf ? "shown" : "hidden") + (bg.sprite == null ? "" : " "
            + bg.sprite.texture.width + "x" + bg.sprite.texture.height + " px, scale " + F(bg.transform.localScale.y, "0.##"))
            + ", tube meshes hidden " + tubes.Count(t => !t.GetComponentInChildren<MeshRenderer>(true).enabled) + "/" + tubes.Count
            + ", finger " + (((Transform)Kit.Get(game, "fingerTransform")).gameObject.activeSelf ? "shown" : "hidden"));
        List<PlatformController> platforms = game.GetSpawnedPlatforms();
        if (platforms == null)
        {
            Out.WriteLine("  no platforms");
            return;
        }
        // "next 1" is the platform the hop ends on: the one after the platform last landed on (the
        // game's own order, as MovePlatforms and the tutorial read it); at a round's start (no
        // landing yet, `completed` cleared by Setup) the one after the start platform.
        List<PlatformController> live = platforms.Where(p => p != null && p.gameObject.activeInHierarchy && !p.GetRecycled()).ToList();
        PlatformController lastLanded = player.GetLastPlatform();
        int next = lastLanded != null && lastLanded.completed && live.Contains(lastLanded) ? live.IndexOf(lastLanded) + 1 : 1;
        if (game.tutorialActive)
        {
            Out.WriteLine("  tutorial: turning " + (game.tutorialAllowRotation && game.tutorialPlatformsHit >= 2 ? "open" : "locked")
                + (game.tutorialMoving ? "" : ", the ball waits for next 1 to be centred"));
        }
        for (int i = Math.Max(0, next - 1); i < live.Count && i < next + 3; i++)
        {
            PlatformController p = live[i];
            if (i < next && Math.Abs(p.GetZPos() - ball.z) > 0.05f)
            {
                continue;
            }
            string what = (p.GetSpotEnabled() ? " fruit" + Aim(p.GetSpotPos() - axis, ballAngle, revolutions, inverted) : "")
                + (p.GetShooterEnabled() ? " shooter" + Aim(p.GetShooterPos() - axis, ballAngle, revolutions, inverted) : "")
                + (p.GetMovingEnabled() ? " moving" : "") + (p.isChecker ? " checker" : "") + (p.completed ? " landed" : "");
            // Its colour (the inner renderer's, as Setup and Revive set it) and scale (width x height).
            Color c = ((MeshRenderer)Kit.Get(p, "innerRenderer")).sharedMaterial.color;
            Vector3 size = ((Transform)Kit.Get(p, "platformInner")).localScale;
            Out.WriteLine("  " + (i < next ? "at the ball" : "next " + (i - next + 1)) + ": z " + F(p.GetZPos(), "0.00") + ", "
                + Aim(p.GetPos() - axis, ballAngle, revolutions, inverted).Substring(4) + what
                + ", colour (" + F(c.r, "0.00") + ", " + F(c.g, "0.00") + ", " + F(c.b, "0.00") + ", " + F(c.a, "0.00") + ")"
                + ", scale " + F(size.x, "0.00") + " x " + F(size.y, "0.00"));
        }
    }

    // "at D deg (centred|to the right|to the left), move DX": the angle from the ball and the drag
    // that brings it under the ball. GameController.OnDrag: DX pixels turn the pole by DX /
    // Screen.width * 360 * revolutionsToScreenWidths degrees, the other way with inverted controls.
    static string Aim(Vector3 v, float ballAngle, float revolutions, bool inverted)
    {
        float delta = Mathf.DeltaAngle(ballAngle, Angle(v));
        float dx = revolutions == 0f ? 0f : -delta * Screen.width / (revolutions * 360f) * (inverted ? -1f : 1f);
        return " at " + F(delta, "+0.0;-0.0;0.0") + " deg " + (Math.Abs(delta) < 0.5f ? "(centred)" : delta > 0 ? "to the right" : "to the left")
            + ", move " + Mathf.RoundToInt(dx);
    }

    // 0..360 degrees around the z axis.
    static float Angle(Vector3 v)
    {
        float a = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        return a < 0f ? a + 360f : a;
    }

    static void Prefs()
    {
        if (string.IsNullOrEmpty(Host.PrefsFile))
        {
            Out.WriteLine("prefs: kept in memory only (no --prefs file)");
        }
        else if (!File.Exists(Host.PrefsFile))
        {
            Out.WriteLine("prefs: " + Host.PrefsFile + " not written yet");
        }
        else
        {
            Out.WriteLine("prefs: " + Host.PrefsFile);
            Out.WriteLine(File.ReadAllText(Host.PrefsFile).TrimEnd());
        }
    }
}
