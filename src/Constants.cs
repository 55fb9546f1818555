using UnityEngine;

/// <summary>
/// Game-wide state (level, plane, play mode, tips) and the saved counters: gold, crystals, plane
/// levels and the gift flag, kept in PlayerPrefs.
/// </summary>
public static class Constants
{
    public static int? currentLevel = 1;
    // 1-based: plane 1 is index 0 of the plane tables.
    public static int? currentPlane = 1;
    public static int? isEnless = 0;
    public static int? isplayonline = 0;
    public static bool isFire;
    public static string[] listTip;
    public static string[] listSlogan;

    public static int GetGold()
    {
        return PlayerPrefs.GetInt("gold", 0);
    }

    public static void AddCoin(int value)
    {
        PlayerPrefs.SetInt("gold", GetGold() + value);
    }

    public static void SaveCoin()
    {
        PlayerPrefs.Save();
    }

    public static int GetCrystal()
    {
        return PlayerPrefs.GetInt("crystal", 0);
    }

    public static void SetCrystal(int value)
    {
        PlayerPrefs.SetInt("crystal", value);
    }

    public static int GetReceiveVietNam()
    {
        return PlayerPrefs.GetInt("receive_vietnam", 0);
    }

    public static void SetReceiveVietNam(int value)
    {
        PlayerPrefs.SetInt("receive_vietnam", value);
    }

    public static int GetLevelPlane(int planeIndex)
    {
        return PlayerPrefs.GetInt("level_plane_" + planeIndex, 1);
    }
}
