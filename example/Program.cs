// The start: the Unity host's part. Builds the scene that the Unity scene and Resources would hold, from blank
// placeholders, and runs the player loop on typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Spine;

/// <summary>
/// Program is both the console host and the scene builder the tests reuse: the tests call Build and
/// Command directly and read the scene through the static player field.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every simulated frame advances the clock by this many seconds, so one second of game time is
    /// 50 frames.
    /// </summary>
    const float FrameTime = 0.02f;
    public static PlayerControl player;
    /// <summary>
    /// Kept so the "defence" command can call the button's pointer handlers itself, since nothing
    /// here dispatches pointer events to UI objects.
    /// </summary>
    static DeffenceButton deffenceButton;

    public static void Main()
    {
        Build();
        string line;
        // The loop ends when input runs out or when a script calls Application.Quit, which sets
        // Application.quit. Each command's printout and status line are written before the next
        // line is read.
        while (!Application.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Command(line));
        }
    }

    // The scene, started by its first frame.
    public static void Build()
    {
        // Reset comes first so Build can run again on a used scene, as the tests do before each
        // case. It destroys the old objects and empties prefs and prefabs.
        PlayerLoop.Reset();
        // These prefs are the run's starting values. The first test expects heart, mana and
        // timesai to equal them after the first second.
        PlayerPrefs.SetFloat("hp", 100);
        PlayerPrefs.SetFloat("mana", 100);
        PlayerPrefs.SetFloat("saiyan", 10);

        Camera camera = Make("Main Camera", 0, 0).AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        // An orthographic size of 5 over 480 pixels of height gives 2*5/480, about 0.0208 world
        // units per pixel, or 48 pixels per unit. The screen centre (400, 240) maps to world (0,
        // 0), since the camera sits at x 0, y 0.
        camera.orthographicSize = 5;
        camera.pixelWidth = 800;
        camera.pixelHeight = 480;
        camera.gameObject.AddComponent<CameraEffect>();
        Make("Joystick", 0, 0).AddComponent<GeekGame.Input.JoystickMove>();

        GameObject body = Make("Player", -5, 0);
        body.AddComponent<Rigidbody2D>();
        // The player's 1x1 box at x -5 is what pickups and enemies spawned at -5 0 overlap, which
        // sends them OnTriggerEnter2D in the next frame.
        Box(body, 1, 1);
        player = body.AddComponent<PlayerControl>();
        player.speed = 5;
        player._ske = body.AddComponent<SkeletonAnimation>();
        player.audiS = body.AddComponent<AudioSource>();
        player.skill1 = Make("skill1", -4, 0, body);
        player.lb = Make("Score", -6, 4.5f).AddComponent<UILabel>();
        player.lbGold = Make("Gold", 6, 4.5f).AddComponent<UILabel>();
        player.PanelPlay = Make("PanelPlay", 0, 0);
        player.PanelEff = Make("PanelEff", 0, 0);
        player.PanelOver = Make("PanelOver", 0, 0);
        player.PanelOver.SetActive(false);
        player.SaiyanButton = Make("SaiyanButton", 7, -4, player.PanelPlay);
        player.SaiyanButton.AddComponent<UISprite>();
        // Make takes world coordinates even for a child. EffSkillKame at world -3 under the body
        // at -5 is stored 2 units to the right of the body, so it follows the player.
        player.EffNor = Make("EffNor", -5, 0, body);
        player.EffSaiyan = Make("EffSaiyan", -5, 0, body);
        player.EffSkillKame = Make("EffSkillKame", -3, 0, body);
        player.EffSkillKame.AddComponent<Animator>();
        player.EffSkillNagaUltimate = Make("EffSkillNagaUltimate", -3, 0, body);
        player.spawmenemy2 = Make("spawmenemy2", 8, 0);
        // spawmenemy2 starts inactive. The first test expects it to be on after 61 seconds of
        // play.
        player.spawmenemy2.SetActive(false);
        deffenceButton = Make("DeffenceButton", 7, -2, player.PanelPlay).AddComponent<DeffenceButton>();

        GameObject shield = Make("Deffence", -3.5f, 0, body);
        Box(shield, 1, 2);
        // The shield is a 1x2 box 1.5 units ahead of the player and is inactive until defending.
        // With dame 10, the test sees heart drop from 100 to 90 when an enemy meets it.
        shield.AddComponent<DefenceCol>().dame = 10;
        shield.SetActive(false);
        // The shield reaches the controller only through its private Deffence field, set here as
        // the scene loader would set it.
        Serialize(Make("DeffenceController", 0, 0).AddComponent<DeffenceController>(), "Deffence", shield);

        foreach (string name in new[] { "effng", "effS", "effDau", "coinEff", "norskill3", "saiyanskill3", "boss" })
        {
            // Store takes each prefab out of the scene's object list, so it gets no frames and
            // shows up only through Instantiate copies.
            Resources.Store(name, Make(name, 0, 0));
        }
        foreach (string name in new[] { "norskill1", "saiyanskill1" })
        {
            Resources.Store(name, Make(name, 0, 0).AddComponent<Rigidbody2D>().gameObject);
        }
        GameObject naga = Make("Naga", 0, 0);
        // The value's runtime type must match the field's type, so the float literal 6f is needed
        // here and not the int 6.
        Serialize(naga.AddComponent<NagaMove>(), "speedMove", 6f);
        Resources.Store("Naga", naga);
        GameObject tele = Make("tele", 0, 0);
        // The telecontrol sits on a child, which is why the test reaches it with
        // GetComponentInChildren on the clone.
        Make("teleEff", 0, 0, tele).AddComponent<telecontrol>();
        Resources.Store("tele", tele);
        // This Load must come after the loop above has stored "boss", or the spawner's field would
        // get null.
        Serialize(Make("SpawmBoss", 6, 3).AddComponent<SpawmBoss>(), "boss", Resources.Load("boss"));

        GameObject drag = Make("Drag", 0, 3);
        drag.AddComponent<Drag>();
        // Drag and DraggingScript get a plain Collider, the kind Physics.Raycast tests. DragScript
        // below gets a CircleCollider2D, the kind Physics2D sees.
        drag.AddComponent<Collider>().size = new Vector3(1, 1);
        // Drag, DragDrop and DraggingScript carry this tag; the DraggingLeavesWhatItMayNotMove
        // test shows untagged objects are not moved.
        drag.tag = "TouchController";
        GameObject dragDrop = Make("DragDrop", 3, 3);
        dragDrop.AddComponent<DragDrop>().target = dragDrop;
        dragDrop.tag = "TouchController";
        GameObject dragScript = Make("DragScript", 0, -3);
        dragScript.AddComponent<Rigidbody2D>();
        dragScript.AddComponent<CircleCollider2D>().size = new Vector3(1, 1);
        dragScript.AddComponent<DragScript>();
        GameObject dragging = Make("DraggingScript", 3, -3);
        dragging.AddComponent<DraggingScript>();
        dragging.AddComponent<Collider>().size = new Vector3(1, 1);
        dragging.tag = "TouchController";
        GameObject touchDrag = Make("TouchDrag", 6, -3);
        Box(touchDrag, 1, 1);
        touchDrag.AddComponent<TouchDrag>();
        PlayerLoop.Frame(FrameTime);
    }

    // Runs one command and the frames it takes (one, or those of a wait); returns what it printed and the status line.
    public static string Command(string line)
    {
        // Runs of spaces are dropped. An empty line yields "" as the command word and falls to the
        // unknown-command reply.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        string listed = "";
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "pref": PlayerPrefs.SetFloat(words[1], Number(words[2])); break;
                // Seconds become frames by rounding, so "wait 1" runs 50 frames. "wait 0.01" gives
                // Math.Round(0.5), which rounds to even (0), so no frame runs.
                case "wait": frames = (int)Math.Round(Number(words[1]) / FrameTime); break;
                case "key":
                    // The key name is matched case-sensitively, so "space" throws
                    // ArgumentException and gets the cannot-read reply.
                    KeyCode key = Enum.Parse<KeyCode>(words[1]);
                    // Down and up are both set for the same single frame, and Frame clears them at
                    // its end.
                    Input.keysDown.Add(key);
                    Input.keysUp.Add(key);
                    break;
                // The method named by the second word is called on every script of the player
                // object, and only while the play panel is shown. After death the panel is hidden,
                // so clicks do nothing.
                case "click": if (player.PanelPlay.activeInHierarchy) player.SendMessage(words[1]); break;
                case "defence":
                    // Any word other than "down" counts as a release.
                    if (words[1] == "down") deffenceButton.OnPointerDown(new PointerEventData());
                    else deffenceButton.OnPointerUp(new PointerEventData());
                    break;
                case "joystick":
                    // instance is set when the joystick's Awake runs, which AddComponent in Build
                    // triggers.
                    GeekGame.Input.JoystickMove.instance.H = Number(words[1]);
                    GeekGame.Input.JoystickMove.instance.V = Number(words[2]);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[2]), Number(words[3]));
                    // "down" sets down and held, "up" sets only up, and any other word (such as
                    // "drag") sets only held. Coordinates are screen pixels.
                    Input.mouseDown = words[1] == "down";
                    Input.mouseHeld = words[1] != "up";
                    Input.mouseUp = words[1] == "up";
                    break;
                case "touch":
                    // Exactly one touch, with its phase matched case-insensitively. The mouse
                    // position is moved to the same spot, so scripts that read either one see it.
                    Input.touches = new[] { new Touch { position = new Vector2(Number(words[2]), Number(words[3])), phase = Enum.Parse<TouchPhase>(words[1], true) } };
                    Input.mousePosition = Input.touches[0].position;
                    break;
                case "spawn":
                    GameObject spawned = Make(words[1], Number(words[2]), Number(words[3]));
                    // The spawned object's tag is its own name. For example, "spawn daumana -5 0"
                    // gives a 1x1 box tagged daumana that overlaps the player at -5.
                    spawned.tag = words[1];
                    Box(spawned, 1, 1);
                    break;
                case "shake": CameraEffect.Instance.ShakeCam(Number(words[1]), Number(words[2])); break;
                case "list":
                    // One line per scene object: name, on or off, and x and y with up to two
                    // decimals, always written with a dot.
                    listed = string.Concat(PlayerLoop.objects.Select(o => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:0.##} {3:0.##}\n",
                        o.name, o.activeInHierarchy ? "on" : "off", o.transform.position.x, o.transform.position.y)));
                    break;
                // An unknown command returns here, before the frame loop, so no time passes.
                default: return "unknown command: " + line;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            return "cannot read: " + line;
        }
        // The frames run after the command has set its input, so this frame's Update sees it
        // before Input.Clear empties it.
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Frame(FrameTime);
        }
        Vector3 p = player.transform.position;
        // The status line is appended after any listing. The level shows "-" until a level is
        // loaded.
        return listed + string.Format(CultureInfo.InvariantCulture, "score {0} | gold {1} | heart {2:0.#} | mana {3:0.#} | {4} {5} {6} | player {7:0.##} {8:0.##} | level {9}",
            player.lb.text, player.lbGold.text, PlayerControl.heart, PlayerControl.mana, player._stt, player._sai, player._pos, p.x, p.y, Application.loadedLevel ?? "-");
    }

    static GameObject Make(string name, float x, float y, GameObject parent = null)
    {
        GameObject obj = new GameObject(name);
        // The parent is set before the position, so the Transform setter turns the world position
        // (x, y) into an offset from the parent.
        if (parent != null) obj.transform.parent = parent.transform;
        obj.transform.position = new Vector3(x, y);
        return obj;
    }

    static void Box(GameObject obj, float width, float height)
    {
        obj.AddComponent<BoxCollider2D>().size = new Vector3(width, height);
    }

    // As Unity's loader sets a [SerializeField] private field.
    static void Serialize(Component component, string field, object value)
    {
        // Only a non-public instance field is found. A public or misspelled name makes GetField
        // return null, and SetValue then throws NullReferenceException.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }

    static float Number(string text)
    {
        // The invariant culture makes a dot the decimal mark whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
