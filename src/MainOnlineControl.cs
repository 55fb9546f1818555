/*
 * Drives the online-match lobby: it shows the player's gold and crystal, lets them pick a stake
 * from six gold tiers and a table size of 2, 4 or 10, and then hands both choices to the
 * find-player screen. Start picks a default stake from the current gold and a default table size.
 * onClickBet and onnumPlay store the choices in betSelected and playSelected. onClickPlay later
 * uses those values as indexes into its own copies of the stake and player-count tables.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainOnlineControl : MonoBehaviour
{
    public Sprite[] sparrBet;
    public Button[] arrbtbet;
    public Text txtgold;
    public Text txtCrystal;
    public int betSelected;

    public int playSelected;
    public Text[] arrtxtBtplayer;
    public GameObject selected;
    public Transform[] arrtbtplaer;
    public WaitControl findPlayer;
    // Start is called before the first frame update
    void Start()
    {
        txtgold.text = Constants.GetGold().ToString();
        txtCrystal.text = Constants.GetCrystal().ToString();
        // A player with more than 2000 gold starts on the 2000 stake (index 1), and anyone else
        // starts on 1000. A player with exactly 2000 gold gets index 0.
        if (Constants.GetGold() > 2000)
        {
            onClickBet(1);
        }else
        {
            onClickBet(0);
        }
        onnumPlay(1);
    }

    public void onClickgold()
    {
        TopControl.Instance.showShop(0);
    }

    public void onClickcrystal()
    {
        TopControl.Instance.showShop(1);
    }
    public void onClickBet(int idx)
    {
        // check du tien choi chua
        long[] arrMoney = { 1000, 2000, 5000, 10000, 20000, 50000 };
        // idx indexes the stake table, arrbtbet and, through the loop, every button. Example: with
        // 4000 gold, idx 2 (5000) fails this check and opens the gold shop, and betSelected keeps
        // its old value.
        if(Constants.GetGold()>=arrMoney[idx])
        {
            betSelected = idx;
            // arrbtbet needs six entries because every button's sprite is reset. sparrBet[1] is
            // the highlighted look and sparrBet[0] the normal one.
            for (int i = 0; i < arrMoney.Length; i++)
            {
                if (i == idx)
                {
                    arrbtbet[i].image.sprite = sparrBet[1];
                }
                else
                {
                    arrbtbet[i].image.sprite = sparrBet[0];
                }
            }
        }else
        {
            DialogSocial.instance.ShowDialog("没有足够的金币玩！");
            TopControl.Instance.showShop(0);
        }    

    }

    public void onnumPlay(int idx)
    {
        playSelected = idx;
        // Moves the marker to 0.23 units below the chosen button, with x and z pinned to 0 in
        // world space.
        selected.transform.position = new Vector3(0,arrtbtplaer[idx].transform.position.y-0.23f,0);
        // There are three table-size buttons, matching the three counts in onClickPlay.
        for (int i = 0; i < 3; i++)
        {
            if (i == idx)
            {
                arrtxtBtplayer[i].color = new Color(0.9568627f, 0.7058824f, 0.0000000f);
            }
            else
            {
                arrtxtBtplayer[i].color = new Color(0.6705883f, 0.9882353f, 1.0000000f);
            }
        }
    }

    public void onClickPlay()
    {
        // These tables must keep the same order as the buttons. For example, playSelected 2 means
        // 10 players and betSelected 3 means a 10000 stake.
        int[] numPlayers = { 2,4,10 };
        int[] arrMoney = { 1000, 2000, 5000, 10000, 20000, 50000 };
  
        // Gold is checked again here because it may have dropped after the stake was picked.
        if (Constants.GetGold() >= arrMoney[betSelected])
        {
            // Loads the user records and the replay pool, which happens only on the first call,
            // before the find-player screen opens.
            OnlineManager.getInstance().loadUser();
            TopControl.Instance.showFindPlayer(numPlayers[playSelected],arrMoney[betSelected]);
            // Se chuyen sang man hinh tim nguoi choi va gop
        }else
        {
            DialogSocial.instance.ShowDialog("没有足够的金币玩！");
        }
    }

    public void updateCrystal()
    {
        txtCrystal.text = Constants.GetCrystal().ToString();
    }
}
