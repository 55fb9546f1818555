using ALLATRO.Sdk.Services.Ads;
using ALLATRO.Sdk.Services.Manager;
using ALLATRO.Sdk.Services.PlayerData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each part of the game from its start, in the example host's scenes. The ad and stats tests
/// need the stand-in server on port 7982 and the game-server.example hosts entry.
/// </summary>
public class GameTests
{
    static readonly HttpClient client = new HttpClient();

    public GameTests()
    {
        // A fresh start: empty PlayerPrefs and no singletons left from an earlier test.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "galaxy-shooter-tests");
        // The path is set just above on purpose: DeleteAll writes an empty file at
        // persistentDataPath, so running it before the switch would wipe the prefs under the
        // machine's real application data folder.
        PlayerPrefs.DeleteAll();
        foreach (Type singleton in new[] { typeof(OnlineManager), typeof(PlayerDataManager), typeof(SdkManager) })
        {
            // Each singleton's private static instance field is cleared by reflection so the next
            // scene makes a fresh one. If a field is renamed, GetField returns null and every test
            // fails here with a NullReferenceException.
            singleton.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        // These statics outlive each test; they are set back to the values the tests assume: level
        // 1, not endless, not online.
        Constants.currentLevel = 1;
        Constants.isEnless = 0;
        Constants.isplayonline = 0;
        // Frame calls BuildScene whenever a scene load is pending, so without this hook the first
        // Load would throw.
        Engine.BuildScene = Scenes.Build;
    }

    static void Load(string scene)
    {
        // Two frames are needed. The first ends by destroying every object and building the
        // requested scene. The second gives the new behaviours their Awake, Start and first
        // Update.
        SceneManager.LoadScene(scene);
        Engine.Frame();
        Engine.Frame();
    }

    static void Run(Func<bool> until)
    {
        // The condition is tested before each frame, so one already true costs no frame. The limit
        // of 600 frames at 1/60 s is ten seconds of game time, and each frame also sleeps about 16
        // ms, so a server reply gets roughly ten real seconds.
        for (int frame = 0; !until(); frame++)
        {
            Assert.True(frame < 600, "still waiting after ten seconds of frames");
            Engine.Frame();
        }
    }

    /// <summary>
    /// Only whole lines equal to the given path plus query count, so a line differing in any
    /// parameter is not a match.
    /// </summary>
    static int Logged(string line) => client.GetStringAsync("http://localhost:7982/logs").Result.Split('\n').Count(l => l == line);

    static void RunUntilLogged(string line, Action action)
    {
        // The server keeps its log across tests and runs, so the count before the action is the
        // baseline. The wait ends when exactly one more matching line has arrived.
        int before = Logged(line);
        action();
        Run(() => Logged(line) == before + 1);
    }

    [Fact]
    public void StartScreenShowsTipsByLanguageAndTapGoesThroughLoadingToMenu()
    {
        // The invariant culture has no English name among the SystemLanguage values, so the
        // language is Unknown, and the test expects the Chinese tip and slogan then.
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        Load("Lobby");
        Assert.Equal("盾牌是很有用的东西", Constants.listTip[1]);
        Assert.Equal("征服宇宙", Constants.listSlogan[0]);
        // vi-VN maps to Vietnamese through its English name, switching both lists to the
        // Vietnamese texts.
        CultureInfo.CurrentUICulture = new CultureInfo("vi-VN");
        Load("Lobby");
        LobbyController lobby = LobbyController.instance;
        Assert.Equal(StringManager.Vn_Tip2, Constants.listTip[1]);
        Assert.Equal("CHINH PHỤC VŨ TRỤ", Constants.listSlogan[0]);
        Assert.True(SoundController.instance.sounds[8].isPlaying);
        Assert.False(lobby.happyVietNam.activeSelf);

        // Click fails right after load because the tap button is still hidden. Run then retries
        // Click on each frame, and the press should land about one second later, with 0.95 to 1.1
        // s as slack.
        Assert.False(Engine.Click(lobby.tapToPlay));
        float shown = Time.time;
        Run(() => Engine.Click(lobby.tapToPlay));
        Assert.InRange(Time.time - shown, 0.95f, 1.1f);
        Assert.True(lobby.anim.GetBool("isStart"));
        List<string> scenes = new List<string>();
        // The scene is recorded before each frame, and Distinct keeps first-seen order. This
        // checks that the game passes through Lobby, Loading and Menu in that order and through no
        // other scene.
        Run(() => { scenes.Add(Engine.Scene); return Engine.Scene == "Menu"; });
        Assert.Equal(new[] { "Lobby", "Loading", "Menu" }, scenes.Distinct());
    }

    [Fact]
    public void GiftAddsTwoHundredCrystalsAndQuitPanelAnswersYesOrNo()
    {
        Constants.SetCrystal(350);
        Load("Lobby");
        LobbyController lobby = LobbyController.instance;
        // Invoking onClick directly skips Click's visibility check, so the gift button need not be
        // shown. The expected 550 is the 350 set above plus 200.
        lobby.btnReceiveVN.onClick.Invoke();
        Assert.Equal(550, Constants.GetCrystal());
        Assert.Equal(1, Constants.GetReceiveVietNam());

        // The test opens the quit panel itself because Click only presses buttons that are shown.
        lobby.quitPanel.SetActive(true);
        Assert.True(Engine.Click(lobby.no));
        Assert.False(lobby.quitPanel.activeSelf);
        Assert.False(Application.quitted);
        lobby.quitPanel.SetActive(true);
        Assert.True(Engine.Click(lobby.yes));
        Assert.False(lobby.quitPanel.activeSelf);
        Assert.True(Application.quitted);
    }

    [Fact]
    public void OnlineMenuWithTooLittleGoldShowsTheDialogAndStartsNoMatch()
    {
        Constants.AddCoin(500);
        Load("Menu");
        MainOnlineControl menu = Object.FindObjectOfType<MainOnlineControl>();
        Assert.Equal("500", menu.txtgold.text);
        Assert.Equal("没有足够的金币玩！", DialogSocial.instance.message.text);
        Assert.True(TopControl.Instance.shopTabs[0].activeSelf);
        Assert.False(TopControl.Instance.shopTabs[1].activeSelf);

        // The dialog is hidden first, so finding it active again after onClickPlay proves the play
        // press reopened it. Gold stays at 500, so no stake was taken.
        DialogSocial.instance.dialog.SetActive(false);
        menu.onClickPlay();
        Assert.True(DialogSocial.instance.dialog.activeSelf);
        Assert.False(TopControl.Instance.findPlayer.gameObject.activeSelf);
        Assert.Equal(500, Constants.GetGold());
        menu.onClickcrystal();
        Assert.True(TopControl.Instance.shopTabs[1].activeSelf);
    }

    [Fact]
    public void PlayFillsFourSlotsFromTheDataAndLoadsTheOnlineBattle()
    {
        Constants.AddCoin(5000);
        Load("Menu");
        MainOnlineControl menu = Object.FindObjectOfType<MainOnlineControl>();
        Assert.Equal(1, menu.betSelected);
        // With 5000 gold, both the first slot and the stored gold should read 3000 once play is
        // pressed: 2000 is taken when the match starts.
        menu.onnumPlay(1);
        menu.onClickPlay();
        WaitControl wait = TopControl.Instance.findPlayer;
        Assert.Equal("3000", wait.items[0].gold.text);
        Assert.Equal(3000, Constants.GetGold());
        Assert.True(wait.items[3].prg.gameObject.activeSelf);

        // Waiting for the GamePlay scene lets the search fill all four slots, which are then
        // checked against the matching players.
        Run(() => Engine.Scene == "GamePlay");
        OnlineManager online = OnlineManager.getInstance();
        Assert.Equal(4, online.listplayers.Count);
        for (int i = 1; i < 4; i++)
        {
            PlayerModel player = online.listplayers[i];
            Assert.StartsWith("Pilot", wait.items[i].name.text);
            Assert.Equal(player.dataplay.levelPlayer.ToString(), wait.items[i].level.text);
            Assert.Equal("LV" + player.dataplay.levelPlane, wait.items[i].planeLevel.text);
            Assert.True(player.gold >= 2000);
        }
        Assert.Equal(1, Constants.isplayonline);

        // The battle scene was built at the end of the previous frame, so one more frame runs its
        // behaviours' Awake and Start before the map is read.
        Engine.Frame();
        MapControll map = MapControll.instance;
        Assert.Equal(online.maptype == 1, map.waveManagerNew.activeSelf);
        Assert.Equal(online.maptype != 1, map.waveManager.activeSelf);
        Assert.Contains("map" + online.maptype + "_" + online.mapId, LoadJson.instance.dataLevel);
    }

    [Theory]
    [InlineData(5, "meadow", "waveManagerNew", "pathListNew", "Level5")]
    [InlineData(30, "darkSky", "waveManager", "pathList", "LevelData30")]
    public void BattleMapPicksSceneryAndWavesByLevel(int level, string scenery, string waves, string paths, string data)
    {
        Constants.currentLevel = level;
        Load("GamePlay");
        MapControll map = MapControll.instance;
        // This gathers every shown public GameObject field of MapControll, leaving out the rain
        // and meadowSup objects. The expected three names must then be exactly the shown scenery,
        // wave manager and path list, compared after sorting.
        string[] shown = typeof(MapControll).GetFields().Select(f => f.GetValue(map)).OfType<GameObject>()
            .Where(go => go.activeSelf && !go.name.StartsWith("rain") && !go.name.StartsWith("meadowSup")).Select(go => go.name).ToArray();
        Assert.Equal(new[] { scenery, waves, paths }.OrderBy(n => n), shown.OrderBy(n => n));
        // The quotes keep, for example, "Level5" from matching inside "Level50".
        Assert.Contains("\"" + data + "\"", LoadJson.instance.dataLevel);
    }

    [Fact]
    public void OpponentsTakeSameLevelMatchesAndUsersWrapAround()
    {
        Load("Menu");
        // With the saved index at 199, loadUser followed by nextPlayer is expected to wrap around
        // to the first user, u1.
        PlayerPrefs.SetInt("mem_idx_user", 199);
        OnlineManager online = OnlineManager.getInstance();
        online.loadUser();
        online.nextPlayer();
        Assert.Equal("u1", online.getcurrUser().userid);

        online.initNewMatch(2, 1000);
        online.me = PlayerDataManager.Instance.mPlayer;
        online.listplayers[0] = online.me;
        online.listplayers[1].userid = "u2";
        online.levelPlay = 8;
        // far differs in level and otherMap in map, so only the last two records match level 8 on
        // map 1. The test expects the opponent to take their level 7, gold raised into 1000 to
        // 99900 from the recorded 500, and "10,20" parsed into the scores of same.
        DataPlayModel far = new DataPlayModel { levelPlay = 60, mapid = 1 };
        DataPlayModel otherMap = new DataPlayModel { levelPlay = 8, mapid = 2 };
        DataPlayModel same = new DataPlayModel { levelPlay = 8, mapid = 1, gold = 500, levelPlayer = 7, listscore = "10,20" };
        online.listDataPlay = new List<DataPlayModel> { far, otherMap, same, new DataPlayModel { levelPlay = 8, mapid = 1, gold = 500, levelPlayer = 7 } };
        online.mapId = 1;
        online.maptype = 0;
        online.MapdatavsUser();
        Assert.Equal(8, online.listplayers[1].dataplay.levelPlay);
        Assert.Equal(1, online.listplayers[1].dataplay.mapid);
        Assert.Equal(7, online.listplayers[1].level);
        Assert.InRange(online.listplayers[1].gold, 1000, 99900);
        Assert.Equal(new[] { 10, 20 }, same.scores);
    }

    [Fact]
    public void WinningPaysThePotAndLevelsUpLosingCountsALoss()
    {
        Load("Menu");
        OnlineManager online = OnlineManager.getInstance();
        // Player 0 is always me with score 500. Players 1 to myPlace score 1001 upward and beat
        // me, the rest score below me, so myPlace is my finishing place counted from zero.
        void Play(int players, int bet, int myPlace)
        {
            online.initNewMatch(players, bet);
            online.me = PlayerDataManager.Instance.mPlayer;
            online.listplayers[0] = online.me;
            for (int i = 0; i < players; i++)
            {
                online.listplayers[i].userid = i == 0 ? online.me.userid : "u" + i;
                online.listplayers[i].score = i == 0 ? 500 : i <= myPlace ? 1000 + i : i;
            }
            online.finishPlay();
        }

        Play(4, 2000, 0);
        // A separate PlayerModel reloaded with getMemUser checks what finishPlay saved, not the
        // in-memory player.
        PlayerModel saved = new PlayerModel();
        saved.getMemUser();
        Assert.Equal(8000, Constants.GetGold());
        Assert.Equal((1, 0, 2, 20), (saved.win, saved.lose, saved.level, saved.getxp()));
        Assert.Equal("恭喜你，你刚刚达到水平2", DialogSocial.instance.message.text);

        Play(4, 2000, 3);
        saved.getMemUser();
        // Finishing last of four leaves gold at 8000 but counts a loss, and xp still grows, from
        // 20 to 28.
        Assert.Equal(8000, Constants.GetGold());
        Assert.Equal((1, 1, 2, 28), (saved.win, saved.lose, saved.level, saved.getxp()));

        // Ten players: the pot is shared 60/30/10, and second place is no win.
        Play(10, 1000, 1);
        saved.getMemUser();
        Assert.Equal(11000, Constants.GetGold());
        Assert.Equal(2, saved.lose);
        // The pot is 10 × 1000 = 10000, shared as 6000, 3000 and 1000 for the first three places.
        // The fourth place's -1000 is the lost stake, and my gold becomes 8000 + 3000 = 11000.
        Assert.Equal(new[] { 6000, 3000, 1000, -1000 }, online.listplayers.Take(4).Select(p => p.goldRe));
    }

    [Fact]
    public void RecordedMatchesComeFromTheGivenTextThenTheSavedFileThenTheShippedData()
    {
        OnlineManager online = OnlineManager.getInstance();
        string three = JsonConvert.SerializeObject(new[] { "a", "b", "c" }.ToDictionary(k => k, k => new DataPlayModel { mapid = 2 }));
        online.saveDataPlays(three);
        Assert.Equal(three, online.getDataplaymem());
        // Even with three records just saved, loading with empty text is expected to give the 30
        // shipped records.
        online.loaddataplay(string.Empty);
        Assert.Equal(30, online.listDataPlay.Count);

        // Once memlinkdataplay is set, the saved three become the source. The list is cleared
        // first, so a count of 3 cannot include the earlier 30.
        FIRhelper.Instance.memlinkdataplay = "dataplay-2026-12";
        online.listDataPlay.Clear();
        online.loaddataplay(string.Empty);
        Assert.Equal(3, online.listDataPlay.Count);

        FIRhelper.Instance.memlinkdataplay = string.Empty;
        // Text passed in directly is expected to win, even with the link emptied.
        online.loaddataplay(JsonConvert.SerializeObject(new[] { "a", "b", "c", "d" }.ToDictionary(k => k, k => new DataPlayModel())));
        Assert.Equal(4, online.listDataPlay.Count);
    }

    [Fact]
    public void StatsGoToTheGameServerOnlyForALoggedInPlayer()
    {
        Load("Menu");
        PlayerModel me = PlayerDataManager.Instance.mPlayer;
        Constants.SetCrystal(35);
        Constants.AddCoin(1200);
        // An e-mail address as the name reaches the server escaped, "+" and all.
        string id = Guid.NewGuid().ToString("N");
        // A fresh GUID makes the expected line unique in the server's log, so a count of zero
        // shows that no request was sent, by this test or an earlier one.
        me.userid = "pilot+" + id + "@example.com";
        me.level = 3;
        me.win = 4;
        me.lose = 2;
        string line = "/galaxy/update?username=pilot%2B" + id + "%40example.com&password=&level=3&money=0&win=4&lose=2&crystal=35&coin=1200";
        TopControl.Instance.StartCoroutine(OnlineManager.getInstance().updatePlayer());
        // Thirty frames, half a second of game time, give a request time to reach the server
        // before the count is read.
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
        }
        Assert.Equal(0, Logged(line));

        // With islogin set, the same coroutine is expected to send exactly one matching request.
        me.islogin = 1;
        RunUntilLogged(line, () => TopControl.Instance.StartCoroutine(OnlineManager.getInstance().updatePlayer()));
    }

    [Fact]
    public void MoreGamesShowClickOnceForARewardAndClose()
    {
        Load("Menu");
        MoreGameManager more = Object.FindObjectOfType<MoreGameManager>();
        int reward = -1;
        // Only the last listener, the reward callback, is registered; the test needs no other
        // event.
        more.RegisterListener(null, null, null, null, null, r => reward = r);
        more.LoadMoreGames();
        Run(() => !more.IsMoreGamesLoading());
        Assert.True(more.ShowMoreGames());
        Assert.Equal(new[] { "Tower Guard", "Sky Racer", "Gem Puzzle" }, more.listAdItem.Where(i => i.gameObject.activeSelf).Select(i => i.txtName.text));
        Assert.Equal("150", more.listAdItem[1].txtReward.text);
        // Icons load after the list is shown; every image the server sends is the same blank PNG.
        Run(() => more.listAdItem[2].icon.sprite != null);
        // Three ads on a 720x1280 portrait screen slide from -650 up to 869 - 640.
        Run(() => Math.Abs(more.moreGameTransform.localPosition.y - 229) <= 5);

        // The first click on an ad logs reward=1, passes its 150 to the listener and opens its
        // store link. A second click on the same ad logs reward=0 and gives no reward callback.
        RunUntilLogged("/ads/log/click?id=mg2&reward=1", () => Engine.Click(more.listAdItem[1].button));
        Assert.Equal(150, reward);
        Assert.Equal("http://localhost:7982/store/com.example.racer", Application.openedURL);
        Run(() => !more.panelAd.activeSelf);
        reward = -1;
        Assert.True(more.ShowMoreGames());
        RunUntilLogged("/ads/log/click?id=mg2&reward=0", () => Engine.Click(more.listAdItem[1].button));
        Assert.Equal(-1, reward);

        Assert.True(more.ShowMoreGames());
        // OnBack should report that it handled the back press by closing the panel, and the close
        // is logged with the group id.
        RunUntilLogged("/ads/log/close?group=mg-group-1", () => Assert.True(more.OnBack()));
        Assert.False(more.IsMoreGamesShowing());
    }

    [Fact]
    public void MoreGamesFallBackToACacheUnderFifteenMinutesOld()
    {
        Load("Menu");
        MoreGameManager more = Object.FindObjectOfType<MoreGameManager>();
        int failed = 0;
        // Only the second listener, which receives the failure code and message, is registered.
        more.RegisterListener(null, (code, message) => failed = code, null, null, null, null);
        // A request that cannot be prepared fails at once and blocks no later load.
        SdkManager.Instance.serverUrl = string.Empty;
        more.LoadMoreGames(0, 0, true);
        Assert.Equal(400, failed);
        // No server is expected on port 9, so the request should fail and report 408.
        SdkManager.Instance.serverUrl = "http://localhost:9/";
        failed = 0;
        more.LoadMoreGames(0, 0, true);
        Run(() => failed != 0);
        Assert.Equal(408, failed);

        string cache = "{\"code\":0,\"data\":{\"1\":\"g\",\"2\":[{\"1\":\"c1\",\"2\":\"com.example.cached\",\"3\":\"Cached Game\",\"4\":\"http://localhost:9/icon.png\",\"5\":50}]}}";
        PlayerPrefs.SetString("ALLATRO.Sdk.Services.Ads.MoreGames_cache", cache);
        // The cache time is written with the invariant culture. At 16 minutes old the cache is too
        // old and the load still fails with 408.
        PlayerPrefs.SetString("ALLATRO.Sdk.Services.Ads.MoreGames_cache_time", DateTime.UtcNow.AddMinutes(-16).ToString(CultureInfo.InvariantCulture));
        failed = 0;
        more.LoadMoreGames(0, 0, true);
        Run(() => failed != 0);
        Assert.Equal(408, failed);
        // At 14 minutes the cache is used: one item is shown and the second slot stays hidden.
        PlayerPrefs.SetString("ALLATRO.Sdk.Services.Ads.MoreGames_cache_time", DateTime.UtcNow.AddMinutes(-14).ToString(CultureInfo.InvariantCulture));
        failed = 0;
        more.LoadMoreGames(0, 0, true);
        Run(() => !more.IsMoreGamesLoading());
        Assert.Equal(0, failed);
        Assert.Equal("Cached Game", more.listAdItem[0].txtName.text);
        Assert.False(more.listAdItem[1].gameObject.activeSelf);
    }

    [Fact]
    public void PopupShowsSlidesAndDotsLogsEachImpressionOnceAndRewardsOnce()
    {
        Load("Menu");
        AdManager ads = Object.FindObjectOfType<AdManager>();
        FullPopupItem popup = ads.fullPopupController.itemAds;
        bool opened = false;
        int reward = -1;
        string failed = null;
        ads.onOpening = () => opened = true;
        ads.onGetReward = r => reward = r;
        ads.onFailedToLoad = message => failed = message;
        // Set 2 is expected to fail to load, so showing it must not fire the opening callback.
        ads.LoadAd(2);
        Run(() => failed != null);
        ads.ShowAd(2);
        Assert.False(opened);

        int images = 0;
        ads.imageLoader.onImageLoaded += (bundleId, sprite) => images++;
        ads.LoadAd(1);
        // Set 1 has three slides, so the wait ends when all three images have loaded.
        Run(() => images == 3);
        ads.ShowAd(1);
        Assert.True(opened);
        Assert.Equal(3, popup.contentRectTransform.childCount);
        // The three dots are spaced 40 apart and centred on zero.
        Assert.Equal(new[] { -40f, 0, 40 }, Enumerable.Range(0, 3).Select(i => popup.dotGroupTransform.GetChild(i).localPosition.x));

        // Moving to slide 1 logs its impression once. Repeating the move logs nothing new, and the
        // saved impressions list holds a single id.
        RunUntilLogged("/ads/log/show?id=pp2&group=", () => popup.ChangeCurrentAdsCenter(1));
        popup.ChangeCurrentAdsCenter(1);
        Assert.Single(JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString("ALLATRO.Sdk.Services.Ads.impressions")));

        // Clicking slide 0 logs reward=1, pays its 100, opens the store link and hides the popup.
        RunUntilLogged("/ads/log/click?id=pp1&reward=1", () => Engine.Click(popup.contentRectTransform.GetChild(0).GetComponent<Button>()));
        Assert.Equal(100, reward);
        Assert.Equal("http://localhost:7982/store/com.example.tower", Application.openedURL);
        Assert.False(popup.gameObject.activeSelf);
        Engine.Frame();
        ads.ShowAd(1);
        // A second click on the same slide logs reward=0. Unlike more games, the popup still calls
        // the reward callback, this time with 0.
        RunUntilLogged("/ads/log/click?id=pp1&reward=0", () => Engine.Click(popup.contentRectTransform.GetChild(0).GetComponent<Button>()));
        Assert.Equal(0, reward);

        Engine.Frame();
        ads.ShowAd(1);
        // Closing without a click logs a close for the popup's group.
        RunUntilLogged("/ads/log/close?group=popup-group-1", () => popup.Close());
        Assert.False(ads.fullPopupController.IsAdShowing());
    }
}
