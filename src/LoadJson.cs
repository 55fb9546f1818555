using UnityEngine;

/// <summary>
/// Loads the enemy table and a level's wave data from Resources and keeps the text for the wave
/// managers.
/// </summary>
public class LoadJson : MonoBehaviour
{
    public static LoadJson instance;
    public string dataEnemy;
    public string dataLevel;

    void Awake()
    {
        instance = this;
    }

    public void LoadJsonDataEnemy()
    {
        dataEnemy = Load("Json/Enemy");
    }

    public void LoadJsonDataLevel(string name)
    {
        dataLevel = Load("Json/Level/" + name);
    }

    public void LoadJsonDataLevelOnline(int maptype, int mapId)
    {
        dataLevel = Load("Json/Online/map" + maptype + "_" + mapId);
    }

    public void LoadJsonDataLevelNew(int level)
    {
        dataLevel = Load("Json/LevelNew/Level" + level);
    }

    string Load(string path)
    {
        Debug.Log("LoadJson " + path);
        return (Resources.Load(path) as TextAsset).text;
    }
}
