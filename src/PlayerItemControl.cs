/*
 * Fills one player card from the assigned PlayerModel. A missing or empty user shows only the
 * progress elements, while a real user shows name, level, gold and plane details.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerItemControl : MonoBehaviour
{
    public Image avatar;
    public Text  name;
    public Text  level;
    public Text  gold;
    public Image plane;
    public Text  planeLevel;
    public Text planename;
    public Text planeRank;
    public Image prg;
    public Text prgtxt;
    public Sprite[] spPlane;
    public Sprite[] spbgitem;
    public PlayerModel data { get; set; }

    public void initData()
    {
        // A null data or an empty userid counts as an unfilled seat. The progress image and text
        // show, the group holding name hides, and the background spbgitem[0] is used.
        if (data == null || (data != null && data.userid.Length == 0))
        {
            prg.gameObject.SetActive(true);
            prgtxt.gameObject.SetActive(true);
            name.transform.parent.gameObject.SetActive(false);
            GetComponent<Image>().sprite = spbgitem[0];
            return;
        }
        prg.gameObject.SetActive(false);
        prgtxt.gameObject.SetActive(false);
        name.transform.parent.gameObject.SetActive(true);
        GetComponent<Image>().sprite = spbgitem[1];
        // planeRank wraps modulo 5 onto D through S, so rank 7 shows "Rank B".
        string[] sarr = new string[] {"D", "C", "B", "A","S" };

        name.text = data.disname;
        level.text = "" + data.level;
        gold.text = "" + data.gold;
        // planeidx indexes both spPlane and namePlane, so the two must share the same order.
        plane.sprite = spPlane[data.planeidx];
        planename.text = LoadJsonUpgrade.instance.namePlane[data.planeidx];
        planeLevel.text = "LV"+ data.planeLevel;
        planeRank.text = "Rank " + sarr[data.planeRank % 5];
    }
}
