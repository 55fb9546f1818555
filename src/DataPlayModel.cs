using System.Collections.Generic;

/// <summary>
/// One recorded online match: its map and level, the player who played it, and the score recorded
/// over the match.
/// </summary>
public class DataPlayModel
{
    public int levelPlay;
    public int mapid;
    public int maptype;
    public int levelPlayer;
    public int gold;
    public int idxPlane;
    public int levelPlane;
    public int rankPlane;
    // The score at each recorded step, separated by commas.
    public string listscore = string.Empty;
    public List<int> scores = new List<int>();

    public void parlistScore()
    {
        scores.Clear();
        foreach (string score in listscore.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
        {
            scores.Add(int.Parse(score));
        }
    }
}
