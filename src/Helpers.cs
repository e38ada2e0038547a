using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared game rules: the modes, the tile kinds, the graphics-quality names, sprite resizing and
/// the local score tables (the 11 best scores of each mode, kept in PlayerPrefs).
/// </summary>
public static class Helpers
{
    public enum GameMode { TimeMode, MovesMode }

    // Five kinds; ObjectController keeps each selected sprite five slots after its normal one.
    public enum ObjectType { Red, Green, Blue, Yellow, Purple }

    const int TableSize = 11;

    /// <summary>
    /// Index 0 is the high setting. These are also the names of the graphics-quality toggles.
    /// </summary>
    public static string[] GraphicsQuality()
    {
        return new string[] { "High", "Low" };
    }

    /// <summary>
    /// Scales obj so that its sprite covers width x height world units. The scale is worked from
    /// the sprite's own size, so a width of 0 can grow again later.
    /// </summary>
    public static void ResizeGameObjectTo(GameObject obj, float width, float height)
    {
        Vector3 size = obj.GetComponent<SpriteRenderer>().sprite.bounds.size;
        obj.transform.localScale = new Vector3(width / size.x, height / size.y, 1);
    }

    static string TableKey(GameMode mode, string part)
    {
        return "localScores" + mode + part;
    }

    /// <summary>
    /// Puts the score into the mode's table under the player's name ("Guest" when none is set).
    /// Returns true when the score enters the 11 best.
    /// </summary>
    public static bool UpdateScoresWith(int score, GameMode mode)
    {
        List<string> names = new List<string>(PlayerPrefsX.GetStringArray(TableKey(mode, "Names")));
        List<string> scores = new List<string>(PlayerPrefsX.GetStringArray(TableKey(mode, "Scores")));
        int rank = 0;
        while (rank < scores.Count && int.Parse(scores[rank]) >= score)
        {
            rank++;
        }
        if (rank >= TableSize)
        {
            return false;
        }
        string userName = PlayerPrefs.GetString("username");
        names.Insert(rank, userName.Length > 0 ? userName : "Guest");
        scores.Insert(rank, "" + score);
        if (scores.Count > TableSize)
        {
            names.RemoveAt(TableSize);
            scores.RemoveAt(TableSize);
        }
        PlayerPrefsX.SetStringArray(TableKey(mode, "Names"), names.ToArray());
        PlayerPrefsX.SetStringArray(TableKey(mode, "Scores"), scores.ToArray());
        return true;
    }

    /// <summary>
    /// Returns { rank, name, score } of a rank from 1, or null when that rank is empty.
    /// </summary>
    public static List<string> GetScoreOf(int rank, GameMode mode)
    {
        string[] names = PlayerPrefsX.GetStringArray(TableKey(mode, "Names"));
        string[] scores = PlayerPrefsX.GetStringArray(TableKey(mode, "Scores"));
        if (rank < 1 || rank > scores.Length)
        {
            return null;
        }
        return new List<string> { "" + rank, names[rank - 1], scores[rank - 1] };
    }

    public static void PrintScoreTables()
    {
        foreach (GameMode mode in new GameMode[] { GameMode.TimeMode, GameMode.MovesMode })
        {
            List<string> row;
            for (int rank = 1; (row = GetScoreOf(rank, mode)) != null; rank++)
            {
                Debug.Log(mode + " " + string.Join(" ", row));
            }
        }
    }
}
