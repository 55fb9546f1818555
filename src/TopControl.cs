using UnityEngine;

/// <summary>
/// The menu's top bar: opens the shop on a tab and the find-player screen.
/// </summary>
public class TopControl : MonoBehaviour
{
    public static TopControl Instance;
    public GameObject shop;
    public GameObject[] shopTabs;
    public WaitControl findPlayer;

    void Awake()
    {
        Instance = this;
    }

    public void showShop(int tab)
    {
        shop.SetActive(true);
        for (int i = 0; i < shopTabs.Length; i++)
        {
            shopTabs[i].SetActive(i == tab);
        }
    }

    public void showFindPlayer(int numPlayers, int bet)
    {
        findPlayer.show(numPlayers, bet);
    }
}
