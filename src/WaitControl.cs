using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ALLATRO.Sdk.Services.PlayerData;

/// <summary>
/// The find-player screen: the player takes the first slot and pays the bet, the other slots fill
/// one by one with users from the user list, then each opponent gets a recorded match and the
/// battle loads.
/// </summary>
public class WaitControl : MonoBehaviour
{
    public PlayerItemControl itemPrefab;
    public Transform content;
    public List<PlayerItemControl> items = new List<PlayerItemControl>();
    WaitForSeconds waitPlayer = new WaitForSeconds(0.5f);

    public void show(int numPlayers, int bet)
    {
        OnlineManager online = OnlineManager.getInstance();
        online.initNewMatch(numPlayers, bet);
        // The bet leaves the gold now; finishPlay pays the whole pot to the winner.
        Constants.AddCoin(-bet);
        Constants.SaveCoin();
        online.me = PlayerDataManager.Instance.mPlayer;
        online.me.gold = Constants.GetGold();
        online.me.planeidx = (int)Constants.currentPlane - 1;
        online.me.planeLevel = Constants.GetLevelPlane(online.me.planeidx);
        online.listplayers[0] = online.me;
        foreach (PlayerItemControl item in items)
        {
            Destroy(item.gameObject);
        }
        items.Clear();
        for (int i = 0; i < numPlayers; i++)
        {
            PlayerItemControl item = Instantiate(itemPrefab);
            item.transform.SetParent(content, false);
            item.data = online.listplayers[i];
            item.initData();
            items.Add(item);
        }
        gameObject.SetActive(true);
        StartCoroutine(FindPlayers());
    }

    IEnumerator FindPlayers()
    {
        OnlineManager online = OnlineManager.getInstance();
        for (int i = 1; i < items.Count; i++)
        {
            yield return waitPlayer;
            online.nextPlayer();
            UserModel user = online.getcurrUser();
            online.listplayers[i].userid = user.userid;
            online.listplayers[i].disname = user.disname;
            items[i].initData();
        }
        online.MapdatavsUser();
        items.ForEach(item => item.initData());
        Constants.isplayonline = 1;
        Constants.isEnless = 0;
        yield return waitPlayer;
        LoadingScreen.SCENE = "GamePlay";
        SceneManager.LoadScene("Loading");
    }
}
