using UnityEngine;

/// <summary>
/// Data structure to store a player's highscore.
/// </summary>
[System.Serializable]
public class Score
{
    /// <summary>
    /// Field names form the stored JSON keys; renaming them drops saved values on load.
    /// </summary>
    public int points;
    public string name;
    public string time;
}
