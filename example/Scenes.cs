// Builds the objects of each scene as the game's engine scenes would (names, tags, wired fields)
// and registers the builders by scene name with the engine stand-in's host. Art is blank.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using SmartLocalization.Editor;
using UnityStandardAssets.ImageEffects;

public static class Scenes
{
    /// <summary>
    /// Registers every scene, forgets the singletons of an earlier start and opens the scene.
    /// </summary>
    public static void Start(string scene)
    {
        // Clears the singletons so the newly built managers can claim them: SelectionManager.Awake
        // only sets instance while it is null, so on a second start the objects of the earlier run
        // would otherwise stay the instances.
        GameManager.s_Instance = null;
        SelectionManager.instance = null;
        MainSceneManager.instance = null;
        Host.RegisterScene("Splash", BuildSplash);
        Host.RegisterScene("Ending", () => PuzzleCamera(new Vector3(0, 10, 0)));
        // Registers five chapter title scenes, Level0-1 to Level0-5, and fifty stage scenes,
        // Level1-1 to Level5-10. For example, chapter 2 stage 3 is Level2-3, the name that
        // SelectionManager.InitiateLevel loads.
        for (int c = 1; c <= 5; c++)
        {
            Host.RegisterScene("Level0-" + c, BuildTitle);
            for (int s = 1; s <= 10; s++)
            {
                Host.RegisterScene("Level" + c + "-" + s, BuildStage);
            }
        }
        // Must come after the registrations: Host.Build looks the name up in its dictionary, so an
        // unregistered scene name throws there.
        Host.Start(scene);
    }

    /// <summary>
    /// Host.Build wakes only objects that are active in the hierarchy, so an object made with
    /// active false gets no Awake when its scene is built.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name, parent);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Program waits on these alphas: TitleScreen starts at 0 and is polled until it reaches 1.
    /// </summary>
    static CanvasGroup Fader(string name, float alpha, Transform parent = null, bool active = true)
    {
        CanvasGroup group = Add<CanvasGroup>(name, parent, active);
        group.alpha = alpha;
        return group;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    static void PuzzleCamera(Vector3 position)
    {
        // The MainCamera tag is what Camera.main looks for; the Ending scene gets only this
        // camera.
        Camera camera = Add<Camera>("Camera_Puzzle");
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<VignetteAndChromaticAberration>();
        camera.fieldOfView = 35f;
        camera.transform.position = position;
    }

    static void BuildSplash()
    {
        Splash splash = Add<Splash>("Splash");
        // Both splash groups start fully transparent.
        splash.goPublishers = Fader("Publishers", 0f).gameObject;
        splash.goIxtavo = Fader("Logo", 0f).gameObject;
    }

    /// <summary>
    /// The title scene of a chapter: the kept managers with their panels and stage buttons, the
    /// title, the camera, the ads panel and the store panel.
    /// </summary>
    static void BuildTitle()
    {
        // Both singletons and their audio sources share this one object; Program reads gm.asBGM to
        // list the music played.
        GameObject goManagers = Make("Managers");
        Transform t = goManagers.transform;
        SelectionManager sm = goManagers.AddComponent<SelectionManager>();
        sm.asUISound = goManagers.AddComponent<AudioSource>();
        sm.acArrowTap = Clip("arrow_tap");
        sm.acLevelOpen = Clip("level_open");
        GameManager gm = goManagers.AddComponent<GameManager>();
        gm.asAmbient = goManagers.AddComponent<AudioSource>();
        gm.asBGM = goManagers.AddComponent<AudioSource>();
        gm.asSFX = goManagers.AddComponent<AudioSource>();
        gm.acRabbitHop = Clip("rabbit_hop");
        gm.acRabbitLand = Clip("rabbit_land");
        gm.acRabbitTunnel = Clip("rabbit_tunnel");
        gm.acRabbitSummon = Clip("rabbit_summon");
        gm.acRabbitRoad = Clip("rabbit_road");
        gm.acWinner = Clip("winner");
        gm.matGreyWell = new Material { name = "GreyWell" };
        gm.goSliderBGM = Add<Slider>("SliderBGM", t).gameObject;
        gm.goSliderSFX = Add<Slider>("SliderSFX", t).gameObject;
        // The rabbit starts inactive, so it is neither woken nor live when the scene is built.
        gm.goRabbit = Add<RabbitScript>("Rabbit", t, false).gameObject;
        gm.goConfetti = Make("Confetti", t, false);
        gm.goClouds = Make("Clouds", t, false);
        gm.goClouds.transform.localPosition = new Vector3(0, 1, 0);
        gm.goBtnZoomIn = Make("BtnZoomIn", t);
        gm.goBtnZoomOut = Make("BtnZoomOut", t);
        gm.goTopBlackBG = Make("TopBlackBG", t);
        gm.goBottomBlackBG = Make("BottomBlackBG", t);

        // Hidden at first; OpenUI activates it and sets its alpha to 1 again.
        sm.goSelectionPanel = Fader("SelectionPanel", 1f, t, false).gameObject;
        Transform panel = sm.goSelectionPanel.transform;
        for (int c = 1; c <= 5; c++)
        {
            // Page c-1 holds chapter c, the same index that UpdateSelectionScreen shows for
            // nChapter.
            sm.goChapterPages[c - 1] = Make("Chapter" + c, panel);
            for (int s = 1; s <= 10; s++)
            {
                LevelManager stage = Add<LevelManager>("Stage" + c + "-" + s, sm.goChapterPages[c - 1].transform);
                stage.nChapter = c;
                stage.nStage = s;
                // The four children match ChangeState's states in order: 0 locked, 1 active, 2
                // finished, 3 unfinished.
                stage.goLocked = Make("Locked", stage.transform);
                stage.goActive = Make("Active", stage.transform);
                stage.goFinished = Make("Finished", stage.transform);
                stage.goUnfinished = Make("Unfinished", stage.transform);
                // Flattened index: chapter 2 stage 3 gives (2-1)*10+3-1 = 12. Program uses the
                // same formula to pick the latest stage's button.
                gm.goStages[(c - 1) * 10 + s - 1] = stage.gameObject;
            }
        }
        sm.goPrevArrow = Make("PrevArrow", panel);
        sm.goNextArrow = Make("NextArrow", panel);
        sm.goUnlocker = Make("Unlocker", panel, false);
        sm.goSteamPanel = Fader("SteamPanel", 0f, t, false).gameObject;
        // Hidden until a win; Program reads its activeSelf afterwards.
        sm.goBtnNext = Add<Image>("BtnNext", t, false).gameObject;
        sm.imgBGTrans = Add<Image>("BGTrans", t);
        sm.txtTitle = Add<Text>("TitleText", t);
        sm.txtQuote = Add<Text>("QuoteText", t);
        // Program finds the play button by this object name, so the name must stay as it is.
        Add<Text>("PlayButton", t).gameObject.AddComponent<LocalizedText>().localizedKey = "Play";

        GameObject goStore = Fader("StorePanel", 1f, t, false).gameObject;
        Purchasing purchasing = goStore.AddComponent<Purchasing>();
        IAPButton unlock = Add<IAPButton>("UnlockButton", goStore.transform);
        unlock.productId = "unlock_all_chapters";
        // The purchase results of the unlock button go to Purchasing's confirm and fail handlers.
        unlock.onPurchaseComplete += purchasing.ConfirmPurchase;
        unlock.onPurchaseFailed += purchasing.FailedPurchase;
        purchasing.goUnlockButton = unlock.gameObject;
        purchasing.goAssetLoader = Make("AssetLoader", goStore.transform);

        MainSceneManager title = Add<MainSceneManager>("MainSceneManager");
        title.goCollider = Make("TitleCollider");
        title.goSelectionManager = goManagers;
        // The title starts invisible over a black screen at full alpha.
        title.goTitleScreen = Fader("TitleScreen", 0f).gameObject;
        title.goBlackScreen = Fader("BlackScreen", 1f).gameObject;
        PuzzleCamera(new Vector3(0, 10, 0));

        Transform ads = Make("AdsPanel").transform;
        // The nesting is AdsPanel, then Contents, then an inactive Android object, then the
        // package-named object; being under an inactive parent, the innermost object is not live.
        Make("com.example.hopper", Make("Android", Make("Contents", ads).transform, false).transform);
        ads.gameObject.AddComponent<AdScript>();
    }

    /// <summary>
    /// Indexed by the TileCollider.enumDirection order UP, DOWN, LEFT, RIGHT: UP is +z, DOWN is -z,
    /// LEFT is -x and RIGHT is +x. The cast in MakeTile relies on this order.
    /// </summary>
    static readonly Vector3[] v3Sides = { new Vector3(0, 0, 1), new Vector3(0, 0, -1), new Vector3(-1, 0, 0), new Vector3(1, 0, 0) };

    static Tile MakeTile(string name, string tag, float x, float z)
    {
        GameObject go = Make(name);
        // Tile.Awake parses the upper-cased tag into tileType, so the tag must be set before the
        // scene is woken and must be one of the enumType names.
        go.tag = tag;
        go.transform.position = new Vector3(x, 0, z);
        go.AddComponent<Collider>().size = new Vector3(1, 0.2f, 1);
        // The material is named after the tag; Tile.Awake keeps it so that WellIsUsed(false) can
        // restore it after the grey well material.
        go.AddComponent<MeshRenderer>().material = new Material { name = tag };
        Tile tile = go.AddComponent<Tile>();
        for (int d = 0; d < 4; d++)
        {
            TileCollider side = Add<TileCollider>("Side" + d, go.transform);
            side.csTile = tile;
            side.direction = (TileCollider.enumDirection)d;
            // Each side sits 0.75 units out and is 0.4 wide, so it spans 0.55 to 0.95 from the
            // tile's centre. That lies inside the body of a tile one unit away on that side (0.5
            // to 1.5) and outside this tile's own body (up to 0.5).
            side.transform.localPosition = v3Sides[d] * 0.75f;
            Collider trigger = side.gameObject.AddComponent<Collider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.4f, 0.2f, 0.4f);
            // Arrows stay hidden until ShowArrows finds a way out on that side.
            tile.goArrows[d] = Make("Arrow" + d, go.transform, false);
        }
        // The grass starts hidden; Chain shows it when the rabbit lands on the tile.
        Grass grass = Add<Grass>("Grass", go.transform, false);
        grass.goGrassTile = Make("GrassTile", grass.transform);
        grass.goGrass = new[] { Make("Blade", grass.transform) };
        tile.goGrass = grass.gameObject;
        return tile;
    }

    /// <summary>
    /// A stage board with every tile type (x to the right, z up):
    /// z=2: Well2 P4
    /// z=1: Well1 P3 Stop Turn
    /// z=0: P0    P1 Bridge P2
    /// Turn starts pointing right. Summoned on P0, the rabbit wins by P1, Bridge, Turn, P3, Well1, P4.
    /// </summary>
    static void BuildStage()
    {
        // Centred over the board, which spans x 0 to 3 and z 0 to 2.
        PuzzleCamera(new Vector3(1.5f, 10, 1));
        MakeTile("P0", "puzzle", 0, 0);
        MakeTile("P1", "puzzle", 1, 0);
        MakeTile("Bridge", "bridge", 2, 0);
        MakeTile("P2", "puzzle", 3, 0);
        Tile well1 = MakeTile("Well1", "tunnel", 0, 1);
        MakeTile("P3", "puzzle", 1, 1);
        MakeTile("Stop", "stop", 2, 1);
        // Tile.Awake stores this as the start direction that Reset restores. Pointing right from
        // x=3 there is no neighbour, so CanEnter is false that way.
        MakeTile("Turn", "directional", 3, 1).direction = TileCollider.enumDirection.RIGHT;
        Tile well2 = MakeTile("Well2", "tunnel", 0, 2);
        MakeTile("P4", "puzzle", 1, 2);
        // The wells are paired both ways, so whichever one the rabbit enters, Chain can move it to
        // the other and grey both.
        well1.tilePair = well2;
        well2.tilePair = well1;

        MeshRenderer flower = Add<MeshRenderer>("Flower");
        MeshRenderer tree = Add<MeshRenderer>("Tree");
        Make("Bird", tree.transform, false);
        // Both winner objects start with their renderers off and carry the winner tag; the Bird
        // under the tree starts inactive.
        foreach (MeshRenderer winner in new[] { flower, tree })
        {
            winner.enabled = false;
            winner.gameObject.tag = "winner";
        }
    }
}
