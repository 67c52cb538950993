using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data Structure to create an Highscore-list.
/// </summary>
[System.Serializable]
public class Highscores
{
    /// <summary>
    /// Public field name is the JSON key, so renaming it orphans saved scores.
    /// </summary>
    public List<Score> highscore;
}
