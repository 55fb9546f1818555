/*
 * Holds one match participant's profile and per-match state, and can persist the profile to
 * PlayerPrefs. savedata and getMemUser write and read the same mem_user_* keys. XP is kept
 * separately under mem_user_xp, and only addXp and getxp use it.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PlayerModel 
{
    public string userid = string.Empty;
    public string disname = string.Empty;
    public int islogin;
    public int money;
    public int gold;
    public int level;
    public int planeidx;
    public int planeLevel;
    public int planeRank;
    public int typeuser;
    public int score;
    public int goldRe;
    public int mapId;
    public Sprite spavata;
    public DataPlayModel dataplay;
    public RectTransform uiItem;
    public int win;
    public int lose;
    public int xp;
    public bool isDie;
    /// <summary>
    /// An empty userid here is what PlayerItemControl treats as an unfilled seat. Level starts at
    /// 1.
    /// </summary>
    public PlayerModel()
    {
        userid = string.Empty;
        disname = string.Empty;
        islogin = 0;
        level = 1;
        isDie = false;
        spavata = null;
    }
    public void savedata()
    {
        PlayerPrefs.SetString("mem_user_id", userid);
        PlayerPrefs.SetString("mem_user_disname", disname);
        PlayerPrefs.SetInt("mem_user_level", level);
        PlayerPrefs.SetInt("mem_user_islogin", islogin);
        PlayerPrefs.SetInt("mem_user_typeuser", typeuser);
        PlayerPrefs.SetInt("mem_user_win", win);
        PlayerPrefs.SetInt("mem_user_lose", lose);
        PlayerPrefs.SetInt("mem_user_money",money);
    }

    // xp add
    public bool addXp(int axp)
    {
        // A level-up needs (level-1)*50+20 XP, so level 1 needs 20 and level 3 needs 120. At most
        // one level is gained per call, and leftover XP carries over. Example: at level 2 with 60
        // stored, adding 10 reaches the 70 needed, giving level 3 with 0 left.
        Debug.Log("online addXp=" +  axp);
        int myxp = getxp()+ axp;
        Debug.Log("online addXp myxp=" + myxp);
        // A zero or negative axp skips the level check. If it would push XP below 0, nothing is
        // saved and the method returns false.
        if (axp>0)
        {
            int xpup = (level - 1) * 50 + 20;
            Debug.Log("online addXp need upleve = " + xpup);
            if (xpup <= myxp)
            {
                myxp -= xpup;
                level++;
                // The new level is persisted immediately, before the XP write below.
                savedata();
                // An exception from the dialog is swallowed, so the XP save below still runs.
                try
                {
                    DialogSocial.instance.ShowDialog("恭喜你，你刚刚达到水平" + level);
                }
                catch (System.Exception) { }
            }
        }
        if (myxp >= 0)
        {
            Debug.Log("online addXp myxp save =" + myxp);
            PlayerPrefs.SetInt("mem_user_xp", myxp);
            return true;
        }
        return false;
    }
    public int getxp()
    {
        return PlayerPrefs.GetInt("mem_user_xp", 0);
    }

    /// <summary>
    /// Reads back what savedata writes, using defaults of level 1 and 0 or empty for everything
    /// else.
    /// </summary>
    public void getMemUser()
    {
        userid = PlayerPrefs.GetString("mem_user_id", string.Empty);
        disname = PlayerPrefs.GetString("mem_user_disname", string.Empty);
        level = PlayerPrefs.GetInt("mem_user_level", 1);
        islogin = PlayerPrefs.GetInt("mem_user_islogin", 0);
        typeuser = PlayerPrefs.GetInt("mem_user_typeuser", 0);
        win = PlayerPrefs.GetInt("mem_user_win", 0);
        lose = PlayerPrefs.GetInt("mem_user_lose", 0);
        money = PlayerPrefs.GetInt("mem_user_money", 0);
    }
}
