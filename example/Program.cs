// The example host: does the engine's part for the game, from the start screen to an online
// match. It builds each scene as its scene file would, runs frames, and presses what a player
// presses (a button of the scene file calls its method). Start the stand-in server first for the
// ads. An argument sets the gold to start with.
using ALLATRO.Sdk.Services.Ads;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// With a number argument, the saved gold is set to exactly that amount: AddCoin adds the
// difference, so 200 stored and an argument of 500 gives AddCoin(300). A non-number argument makes
// int.Parse throw.
if (args.Length > 0)
{
    Constants.AddCoin(int.Parse(args[0]) - Constants.GetGold());
}
// The hook is set before the first LoadScene so that the Lobby scene's objects exist once it
// loads.
Engine.BuildScene = Scenes.Build;
SceneManager.LoadScene("Lobby");
// Retried every frame until the lobby has appeared and Engine.Click reports the press as taken.
Run(() => LobbyController.instance != null && Engine.Click(LobbyController.instance.tapToPlay));
Console.WriteLine("Tap to play pressed as it showed, at " + Time.time.ToString("0.00") + " s");
Console.WriteLine("Tips: " + string.Join(" | ", Constants.listTip));
Console.WriteLine("Slogans: " + string.Join(" | ", Constants.listSlogan));
Run(() => Engine.Scene == "Menu");
// One more frame runs after the scene name turns to Menu, before its objects are looked up.
Engine.Frame();

MainOnlineControl menu = Object.FindObjectOfType<MainOnlineControl>();
Console.WriteLine("Gold " + menu.txtgold.text + ", crystals " + menu.txtCrystal.text);
MoreGameManager more = Object.FindObjectOfType<MoreGameManager>();
more.RegisterListener(null, (code, message) => Console.WriteLine("More games failed: " + code + " " + message), null, null, null, null);
more.LoadMoreGames();
Run(() => !more.IsMoreGamesLoading());
if (more.ShowMoreGames())
{
    // Hidden slots count as done, so this waits only for the icons of the slots in use.
    Run(() => more.listAdItem.All(item => !item.gameObject.activeSelf || item.icon.sprite != null));
    Console.WriteLine("More games: " + string.Join(", ", more.listAdItem.Where(item => item.gameObject.activeSelf).Select(item => item.txtName.text + " +" + item.txtReward.text)));
    more.OnBack();
}
AdManager ads = Object.FindObjectOfType<AdManager>();
int images = 0;
ads.imageLoader.onImageLoaded += (bundleId, sprite) => images++;
ads.LoadAd(1);
// Stops at three delivered images or after three seconds of game time, whichever comes first.
float giveUp = Time.time + 3;
Run(() => images == 3 || Time.time > giveUp);
ads.ShowAd(1);
// Can print zero: ShowAd shows nothing while the set's images are not all in.
Console.WriteLine("Popup slides: " + ads.fullPopupController.itemAds.contentRectTransform.childCount);
if (ads.fullPopupController.IsAdShowing())
{
    ads.fullPopupController.itemAds.Close();
}

menu.onClickBet(1);
menu.onnumPlay(1);
menu.onClickPlay();
// An open dialog means no match started, so the run ends here with its message.
if (DialogSocial.instance.dialog.activeSelf)
{
    Console.WriteLine("Dialog: " + DialogSocial.instance.message.text);
    return;
}
// Taken while the menu is still loaded; its player rows are read after GamePlay loads.
WaitControl wait = TopControl.Instance.findPlayer;
Run(() => Engine.Scene == "GamePlay");
foreach (PlayerItemControl item in wait.items)
{
    Console.WriteLine("Player " + item.name.text + " LV" + item.level.text + " gold " + item.gold.text + " " + item.planename.text + " " + item.planeLevel.text + " " + item.planeRank.text);
}
Engine.Frame();
MapControll map = MapControll.instance;
Console.WriteLine("Battle: " + string.Join(", ", new[] { map.machine, map.darkSky, map.jungle, map.volcano, map.meadow, map.desert, map.galaxy, map.sea, map.waveManager, map.waveManagerNew }
    .Where(go => go.activeSelf).Select(go => go.name)) + "; " + LoadJson.instance.dataLevel.Trim() + "; isplayonline " + Constants.isplayonline);

static void Run(Func<bool> until)
{
    // The condition is checked before each frame, so one that is already true runs no frame; after
    // 600 frames with it still false, the next check throws.
    for (int frame = 0; !until(); frame++)
    {
        if (Application.quitted)
        {
            Environment.Exit(0);
        }
        if (frame == 600)
        {
            throw new TimeoutException("Ten seconds of frames passed while waiting");
        }
        Engine.Frame();
    }
}
