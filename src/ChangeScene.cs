using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Change SCene after 20 seconds or when ESC is pressed.
/// </summary>
public class ChangeScene : MonoBehaviour
{
    public string NewLevel = "Game";

    // Start is called before the first frame update
    void Start()
    {
        float secondsBeforeSceneChanges = 20f;
        // Invoke looks the method up by string, so renaming GoToScene silently breaks the timed
        // change.
        Invoke("GoToScene", secondsBeforeSceneChanges);
    }

    void GoToScene(){
        SceneManager.LoadScene(NewLevel);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A scheduled Invoke may still fire after this, but the scene is already being
            // replaced.
            GoToScene();
        }
    }
}
