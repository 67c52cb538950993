using TMPro;
using UnityEngine;

/// <summary>
/// Every Score entry in a highscore list can be assgined to this class since it implements a function to set the displayed information via TMPro
/// </summary>
public class ScoreEntry : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI rank;
    [SerializeField]
    private TextMeshProUGUI points;
    [SerializeField]
    private TextMeshProUGUI time;
    [SerializeField]
    private TextMeshProUGUI name;

    /// <summary>
    /// Function to set displayed data in TMPro.
    /// </summary>
    /// <param name="rank"></param>
    /// <param name="points"></param>
    /// <param name="time"></param>
    /// <param name="name"></param>
    public void setData(int rank, int points, string time, string name){
        // Logged for every row each time the highscore list is built.
        Debug.Log("Rank: " + rank + "  name: " + name);
        this.rank.text = rank.ToString();
        this.points.text = points.ToString();
        this.time.text = time;
        // name hides Object.name on this MonoBehaviour, so this.name here is the text field.
        this.name.text = name;
    }
}
