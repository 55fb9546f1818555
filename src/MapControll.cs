/*
 * Picks the scenery for a gameplay map on wake. On start it enables one of two wave-manager and
 * path-list pairs and has LoadJson load the matching enemy and level data. Campaign play uses the
 * current level for both choices. Endless and online play pick scenery from a random number and
 * take data from the endless file or the online map.
 */
using System;
using UnityEngine;

public class MapControll : MonoBehaviour
{
	public static MapControll instance;
	public GameObject machine;
	public GameObject darkSky;
	public GameObject jungle;
	public GameObject volcano;
	public GameObject meadow;
	public GameObject meadowSup1;
	public GameObject meadowSup2;
	public GameObject desert;
	public GameObject galaxy;
	public GameObject sea;
	public GameObject rainEffect;
	public GameObject rainEffect2;

	public GameObject waveManager;
	public GameObject waveManagerNew;
	public GameObject pathList;
	public GameObject pathListNew;
	public int level;
	void Awake()
	{
		instance = this;
		level = (int)Constants.currentLevel;
		// l drives only the scenery below. Start still chooses the data by level.
		int l = level;
		if (Constants.isEnless.Value == 1 || Constants.isplayonline.Value == 1) {
			System.Random ran = new System.Random ();
			// Next() is non-negative, so % 49 gives 0..48 and adding 9 gives 9..57. Random maps
			// therefore never get meadow, and get sea only for 54..57.
			l = ran.Next () % 49 + 9;
		}
		if (l == 1) {
			meadow.SetActive (true);
			meadowSup1.SetActive (false);
			meadowSup2.SetActive (false);
		}
		if (l >= 2 && l <= 8) {
			meadow.SetActive (true);
			// Range(0, 2) returns 0 or 1, so rain appears on about half of these loads.
			int i = UnityEngine.Random.Range (0, 2);
			if (i == 1) {
				rainEffect.SetActive (true);
			}
		}
		if (l >= 9 && l <= 16) {
			volcano.SetActive (true);
			int i = UnityEngine.Random.Range (0, 2);
			if (i == 1) {
				rainEffect2.SetActive (true);
			}
		}
		if (l >= 17 && l <= 23) {
			jungle.SetActive (true);
			int i = UnityEngine.Random.Range (0, 2);
			if (i == 1) {
				rainEffect.SetActive (true);
			}
		}
		if (l >= 24 && l <= 30) {
			darkSky.SetActive (true);
		}
		if (l >= 31 && l <= 38) {
			machine.SetActive (true);
		}
		if (l >= 39 && l <= 45) {
			desert.SetActive (true);
		}
		if (l >= 46 && l <= 53) {
			galaxy.SetActive (true);
		}
		if (l >= 54 && l <= 60) {
			sea.SetActive(true);
			int i = UnityEngine.Random.Range (0, 2);
			if (i == 1) {
				rainEffect.SetActive (true);
			}

		}
       
	}
    void Start()
    {
		Constants.isFire = false;
		LoadJson.instance.LoadJsonDataEnemy();
        if (Constants.isEnless == 1||Constants.isplayonline == 1)
        {
			if (Constants.isplayonline == 0) {
				waveManager.SetActive (true);
				pathList.SetActive (true);
				LoadJson.instance.LoadJsonDataLevel ("endless");
			} else {
				// A maptype of 1 uses the newer wave manager and path list. Any other value uses
				// the original pair.
				if (OnlineManager.getInstance ().maptype == 1) {
					waveManagerNew.SetActive (true);
					pathListNew.SetActive (true);
				} else {
					waveManager.SetActive (true);
					pathList.SetActive (true);
				}
				Debug.Log ("m = " + OnlineManager.getInstance ().mapId + " :type = " + OnlineManager.getInstance ().maptype);
				LoadJson.instance.LoadJsonDataLevelOnline (OnlineManager.getInstance ().maptype, OnlineManager.getInstance ().mapId);
			}
        }else if (level > 17)
        {
			waveManager.SetActive (true);
			pathList.SetActive (true);
            // For example, level 18 loads LevelData18. Levels up to 17 instead use the new pair
            // and LoadJsonDataLevelNew.
            LoadJson.instance.LoadJsonDataLevel("LevelData" + level.ToString());
        }
		else if (level <= 17)
        {
			waveManagerNew.SetActive(true);
			pathListNew.SetActive(true);
			LoadJson.instance.LoadJsonDataLevelNew(level);
        }      
    }
}
