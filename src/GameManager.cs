using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Manages everything related to the logic of the game. 
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] playerObjects;
    
    [SerializeField]
    private GameObject[] badObjects;
    
    [SerializeField]
    private GameObject mainMenu;
    
    [SerializeField]
    private GameObject highscoreMenu;
    
    [SerializeField]
    private GameObject selectMenu;
    
    [SerializeField]
    private GameObject stats;
    
    [SerializeField]
    private GameObject gameOverScreen;

    // Audio
    [SerializeField]
    private AudioSource audioSource;

    // Highscore
    [SerializeField]
    private TMP_InputField scoreInputField;
    
    [SerializeField]
    private TextMeshProUGUI scoreMessage;
    
    private List<Score> highscore = new List<Score>();
    
    [SerializeField]
    private GameObject highscoreList;
    
    [SerializeField]
    private GameObject scorePrefab;

    // Timer
    [SerializeField]
    private TextMeshProUGUI countdownText;
    
    private bool gameIsRunning = false;
    
    private bool gameOver = false;
    
    private GameObject selectedPlayer;
    
    private GameObject badObject;
    
    private int lastSelected = -1;
    
    private int playerId = 1;

    private int speed = 2;

    private int points = 0;

    private System.Random random = new System.Random();

    private static GameManager instance;

    private float timer;
    
    private float startTimer;

    [SerializeField]
    private TextMeshProUGUI timerGUI;
    
    [SerializeField]
    private TextMeshProUGUI pointsGUI;
    
    // Returns the Singleton Reference
    public static GameManager Instance()
    {
        return instance;
    }

    // Awake is called when the script instance is being loaded
    void Awake()
    {
        instance = this;
    }

    // Exit-Button Action
    public void exit(){
        Application.Quit();
    }

    // Called when a BadObject awards a point
    public void AddPoint(){
        points++;
    }

    /// <summary>
    /// Show highscore menu and hide main menu before loading and displaying the highscore.
    /// </summary>
    public void showHighscore(){
        mainMenu.SetActive(false);
        highscoreMenu.SetActive(true);
        loadHighscore();
    }

    // Hide highscore menu and display main menu
    public void showMainMenu(){
        mainMenu.SetActive(true);
        highscoreMenu.SetActive(false);
    }

    // Display player select menu and hide main menu
    public void showSelectMenu(){
        selectMenu.SetActive(true);
        mainMenu.SetActive(false);
    }

    /// <summary>
    /// Loads the stored highscore into the game.
    /// </summary>
    private void loadHighscore(){
        if(PlayerPrefs.HasKey("highscore")){
            foreach (Transform child in highscoreList.transform)
            {
                // Clears old rows first so repeated visits do not duplicate entries.
                GameObject.Destroy(child.gameObject);
            }
            // Load the stored highscore into the highscore List object.
            Highscores data = JsonUtility.FromJson<Highscores>(PlayerPrefs.GetString("highscore"));
            // Order highscore by points in descending order
            data.highscore = data.highscore.OrderBy(entry => entry.points).Reverse().ToList();
            // The list is kept so addScore can append and save the full set.
            highscore = data.highscore;
            // Create GameObject for each Score object loaded and set the id
            int id = 1;
            foreach(Score s in highscore){
                GameObject scoreObject = Instantiate(scorePrefab, highscoreList.transform);
                scoreObject.GetComponent<ScoreEntry>().setData(id, s.points, s.time, s.name);
                id++;
            }
        }else{
            // With no saved key the list starts empty, and the first save creates the key.
            highscore = new List<Score>();
        }
    }

    /// <summary>
    /// Save highscore to PlayerPrefs
    /// </summary>
    private void saveHighscore(){
        // JsonUtility cannot serialize a bare List, so it is wrapped in Highscores.
        Highscores data = new Highscores(){highscore = highscore};
        string json = JsonUtility.ToJson(data);
        PlayerPrefs.SetString("highscore", json);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds current player to the highscore if user gave a name.
    /// </summary>
    public void addScore(){
        // Only an empty name is rejected; whitespace-only names are accepted.
        if(scoreInputField.text.Length == 0){
            scoreMessage.text = "Kein Name angegeben!";
            scoreMessage.color = Color.red;
        }else{
            scoreMessage.text = "Eingetragen!";
            scoreMessage.color = Color.cyan;
            mainMenu.SetActive(true);
            // Captures points and time before reset clears them.
            Score s = new Score(){ name = scoreInputField.text, points = points, time = getTimeString()};
            // Reloads stored entries so the new score is appended to what is on disk, not to an
            // empty list.
            loadHighscore();
            highscore.Add(s);
            saveHighscore();
            scoreMessage.text = "";
            scoreInputField.text = "";
            reset();
        }
    }

    // Returns whether the game is currently running
    public bool isRunning(){
        return gameIsRunning;
    }

    // Pause game
    private void pauseGame(){
        gameIsRunning = false;
    }

    // Resume Game
    private void continueGame(){
        gameIsRunning = true;
    }

    // Resets the game and returns to the main menu
    public void reset(){
        timer = 0;
        points = 0;
        gameOver = false;
        mainMenu.SetActive(true);
        gameOverScreen.SetActive(false);
        stats.SetActive(false);
        UpdateGUI();
        Debug.Log("Reset");
        // Destroy on a null reference is ignored, so reset is usable whether or not a game ever
        // started.
        Destroy(selectedPlayer);
        Destroy(badObject);
    }

    /// <summary>
    /// Called when a player character hits and obstacle. Switches the game into game over mode and wait for user input.
    /// </summary>
    public void PlayerIsHit(){
        Debug.Log("Player is hit!");
        // Stops obstacles rotating and freezes player input; BadObject strips its Rigidbody on the
        // next frame.
        gameIsRunning = false;
        gameOver = true;
        gameOverScreen.SetActive(true);
        audioSource.Stop();
    }

    /// <summary>
    /// Called when starting button is pressed. Initializes game start with countdown
    /// </summary>
    /// <param name="playerId"></param>
    public void InitiateGameWithPlayer(int playerId){
        this.playerId = playerId;
        // Five seconds of countdown; Update spawns the player once it reaches zero.
        startTimer = 5f;
        stats.SetActive(true);
        selectMenu.SetActive(false);
        audioSource.Play();
        countdownText.gameObject.SetActive(true);
    }

    /// <summary>
    /// STarts the game by spawning selected player character.
    /// </summary>
    /// <param name="playerId"></param>
    public void StartGameWithPlayer(int playerId){
        // playerId indexes playerObjects directly, so it must be within 0..Length-1.
        selectedPlayer = Instantiate(playerObjects[playerId], new Vector3(0, -3.5f, 0), Quaternion.identity);
        selectedPlayer.AddComponent<Player>().setGameManager(this);
        gameIsRunning = true;
    }

    // Update is called once per frame
    void Update()
    {   
        // Idle only when no countdown is pending; a countdown runs even though gameIsRunning is
        // still false.
        if(!gameIsRunning && startTimer <= 0){
            return;
        }

        // Display and decrease sttart timer. When timer is at 0 the game can start.
        if(startTimer > 0){
            // Countdown
            if(startTimer > 0){
                startTimer -= Time.deltaTime;    
                countdownText.text = Mathf.Round(startTimer).ToString();
                // Mathf.Round gives 5 near the start; 4 falls through every branch and keeps the
                // previous colour.
                if(Mathf.Round(startTimer) > 4){
                    countdownText.color = Color.cyan;
                }else if(Mathf.Round(startTimer) == 3){
                    countdownText.color = new Color(0.84f, 1f, 0f);
                }else if(Mathf.Round(startTimer) == 2){
                    countdownText.color = Color.magenta;
                }else if(Mathf.Round(startTimer) == 1){
                    countdownText.color = Color.red;
                }
            }
            
            // The last frame can push startTimer below zero; that frame starts the game and the
            // early return skips timer growth.
            if(startTimer <= 0){
                countdownText.gameObject.SetActive(false);
                StartGameWithPlayer(playerId);
            }

            return;
        }

        // Update timer
        timer += Time.deltaTime;

        // Spawn new obstacle if there is no obstacle
        if(badObject == null){
            spawnBadObject();
        }
        UpdateGUI();        
    }

    // Called by main menu dropdown to set speed
    public void SetSpeed(int speed){
        this.speed = speed;
    }

    // Sets GUI elements on game screen
    private void UpdateGUI(){
        timerGUI.text = getTimeString();
        pointsGUI.text = points.ToString();
    }

    // Returns the current timer in a certain format
    private string getTimeString(){
        float minutes = Mathf.Floor(timer/60);
        float seconds = Mathf.Floor(timer % 60);
        // Tenths of a second, e.g. timer 75.46 gives 75460 % 1000 / 100 = 4, shown as 01:15:4.
        int tenths = (int) (timer * 1000) % 1000 / 100;
        return string.Format("{0:00}:{1:00}:{2}", minutes, seconds, tenths);
    }

    /// <summary>
    /// Spawns an instance of a random bad object prefab and set it depending on speed and add the corrent rigidbody.
    /// </summary>
    private void spawnBadObject(){
        // Next upper bounds are exclusive: x is -3..2 and every prefab index is reachable.
        badObject = Instantiate(badObjects[random.Next(0, badObjects.Length)], new Vector3(random.Next(-3, 3), 7, 0), Quaternion.identity);
        badObject.AddComponent<BadObject>().setGameManager(this);
        Rigidbody2D rb = badObject.AddComponent<Rigidbody2D>();
        // Speeds outside 1..3 leave the default gravity scale of 1.
        switch(speed){
            case 1:
                rb.gravityScale = 0.25f;
                break;
            case 2:
                rb.gravityScale = 0.5f;
                break;
            case 3:
                rb.gravityScale = 0.75f;
                break;
        }
    }
}
