/*
 * Plays the example's scenes through Program.Execute with the commands a person would type, then
 * checks shown panels, texts, positions and saved scores. Engine, Input and PlayerPrefs keep their
 * state in statics and a file. Because of that, each test first resets the prefs file, the held
 * axes and the quit flag and restarts at Intro, and parallel runs are turned off. Most tests begin
 * with StartGame or PlayUntilHit to get past the menus and the countdown.
 */
using TMPro;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes with the typed commands, from the Intro scene and no saved scores.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every one. Keys need no
    /// reset, since each frame clears them.
    /// </summary>
    public GameTests()
    {
        File.Delete("PlayerPrefs.json");
        Input.axes.Clear();
        Engine.quit = false;
        Program.Start();
    }

    static void Run(params string[] commands)
    {
        foreach (var command in commands) Program.Execute(command);
    }

    static GameObject Find(string name) => Engine.objects.First(o => o.name == name);

    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

    static bool Shown(string name) => Find(name).activeInHierarchy;

    /// <summary>
    /// Null when there is none; throws if two exist, so these checks also fail on a duplicate.
    /// </summary>
    static GameObject Player => Engine.objects.SingleOrDefault(o => o.GetComponent<Player>() != null);

    static GameObject Obstacle => Engine.objects.SingleOrDefault(o => o.GetComponent<BadObject>() != null);

    /// <summary>
    /// Each child of List is a row, and its texts are joined by spaces in child order, as "1 7
    /// 00:20:0 bea".
    /// </summary>
    static string[] Rows() => Find("List").transform.Cast<Transform>()
        .Select(row => string.Join(" ", row.Cast<Transform>().Select(text => text.GetComponent<TextMeshProUGUI>().text))).ToArray();

    static void SaveHighscore(string json)
    {
        PlayerPrefs.SetString("highscore", json);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Escape skips the intro at once; the 5.1 s wait is 306 frames, enough for the five-second
    /// countdown to end.
    /// </summary>
    static void StartGame(int speed = 2) =>
        Run("key Escape", $"click SetSpeed {speed}", "click showSelectMenu", "click InitiateGameWithPlayer 1", "wait 5.1");

    // The player stays in the middle, where about every second obstacle hits it.
    static void PlayUntilHit()
    {
        StartGame();
        for (int second = 0; second < 300 && !Shown("Game Over Screen"); second++) Run("wait 1");
        Assert.True(Shown("Game Over Screen"));
    }

    [Fact]
    public void IntroLoadsTheGameAfterTwentySecondsOrAtOnceOnEscape()
    {
        // 19.9 s is 1194 frames, short of 20 s; the 0.2 s after it brings the total to 20.1 s.
        Run("wait 19.9");
        Assert.Equal("Intro", Engine.scene);
        Run("wait 0.2");
        Assert.Equal("Game", Engine.scene);
        Program.Start();
        Run("key Escape");
        Assert.Equal("Game", Engine.scene);
        // A load kills every object and reruns the builder, so loading Intro again gives a new
        // ChangeScene.
        Program.Start();
        var intro = Find("Intro").GetComponent<ChangeScene>();
        intro.NewLevel = "Intro";
        Run("key Escape");
        Assert.NotSame(intro, Find("Intro").GetComponent<ChangeScene>());
    }

    [Fact]
    public void MenuButtonsShowTheirMenuWhileTheMainMenuHides()
    {
        Run("key Escape", "click showHighscore");
        Assert.True(Shown("Highscore Menu") && !Shown("Main Menu"));
        Run("click showMainMenu");
        Assert.True(Shown("Main Menu") && !Shown("Highscore Menu"));
        Run("click showSelectMenu");
        Assert.True(Shown("Select Menu") && !Shown("Main Menu"));
    }

    [Fact]
    public void SpeedSetsTheObstaclesGravity()
    {
        // The expected gravity scale is a quarter of the speed.
        foreach (var (speed, gravity) in new[] { (1, 0.25f), (2, 0.5f), (3, 0.75f), (4, 1f) })
        {
            Program.Start();
            StartGame(speed);
            Assert.Equal(gravity, Obstacle.GetComponent<Rigidbody2D>().gravityScale);
        }
    }

    [Fact]
    public void PickingAPlayerCountsDownThenPlacesIt()
    {
        Run("key Escape", "click showSelectMenu", "click InitiateGameWithPlayer 2");
        Assert.True(Shown("Stats") && Shown("Countdown") && !Shown("Select Menu"));
        Assert.True(Find("GameManager").GetComponent<AudioSource>().isPlaying);
        // No frame has run since the pick, so the count still shows 5.
        Assert.Equal("5", Text("Countdown"));
        Run("wait 5");
        Assert.False(Shown("Countdown"));
        Assert.Equal("Player 2", Player.name);
        Assert.Equal(new Vector3(0, -3.5f, 0), Player.transform.position);
    }

    [Fact]
    public void CountdownColoursAtFiveThreeTwoAndOne()
    {
        Run("key Escape", "click showSelectMenu", "click InitiateGameWithPlayer 0");
        var countdown = Find("Countdown").GetComponent<TextMeshProUGUI>();
        // The waits add up to 0, 2, 3 and 4 s after the pick, and "wait 0" runs no frame. Colours
        // are compared exactly, 0.84f included.
        foreach (var (wait, shown, colour) in new[] { (0, "5", Color.cyan), (2, "3", new Color(0.84f, 1f, 0f)), (1, "2", Color.magenta), (1, "1", Color.red) })
        {
            Run($"wait {wait}");
            Assert.Equal((shown, colour), (countdown.text, countdown.color));
        }
    }

    [Fact]
    public void ObstaclesFallOneAtATimeTurningInTurnAndScoreWhenTheyLeave()
    {
        // Held left, the player goes to the left border near x -4.5, with its right edge at -4. An
        // obstacle 1.5 wide spawned at x ≥ -3 reaches left only to -3.75, so this run sees no hit.
        Run("axis -1");
        StartGame();
        var first = Obstacle;
        Assert.StartsWith("Obstacle", first.name);
        Assert.InRange(first.transform.position.x, -3, 2);
        Assert.InRange(first.transform.position.y, 6.9f, 7);
        Run("wait 0.5");
        var turn = Math.Sign(first.transform.eulerAngles.z);
        Assert.NotEqual(0, turn);
        Run("wait 2.5");
        // The overloaded == makes a destroyed object equal null.
        Assert.True(first == null);
        Assert.Equal("1", Text("Points"));
        // About 3.1 s of play have passed since the countdown ended: 0.1 + 0.5 + 2.5.
        Assert.StartsWith("00:03:", Text("Timer"));
        Assert.Equal(-turn, Math.Sign(Obstacle.transform.eulerAngles.z));
    }

    [Fact]
    public void TimerShowsMinutesSecondsAndTenths()
    {
        Run("axis -1");
        StartGame();
        // With the 0.1 s from StartGame, 61.25 s of play show as 01:01:2.
        Run("wait 61.15");
        Assert.Equal("01:01:2", Text("Timer"));
    }

    [Fact]
    public void PlayerSlidesAtSixUnitsASecond()
    {
        StartGame();
        Run("axis 1", "wait 0.5");
        // 30 frames at 6 units a second make 3, checked to one decimal place.
        Assert.Equal(3, Player.transform.position.x, 1);
    }

    [Fact]
    public void PlayerStopsAtABorderAndLeavesItOnlyTheOtherWay()
    {
        StartGame();
        Run("axis 1", "wait 1");
        var stop = Player.transform.position.x;
        // Six units a second would reach x 6, but the player's right edge, half a unit out, meets
        // the border's inner edge at 5.
        Assert.InRange(stop, 4.4f, 4.6f);
        Run("wait 0.5");
        Assert.Equal(stop, Player.transform.position.x);
        Run("axis -1", "wait 0.2");
        Assert.True(Player.transform.position.x < stop - 1);
    }

    [Fact]
    public void AHitEndsTheGameAndFreezesIt()
    {
        PlayUntilHit();
        // The axes were cleared before the test, so the player has stayed at x 0; a further second
        // of input and time must change none of these values.
        var shown = (Text("Timer"), Text("Points"), Obstacle.transform.position);
        Run("axis 1", "wait 1");
        Assert.False(Find("GameManager").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(shown, (Text("Timer"), Text("Points"), Obstacle.transform.position));
        Assert.Null(Obstacle.GetComponent<Rigidbody2D>());
        Assert.Equal(0, Player.transform.position.x);
    }

    [Fact]
    public void AnEmptyNameIsRefused()
    {
        PlayUntilHit();
        Run("type", "click addScore");
        var message = Find("Message").GetComponent<TextMeshProUGUI>();
        Assert.Equal(("Kein Name angegeben!", Color.red), (message.text, message.color));
        Assert.True(Shown("Game Over Screen"));
        Assert.False(PlayerPrefs.HasKey("highscore"));
    }

    [Fact]
    public void AnEnteredScoreIsSavedAfterTheEarlierOnes()
    {
        // The list is saved in entry order, so the new score must come after the earlier one.
        SaveHighscore("""{"highscore":[{"points":70,"name":"bea","time":"02:00:0"}]}""");
        PlayUntilHit();
        var played = (Text("Points"), Text("Timer"));
        Run("type anna", "click addScore");
        var saved = JsonUtility.FromJson<Highscores>(PlayerPrefs.GetString("highscore")).highscore;
        Assert.Equal(new[] { "bea", "anna" }, saved.Select(score => score.name));
        Assert.Equal(played, (saved[1].points.ToString(), saved[1].time));
        Assert.True(Shown("Main Menu"));
        Assert.Equal(("00:00:0", "0"), (Text("Timer"), Text("Points")));
    }

    [Fact]
    public void HighscoreMenuListsTheScoresSavedBefore()
    {
        SaveHighscore("""{"highscore":[{"points":7,"name":"bea","time":"00:20:0"}]}""");
        Run("key Escape", "click showHighscore");
        Assert.Equal(new[] { "1 7 00:20:0 bea" }, Rows());
    }

    [Fact]
    public void HighscoreIsEmptyWithNothingSavedThenOrderedByPointsWithoutDuplicates()
    {
        Run("key Escape", "click showHighscore");
        Assert.Empty(Rows());
        SaveHighscore("""{"highscore":[{"points":2,"name":"a","time":"t"},{"points":9,"name":"b","time":"t"},{"points":5,"name":"c","time":"t"}]}""");
        // Showing the list twice must rebuild it rather than add rows: three rows, highest points
        // first.
        Run("click showMainMenu", "click showHighscore", "click showMainMenu", "click showHighscore");
        Assert.Equal(new[] { "1 9 t b", "2 5 t c", "3 2 t a" }, Rows());
    }

    [Fact]
    public void BackFromGameOverClearsTheGameAndShowsTheMainMenu()
    {
        PlayUntilHit();
        Run("click reset");
        Assert.Equal(("00:00:0", "0"), (Text("Timer"), Text("Points")));
        Assert.True(Shown("Main Menu") && !Shown("Game Over Screen") && !Shown("Stats"));
        Assert.Null(Player);
        Assert.Null(Obstacle);
    }

    [Fact]
    public void ExitQuits()
    {
        Run("key Escape", "click exit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void InstanceIsTheScenesGameManager()
    {
        Run("key Escape");
        Assert.Same(Find("GameManager").GetComponent<GameManager>(), GameManager.Instance());
    }
}
