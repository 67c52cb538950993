using UnityEngine;

/// <summary>
/// Handle everything related to the player predab character. Handles movement and colliiosns.
/// </summary>
public class Player : MonoBehaviour
{
    private float speed = 6f;
    
    private bool moveLeft = false;
    
    private bool moveRight = false;
    
    private bool isLeft = false;
    
    private bool isRight = false;

    // Reference to the Gamemanager
    private GameManager gameManager;

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Set the reference to the GameManager
    /// </summary>
    /// <param name="gameManager"></param>
    public void setGameManager(GameManager gameManager){
        this.gameManager = gameManager;
    }

    // Update is called once per frame
    void Update()
    {
        if(gameManager != null && !gameManager.isRunning()){
            return;
        }

        //Left
        if (!isLeft && !moveRight && Input.GetAxis("Horizontal") < 0)
        {
            moveLeft = true;
        }

        //Right
        if (!isRight && !moveLeft && Input.GetAxis("Horizontal") > 0)
        {
            moveRight = true;
        }

        if (moveLeft)
        {
            transform.position += transform.right * -speed * Time.deltaTime;
        }

        if (moveRight)
        {
            transform.position += transform.right * speed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Handles collision between player character and borders or bad objects.
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (moveLeft || moveRight)
        {
            // Collision with border
            if(other.gameObject.name == "Border"){
                // Records which side was hit so the player can only leave that border in the
                // opposite direction.
                isLeft = moveLeft;
                isRight = moveRight;
                moveLeft = false;
                moveRight = false;
            }
        }

        // Player is hit. Notify GameManager.
        if(other.gameObject.GetComponent<BadObject>() != null){
            // Assumes setGameManager was called; a player without it throws here.
            gameManager.PlayerIsHit();
        }
    }
}
