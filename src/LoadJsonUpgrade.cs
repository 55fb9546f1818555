using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Plane names and the attack each upgrade level gives, from the Json/Upgrade resource.
/// </summary>
public class LoadJsonUpgrade : MonoBehaviour
{
    public static LoadJsonUpgrade instance;
    public string[] namePlane;
    // attackByLevel[0] is the attack at level 1.
    public int[] attackByLevel;

    void Awake()
    {
        instance = this;
        JsonConvert.PopulateObject((Resources.Load("Json/Upgrade") as TextAsset).text, this);
    }

    public int GetAttackPlaneByLevel(int level)
    {
        return attackByLevel[level - 1];
    }
}
