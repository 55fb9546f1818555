// The example host's part of the engine: builds each scene's objects and links them as the
// scene files would. Prefabs sit under an inactive holder, as assets that never run.
using ALLATRO.Sdk.Services.Ads;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    /// <summary>
    /// Names other than the four below build nothing.
    /// </summary>
    public static void Build(string scene)
    {
        switch (scene)
        {
            case "Lobby":
                SoundController sound = Add<SoundController>("SoundController");
                // The sound sources become children of the controller, named AudioSource0 to
                // AudioSource9.
                sound.sounds = Many<AudioSource>(10, sound);
                // Wire creates a child for each still-empty public object field; the lines after
                // it add the components and move the children that Wire alone does not.
                LobbyController lobby = Wire(Add<LobbyController>("Lobby"));
                lobby.gameObject.AddComponent<AudioSource>();
                lobby.bgSpine.AddComponent<Animator>();
                // Under the panel, these buttons are hidden and shown along with it.
                lobby.yes.transform.SetParent(lobby.quitPanel.transform);
                lobby.no.transform.SetParent(lobby.quitPanel.transform);
                lobby.btnReceiveVN.transform.SetParent(lobby.happyVietNam.transform);
                Hide(lobby.quitPanel, lobby.bgSpine, lobby.happyVietNam, lobby.instructionText);
                break;
            case "Loading":
                Add<LoadingScreen>("Loading");
                break;
            case "Menu":
                Menu();
                break;
            case "GamePlay":
                Add<LoadJson>("LoadJson");
                MapControll map = Wire(Add<MapControll>("Map"));
                // Parented to meadow so that hiding meadow hides both.
                map.meadowSup1.transform.SetParent(map.meadow.transform);
                map.meadowSup2.transform.SetParent(map.meadow.transform);
                Hide(map.machine, map.darkSky, map.jungle, map.volcano, map.meadow, map.desert, map.galaxy, map.sea,
                    map.rainEffect, map.rainEffect2, map.waveManager, map.waveManagerNew, map.pathList, map.pathListNew);
                break;
        }
    }

    static void Menu()
    {
        // Unity runs no Awake under an inactive parent, so objects kept here stay templates until
        // they are copied out.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Hide(Wire(Add<DialogSocial>("DialogSocial")).dialog);
        Add<LoadJsonUpgrade>("LoadJsonUpgrade");

        WaitControl wait = Add<WaitControl>("FindPlayer");
        PlayerItemControl item = Add<PlayerItemControl>("PlayerItem", prefabs);
        item.gameObject.AddComponent<Image>();
        // Wire skips array fields, since an array is not a UnityEngine.Object, so the sprite
        // arrays are set by hand.
        Wire(item).spPlane = Many<Sprite>(5);
        item.spbgitem = Many<Sprite>(2);
        Transform info = new GameObject("info").transform;
        info.SetParent(item.transform);
        // These children, made by Wire, are moved under one info node.
        foreach (Component c in new Component[] { item.name, item.level, item.gold, item.plane, item.planeLevel, item.planename, item.planeRank })
        {
            c.transform.SetParent(info);
        }
        // Set before Wire(wait), which leaves filled fields alone, so the template is this item
        // and not a new empty child.
        wait.itemPrefab = item;
        Hide(Wire(wait).gameObject);

        TopControl top = Add<TopControl>("Top");
        // Given before Wire so the top bar shares this find-player screen instead of getting one
        // of its own.
        top.findPlayer = wait;
        // The tabs are children of shop, so hiding shop two lines on hides them too.
        Wire(top).shopTabs = Many<GameObject>(2, top.shop);
        Hide(top.shop);

        MainOnlineControl online = Add<MainOnlineControl>("MainOnline");
        online.findPlayer = wait;
        online.sparrBet = Many<Sprite>(2);
        online.arrbtbet = Many<Button>(6, online);
        online.arrtxtBtplayer = Many<Text>(3, online);
        online.arrtbtplaer = Many<Transform>(3, online);
        for (int i = 0; i < 3; i++)
        {
            // The rows sit at heights 1, 0 and -1.
            online.arrtbtplaer[i].localPosition = new Vector3(0, 1 - i, 0);
        }
        Wire(online);

        MoreGameManager more = Add<MoreGameManager>("MoreGames");
        Wire(more).moreGameTransform.SetParent(more.panelAd.transform);
        more.scrollBarHandleImage.transform.SetParent(more.panelAd.transform);
        // The list must already exist, because Wire never fills a List field. Each item is wired
        // so that its text, image and button fields exist.
        more.listAdItem.AddRange(Many<MoreGameItem>(5, more.moreGameTransform).Select(Wire));
        Hide(more.panelAd);

        AdManager ads = Wire(Add<AdManager>("AdManager"));
        ads.fullPopupController.adsManager = ads;
        FullPopupItem popup = Wire(ads.fullPopupController).itemAds;
        popup.slideItem = Wire(Add<SlideItem>("Slide", prefabs)).gameObject;
        popup.slideItem.AddComponent<Image>();
        popup.slideItem.AddComponent<Button>();
        // The dot template is a bare Image under the inactive holder.
        popup.dotPrefab = Add<Image>("Dot", prefabs).gameObject;
        Wire(popup).canvasScaler.referenceResolution = new Vector2(720, 1280);
        Hide(popup.gameObject);
    }

    static T Add<T>(string name, Object parent = null) where T : Object
    {
        return (T)Make(typeof(T), name, parent);
    }

    /// <summary>
    /// Each name is the type name plus the index, such as Text0 and Text1.
    /// </summary>
    static T[] Many<T>(int count, Object parent = null) where T : Object
    {
        return Enumerable.Range(0, count).Select(i => Add<T>(typeof(T).Name + i, parent)).ToArray();
    }

    static Object Make(Type type, string name, Object parent)
    {
        // A Sprite is not a scene object, so it is made bare, with no GameObject or parent.
        if (type == typeof(Sprite))
        {
            return new Sprite { name = name };
        }
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the scene root; false keeps the local position and
        // scale as they are instead of matching world ones.
        go.transform.SetParent(parent is Component c ? c.transform : (parent as GameObject)?.transform, false);
        if (type == typeof(Button))
        {
            go.AddComponent<Image>();
        }
        // GameObject fields get the object itself, Transform fields its transform, and any other
        // type a new component of that type.
        return type == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
    }

    /// <summary>
    /// Links every empty object field to a new child of its own, as the scene file links them.
    /// </summary>
    static T Wire<T>(T c) where T : Component
    {
        // Only public instance fields are filled; properties and private fields keep their values.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.GetValue(c) == null && typeof(Object).IsAssignableFrom(f.FieldType))
            {
                // The child takes the field's name, so each made object can be found by the field
                // it fills.
                f.SetValue(c, Make(f.FieldType, f.Name, c));
            }
        }
        return c;
    }

    static void Hide(params GameObject[] objects)
    {
        foreach (GameObject go in objects)
        {
            go.SetActive(false);
        }
    }
}
