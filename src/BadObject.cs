using UnityEngine;

/// <summary>
/// Obstacle object that. Can be controlled by the GameManager and will rotate until the GameManager tells it to stop the object.
/// Will award point on exit of screen and destroy itself.
/// </summary>
public class BadObject : MonoBehaviour
{
    /// <summary>
    /// Shared by all obstacles and flipped in each Start, so consecutive spawns alternate rotation
    /// direction rather than each object choosing its own.
    /// </summary>
    private static bool forward;
    private GameManager gameManager;

    /// <summary>
    /// Collision with background removes the object and awards a point to the GameManager.
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerExit2D(Collider2D other)
    {
        // Matches by GameObject name, so renaming the background object in the scene stops both
        // scoring and cleanup.
        if (other.gameObject.name.Equals("Background"))
        {
            gameManager.AddPoint();
            Destroy(gameObject);
        }
    }

    public void setGameManager(GameManager gameManager){
        this.gameManager = gameManager;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Controls rotation direction. SpawnObjects will first spawn a left rotating object, then right and so on.
        if(!forward){
            forward = true;
        }else{
            forward = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // if the GameManager reference is not null and the GameManager stops the game, the object is killed via removing the RigidBody component.
        if(gameManager != null && !gameManager.isRunning()){
            // Removing the Rigidbody2D halts the fall and the exit trigger; the object stays on
            // screen until reset destroys it.
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                Destroy(rb);
            }
        }else{
            // Reads the static flag every frame, so a newly spawned obstacle also flips the
            // direction of any still alive.
            if(forward){
                transform.Rotate(Vector3.forward * 100f * Time.deltaTime);
            }else{
                transform.Rotate(Vector3.back * 100f * Time.deltaTime);
            }
        }
    }
}
