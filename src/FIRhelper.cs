using UnityEngine;

/// <summary>
/// Keeps the link of the recorded matches last downloaded; OnlineManager.saveDataPlays keeps the
/// matches themselves.
/// </summary>
public class FIRhelper
{
    public static readonly FIRhelper Instance = new FIRhelper();

    public string memlinkdataplay
    {
        get { return PlayerPrefs.GetString("mem_link_dataplay", string.Empty); }
        set { PlayerPrefs.SetString("mem_link_dataplay", value); }
    }
}
