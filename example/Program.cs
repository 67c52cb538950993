// The host's part, as the engine and its scene files would do it: builds the Intro and Game scenes
// in code, runs frames of 1/60 s, and plays the typed commands. Buttons are named after the
// GameManager method they call, on GameManager.Instance(). Blank placeholders only: nothing is drawn.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// One frame's length; every command that runs frames steps by it, so "wait 0.5" runs
    /// Math.Round(0.5 * 60) = 30 frames.
    /// </summary>
    const float frame = 1 / 60f;

    public static void Main()
    {
        Start();
        Console.WriteLine("commands: wait S | key Escape | axis V | type TEXT | click METHOD [N]");
        Show();
        // Reads until the input ends (ReadLine gives null) or an exit sets Engine.quit; the screen
        // is printed after every line, even one that failed.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
        {
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("can't: " + e.Message);
            }
            Show();
        }
    }

    public static void Start()
    {
        // Scene builders are stored by name and run only when a load completes at the end of a
        // frame. The Intro scene is a single object whose ChangeScene gets "Game" as its next
        // level.
        Engine.scenes["Intro"] = () => new GameObject("Intro").AddComponent<ChangeScene>().NewLevel = "Game";
        Engine.scenes["Game"] = BuildGame;
        // LoadScene only records the name. The zero-length frame is what clears any objects and
        // builds Intro, so Start can be called again to restart.
        SceneManager.LoadScene("Intro");
        Engine.Frame(0);
    }

    public static void Execute(string line)
    {
        // Splits once, so the argument keeps its spaces ("type anna lee" types "anna lee"). A
        // blank line gives an empty command word and falls to the default case.
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // Frames are counted by rounding, so "wait 5.1" runs 306 frames and "wait 0" runs
                // none. A quit stops the rest.
                for (var i = Math.Round(float.Parse(argument) / frame); i > 0 && !Engine.quit; i--) Engine.Frame(frame);
                break;
            case "key":
                // The key counts as down for this one frame only, because Frame clears keysDown at
                // its end.
                Input.keysDown.Add(Enum.Parse<KeyCode>(argument));
                Engine.Frame(frame);
                break;
            case "axis":
                // No frame runs here; the value holds for all later frames until it is set again.
                Input.axes["Horizontal"] = float.Parse(argument);
                break;
            case "type":
                // Goes to the first input field among all objects, whether shown or not.
                Find<TMP_InputField>().text = argument;
                break;
            case "click":
                var call = argument.Split(' ');
                // A click is refused unless an active object's name holds ": METHOD", that is, one
                // of the buttons built below is on screen. The words after the method are passed
                // as int arguments, so "click SetSpeed 2" calls SetSpeed(2).
                if (!Engine.objects.Any(o => o.activeInHierarchy && o.name.Contains(": " + call[0])))
                    throw new InvalidOperationException("no button shown calls " + call[0]);
                typeof(GameManager).GetMethod(call[0]).Invoke(GameManager.Instance(), call.Skip(1).Select(n => (object)int.Parse(n)).ToArray());
                Engine.Frame(frame);
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static T Find<T>() where T : Component => Engine.objects.Select(o => o.GetComponent<T>()).First(c => c != null);

    /// <summary>
    /// Fills GameManager's private fields by name, as a loaded scene would. The templates sit under
    /// the inactive Prefabs object, so they get no Start, Update or trigger messages; a copy made
    /// from them with no parent is active.
    /// </summary>
    static void BuildGame()
    {
        var prefabs = Add("Prefabs", null, false);
        var managerObject = Add("GameManager");
        // The manager goes onto an active object, so its Awake runs here, before any of the Set
        // calls below.
        var manager = managerObject.AddComponent<GameManager>();
        Set(manager, "audioSource", managerObject.AddComponent<AudioSource>());
        // Each button is a child named "Label: Method", which is the name the click command
        // checks; text after the method, such as "1|2|3", is only part of that name.
        Set(manager, "mainMenu", Add("Main Menu", null, true, "Play: showSelectMenu", "Highscore: showHighscore", "Speed: SetSpeed 1|2|3", "Exit: exit"));
        var highscoreMenu = Add("Highscore Menu", null, false, "Back: showMainMenu");
        Set(manager, "highscoreMenu", highscoreMenu);
        Set(manager, "highscoreList", Add("List", highscoreMenu));
        Set(manager, "selectMenu", Add("Select Menu", null, false, "Player: InitiateGameWithPlayer 0|1|2"));
        var stats = Add("Stats", null, false);
        Set(manager, "stats", stats);
        Set(manager, "timerGUI", Text("Timer", stats));
        Set(manager, "pointsGUI", Text("Points", stats));
        var countdown = Text("Countdown", null);
        countdown.gameObject.SetActive(false);
        Set(manager, "countdownText", countdown);
        var gameOverScreen = Add("Game Over Screen", null, false, "Enter: addScore", "Back: reset");
        Set(manager, "gameOverScreen", gameOverScreen);
        Set(manager, "scoreInputField", Add("Name", gameOverScreen).AddComponent<TMP_InputField>());
        Set(manager, "scoreMessage", Text("Message", gameOverScreen));
        Set(manager, "playerObjects", new[] { Body("Player 0", prefabs), Body("Player 1", prefabs), Body("Player 2", prefabs) });
        Set(manager, "badObjects", new[] { Body("Obstacle 0", prefabs, 1.5f), Body("Obstacle 1", prefabs, 1.5f) });
        var row = Add("Score", prefabs);
        var entry = row.AddComponent<ScoreEntry>();
        // The four texts become the row's children in this order, rank first.
        foreach (var field in new[] { "rank", "points", "time", "name" }) Set(entry, field, Text(field, row));
        Set(manager, "scorePrefab", row);
        // The play field, from y 5 down to -5, with a border on either side.
        Body("Background", null, 12, 10);
        // Width 1 at x ±5.5 puts the borders' inner edges at x ±5.
        Body("Border", null, 1, 10).transform.position = new Vector3(-5.5f, 0, 0);
        Body("Border", null, 1, 10).transform.position = new Vector3(5.5f, 0, 0);
    }

    static GameObject Add(string name, GameObject parent = null, bool active = true, params string[] buttons)
    {
        var added = new GameObject(name);
        added.transform.parent = parent?.transform;
        added.SetActive(active);
        foreach (var button in buttons) Add(button, added);
        return added;
    }

    static TextMeshProUGUI Text(string name, GameObject parent) => Add(name, parent).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// A collider takes its box from position and scale, so width and height here are the body's
    /// size.
    /// </summary>
    static GameObject Body(string name, GameObject parent, float width = 1, float height = 1)
    {
        var body = Add(name, parent);
        body.transform.localScale = new Vector3(width, height, 1);
        body.AddComponent<Collider2D>();
        return body;
    }

    // As the engine's loader fills a [SerializeField].
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    // The screen as text: the shown panels and texts, the music, and where the player and the obstacle are.
    static void Show()
    {
        Console.WriteLine($"-- {Engine.scene} --");
        // Starts from root objects without a collider, so the background and borders stay off the
        // printout; an inactive root such as Prefabs prints nothing.
        foreach (var shown in Engine.objects.Where(o => o.transform.parent == null && o.GetComponent<Collider2D>() == null)) Show(shown, "");
        foreach (var moving in Engine.objects.Where(o => o.GetComponent<Player>() != null || o.GetComponent<BadObject>() != null))
            Console.WriteLine($"{moving.name} at {moving.transform.position}, turned {moving.transform.eulerAngles.z:0}");
    }

    static void Show(GameObject shown, string indent)
    {
        // An inactive object hides its whole subtree, which is how the panels are hidden.
        if (!shown.activeSelf) return;
        var text = shown.GetComponent<TextMeshProUGUI>();
        var field = shown.GetComponent<TMP_InputField>();
        var audio = shown.GetComponent<AudioSource>();
        Console.WriteLine(indent + shown.name
            + (text == null ? "" : ": " + text.text + (text.color.Equals(default(Color)) ? "" : " in " + text.color))
            + (field == null ? "" : ": [" + field.text + "]")
            + (audio == null ? "" : audio.isPlaying ? " (music playing)" : " (no music)"));
        foreach (Transform child in shown.transform) Show(child.gameObject, indent + "  ");
    }
}
