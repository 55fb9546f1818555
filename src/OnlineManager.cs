/*
 * Simulates online matches against recorded replays, through one lazily created instance shared
 * across screens. loadUser parses bundled user records and fills the replay pool. initNewMatch
 * then sizes the seat list, rolls a map and derives levelPlay from the current plane's attack.
 * MapdatavsUser fills each seat except me with a replay of similar level on the same map.
 * finishPlay ranks the seats by score, pays out the pooled stakes and updates the local player's
 * win/lose record and XP. me must be set before MapdatavsUser and finishPlay, because both compare
 * seats by me.userid.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.miralio.sdkminigame;

public class OnlineManager 
{
    static OnlineManager instance;
    public int NumPlayer;
    public int beted;
    public PlayerModel me;
    public List<PlayerModel> listplayers;
    public float timePlay;
    public long t4Counttime;
    public ListUserModel dataUser;
    public List<DataPlayModel> listDataPlay;
    public long tpostdata;
    public long tautoplay;
    public int mapId;
    public int maptype;
    public int levelPlay;
    public DataPlayModel dataplay { get; set; }
    /// <summary>
    /// Index into dataUser.RECORDS, persisted under mem_idx_user. The value -1 means none has been
    /// picked yet.
    /// </summary>
    private int idxuser = -1;
    public bool isshowreplay;
    /// <summary>
    /// Makes loadUser parse the JSON assets only once per session.
    /// </summary>
    bool isloaduser;
    /// <summary>
    /// The first call builds the instance and restores idxuser from PlayerPrefs. Fields not set
    /// here, such as listplayers and me, start as null.
    /// </summary>
    public static OnlineManager getInstance()
    {
        if(instance == null)
        {
            instance = new OnlineManager();
            instance.dataplay = new DataPlayModel();
            instance.isshowreplay = false;
            instance.isloaduser = false;
            instance.dataUser = new ListUserModel();
            instance.listDataPlay = new List<DataPlayModel>();
            instance.idxuser = PlayerPrefs.GetInt("mem_idx_user",-1);
        }
        return instance;
    }

    public void loadUser()
    {
        if(!isloaduser)
        {
            isloaduser = true;
            dataUser.RECORDS.Clear();
            // The parsed result replaces the ListUserModel created in getInstance.
            string odata = (Resources.Load("Json/Online/abc") as TextAsset).text;
            dataUser = JsonConvert.DeserializeObject<ListUserModel>(odata);
            // load dataplay;
            loaddataplay(string.Empty);
        }
      
    }

    /// <summary>
    /// Sources are tried in this order: the odata argument, then the saved file (only when
    /// memlinkdataplay is non-empty), then the bundled asset. A pool of two or fewer entries falls
    /// through to the next source. Dictionary keys are dropped and only the values enter
    /// listDataPlay. The method returns true in every case.
    /// </summary>
    public bool loaddataplay(string odata)
    {
        // A string of 100 characters or fewer counts as no data. In that case the pool keeps
        // whatever it already held, and the count check below judges it.
        if (odata.Length > 100)
        {
            listDataPlay.Clear();
            Dictionary<string, DataPlayModel> datajson = JsonConvert.DeserializeObject<Dictionary<string, DataPlayModel>>(odata);
            foreach (KeyValuePair<string, DataPlayModel> kvp in datajson)
            {
                listDataPlay.Add(kvp.Value);
            }
        }
 
        if (listDataPlay.Count<=2)
        {
            listDataPlay.Clear();
            if(FIRhelper.Instance.memlinkdataplay.Length>0)
            {
                string odataplayf = getDataplaymem();
                if (odataplayf.Length > 100)
                {
                    Dictionary<string, DataPlayModel> datajson = JsonConvert.DeserializeObject<Dictionary<string, DataPlayModel>>(odataplayf);
                    foreach (KeyValuePair<string, DataPlayModel> kvp in datajson)
                    {
                        listDataPlay.Add(kvp.Value);
                    }
                }
            } 
        }

        // The bundled asset is the last fallback and is used whatever its size.
        if (listDataPlay.Count <= 2)
        {
            listDataPlay.Clear();
            string odataplayf = (Resources.Load("Json/Online/dataplay") as TextAsset).text;
            Dictionary<string, DataPlayModel> datajson = JsonConvert.DeserializeObject<Dictionary<string, DataPlayModel>>(odataplayf);
            foreach (KeyValuePair<string, DataPlayModel> kvp in datajson)
            {
                listDataPlay.Add(kvp.Value);
            }
        }
        return true;
    }



    public void initNewMatch(int num,int bet)
    {
        loadUser();
        NumPlayer = num;
        beted = bet;
        // Match length comes from mem_t_play_pvp and defaults to 240.
        timePlay = PlayerPrefs.GetFloat("mem_t_play_pvp",240f);
        isshowreplay = false;
        if (listplayers == null)
        {
            listplayers = new List<PlayerModel>();
        }else
        {
            listplayers.Clear();
        }
       
        PlayerModel info;
        for (int i = 0; i < NumPlayer; i++)
        {
            info = new PlayerModel();
            listplayers.Add(info);
        }
        // tao map data view
        // tinh toan danh sach nguoi choi
        System.Random rng = new System.Random();
        // Next's upper bound is exclusive, so mapId is 1 to 5 and maptype is 0 or 1.
        mapId = rng.Next(1,6);
        maptype = rng.Next(0,2);

        // tinh level play ngay tu bat dau play~du khi ko can tinh
        int lv = Constants.GetLevelPlane((int)Constants.currentPlane-1);
        // levelPlay is one of eight fixed tiers, and these exact values are the ones
        // getSameLevelPlay recognises. For example, attack 350 gives 20, and attack 800 or more
        // gives 60.
        int attackP = LoadJsonUpgrade.instance.GetAttackPlaneByLevel(lv);
        if (attackP < 200)
            levelPlay = 8;
        else if (attackP < 300)
            levelPlay = 15;
        else if (attackP < 400)
            levelPlay = 20;
        else if (attackP < 500)
            levelPlay = 34;
        else if (attackP < 600)
            levelPlay = 42;
        else if (attackP < 700)
            levelPlay = 50;
        else if (attackP < 800)
            levelPlay = 56;
        else
            levelPlay = 60;
        Debug.Log("online mapId=" + mapId + "; maptype=" + maptype + "; levelPlay=" + levelPlay );
    }
    /// <summary>
    /// Maps the tiers 8, 15, 20, 34, 42, 50, 56 and 60 to ranks 1 to 8 and returns the rank
    /// distance. Any other value counts as rank 2. Example: 20 against 50 gives |3-6| = 3, which
    /// MapdatavsUser skips.
    /// </summary>
    private int getSameLevelPlay(int lplay,int ldata)
    {
        // lay so do chenh lech level
        int l1 = 2;
        if (lplay == 8)
            l1 = 1;
        else if (lplay == 15)
            l1 = 2;
        else if (lplay == 20)
            l1 = 3;
        else if (lplay == 34)
            l1 = 4;
        else if (lplay == 42)
            l1 = 5;
        else if (lplay == 50)
            l1 = 6;
        else if (lplay == 56)
            l1 = 7;
        else if (lplay == 60)
            l1 = 8;

        int l2 = 2;
        if (ldata == 8)
            l2 = 1;
        else if (ldata == 15)
            l2 = 2;
        else if (ldata == 20)
            l2 = 3;
        else if (ldata == 34)
            l2 = 4;
        else if (ldata == 42)
            l2 = 5;
        else if (ldata == 50)
            l2 = 6;
        else if (ldata == 56)
            l2 = 7;
        else if (ldata == 60)
            l2 = 8;
        return System.Math.Abs(l1 - l2); 
    }

    /// <summary>
    /// Needs initNewMatch to have run first for mapId, maptype, levelPlay, NumPlayer and
    /// listplayers. Each picked replay supplies level, gold and plane data to its seat.
    /// </summary>
    public void MapdatavsUser()
    {
        int ndem = 0;
        List<DataPlayModel> sameLevel = new List<DataPlayModel>();
        List<DataPlayModel> sameLevel1 = new List<DataPlayModel>();
        List<DataPlayModel> sameLevel2 = new List<DataPlayModel>();

        foreach(var i in listDataPlay)
        {
            int plus = getSameLevelPlay(levelPlay, i.levelPlay);
  
            // Only replays with the same map and map type are candidates, and only those within a
            // rank distance of 2 are kept.
            if (i.mapid == mapId && i.maptype==maptype )
            {

                if (plus == 0)
                {
                    sameLevel.Add(i);
                    i.parlistScore();
                    ndem++;
                }else if (plus == 1)
                {
                    sameLevel1.Add(i);
                    i.parlistScore();
                }else if (plus == 2)
                {
                    sameLevel2.Add(i);
                    i.parlistScore();
                }
                // Scanning stops after more than 50 exact-level matches. The near-level lists then
                // hold only the replays seen up to that point.
                if (ndem>50)
                {
                    break;
                }            
            }
        }
        // Wider level bands are added only when exact matches can't fill NumPlayer. That count
        // includes me, so one candidate is spare.
        if (sameLevel.Count < NumPlayer)
        {
            sameLevel.AddRange(sameLevel1);
            if (sameLevel.Count < NumPlayer)
            {
                sameLevel.AddRange(sameLevel2);
            }      
        }
      
        // nhan random

        System.Random rng = new System.Random();
        for (int i = 0; i < listplayers.Count; i++)
        {
            if (me.userid == listplayers[i].userid)
                continue;
            DataPlayModel itm;
            if (sameLevel.Count>0)
            {
                int idxRD = rng.Next(0, sameLevel.Count);
                itm = sameLevel[idxRD];
                // Removing the pick keeps two seats from sharing one replay from the matched pool.
                sameLevel.RemoveAt(idxRD);

            }else
            {
                // With no candidates left, any replay in the whole pool is used, so repeats across
                // seats are possible.
                int idxRD = rng.Next(listDataPlay.Count);
                itm = listDataPlay[idxRD];
                itm.parlistScore();
            }
            getInstance().listplayers[i].level = itm.levelPlayer;
            // check xem tien có dc ko
            if (itm.gold >= beted)
            {
                getInstance().listplayers[i].gold = itm.gold;
            }
            else
            {
                // An opponent whose replay gold is below the stake gets a random amount in
                // hundreds. Example: beted 5000 gives Next(50, 1000) * 100, which is 5000 to
                // 99900.
                int goldtemp = rng.Next(beted/100, 1000);
                goldtemp *= 100;
                getInstance().listplayers[i].gold = goldtemp;
            }
            getInstance().listplayers[i].planeidx = itm.idxPlane;
            getInstance().listplayers[i].planeLevel = itm.levelPlane;
            getInstance().listplayers[i].dataplay = itm;
            getInstance().listplayers[i].planeRank = itm.rankPlane;
        }
        sameLevel.Clear();
        sameLevel1.Clear();
        sameLevel2.Clear();
    }

    public void sortlistPlayer()
    {
        // Sorts by score from high to low, so index 0 is first place.
        listplayers.Sort(delegate (PlayerModel x, PlayerModel y) {
            return y.score.CompareTo(x.score);
        });
    }

    public UserModel getcurrUser()
    {
        return dataUser.RECORDS[idxuser];
    }
    /// <summary>
    /// The first call picks a random start in 0 to 199. Later calls step forward and wrap to 0
    /// after the last record. The index is persisted, so the sequence continues in the next
    /// session.
    /// </summary>
    public void nextPlayer()
    {
        if (idxuser == -1)
        {
            System.Random rng = new System.Random();
            idxuser = rng.Next();
            idxuser %= 200;
        }
        else
        {
            idxuser++;
            if (idxuser >= dataUser.RECORDS.Count)
            {
                idxuser = 0;
            }
        }
        PlayerPrefs.SetInt("mem_idx_user",idxuser);
    }

    public void finishPlay()
    {
        // tinh toan lai ket qua finish
        // tra tien lai
        // tinh exp
        sortlistPlayer();
        // These are the percentages of the pot paid out by rank. With 2 or 4 players the winner
        // takes everything. Any other seat count keeps 60/30/10 for the top three.
        int[] arrreward = { 60,30,10};
        if(listplayers.Count==2)
        {
            arrreward[0] = 100;
            arrreward[1] = 0;

        }else if (listplayers.Count==4)
        {
            arrreward[0] = 100;
            arrreward[1] = 0;
            arrreward[2] = 0;
        }
        // The pot is seats times stake. Example: 10 seats at 1000 give a pot of 10000, so the top
        // three get 6000, 3000 and 1000 and every other seat gets goldRe -1000.
        int tempGold = listplayers.Count * beted;
        bool  iswin = false;
        for (int i = 0; i < listplayers.Count; i++)
        {
            if (i<3)
            {
                if (arrreward[i]>0)
                {
                    listplayers[i].goldRe = tempGold * arrreward[i]/100;
                    if (me.userid == listplayers[i].userid)
                    {
                        if (i == 0)
                        {
                            // top 1
                            iswin = true;
                        }
                        // Only the local player's prize is credited to their coins and saved. The
                        // other seats only get goldRe set.
                        Constants.AddCoin(listplayers[i].goldRe);
                        Constants.SaveCoin();
                    }
                }else
                {
                    listplayers[i].goldRe = -beted;
           
                }
            }else
            {
                listplayers[i].goldRe = -beted;
            }
         
        }
        // Only first place counts as a win. XP is 10 per seat on a win and 2 per seat otherwise,
        // for example 40 or 8 in a 4-player match.
        if (iswin)
        {
            ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer.win++;
            ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer.addXp(listplayers.Count * 10);

        }
        else
        {
            ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer.lose++;
            ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer.addXp(listplayers.Count * 2);
        }
        ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer.savedata();
    }

    public void saveDataPlays(string data)
    {
        // Writes the data as UTF-8 to savedatpl.txt, which getDataplaymem reads back for
        // loaddataplay.
        string savefile = Application.persistentDataPath + "/savedatpl.txt";
        FileHandler.writeBytes(savefile, System.Text.Encoding.UTF8.GetBytes(data));
    }
    public string getDataplaymem()
    {
        string rstr = string.Empty;
        string savefile = Application.persistentDataPath + "/savedatpl.txt";
        
        // Any read error returns an empty string, which loaddataplay treats as no data.
        try
        {
            byte[] fileBytes = FileHandler.readBytes(savefile);
            rstr = System.Text.Encoding.UTF8.GetString(fileBytes, 0, fileBytes.Length);
        }
        catch (System.Exception) { }
        return rstr;
    }

    public IEnumerator updatePlayer()
    {
        // Runs only for a logged-in player. It sends level, money, win, lose, crystal and gold as
        // query parameters of a GET request.
        if (ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer.islogin ==1)
        {
            PlayerModel p = ALLATRO.Sdk.Services.PlayerData.PlayerDataManager.Instance.mPlayer;
            // Only the user id is URL-escaped, because every other value is a number.
            string url = string.Format("http://game-server.example:7982/galaxy/update?username={0}&password=&level={1}&money={2}&win={3}&lose={4}&crystal={5}&coin={6}",
                System.Uri.EscapeDataString(p.userid), p.level, p.money, p.win, p.lose, Constants.GetCrystal(), Constants.GetGold());
            using (WWW www = new WWW(url))
            {
                yield return www;
                if (www.error == null)
                {
                    string result = www.text;
                }
            } 
        }   
    }
   
}
