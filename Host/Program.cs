// Host example: does the Unity player's part for the game in src/ on the stand-in engine in stubs/.
// It builds the scene (the engine's part only: objects, components, lists, serialized values and
// prefabs; no game rule), activates it, and then reads one command a line from standard input:
//   tap NAME | wait SECONDS | key KEYCODE | consent accept|dismiss [id=0|1 ...] | screen | quit
// Each command's output ends with the line "ok". Started with --fast, frames are not paced to real
// time. Engine and plug-in log lines go to standard error.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using EasyMobile;
using EZCameraShake;
using MagneticScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    // Every name the game plays through AudioManager.Play, plus "Ambient" that StartAudio needs.
    private static readonly string[] SoundNames =
    {
        "Ambient", "Back", "Button", "CoinsPickup", "DoubleButton", "FireworkConjure", "FireworkExplosion",
        "FireworkStart", "Flip1", "Freeze", "ItemButton", "LevelStart", "LevelUp", "Lightning", "Lose",
        "MenuChange", "ProgressTicks", "Purchase", "Reset", "RewardToast1", "RewardToast2", "StarDrop",
        "StarDrop2", "Teleport1", "Teleport2", "TeleportSelection", "Unfreeze1", "Unfreeze2", "Unlock",
        "WheelStart", "WheelTick", "WheelWin", "Win1", "Win2", "Win3"
    };

    private static TextWriter s_out;
    private static bool s_fast;
    private static readonly Stopwatch s_clock = Stopwatch.StartNew();
    private static readonly Dictionary<string, int> s_heard = new Dictionary<string, int>();

    public static int Main(string[] args)
    {
        s_fast = Array.IndexOf(args, "--fast") >= 0;
        s_out = Console.Out;
        Console.SetOut(Console.Error);

        BuildScene();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            string command = line.Split(' ')[0];
            string argument = line.Substring(command.Length).Trim();
            if (command == "quit")
            {
                break;
            }
            try
            {
                RunCommand(command, argument);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                s_out.WriteLine("error: " + e.Message);
            }
            s_out.WriteLine("ok");
            s_out.Flush();
        }
        return 0;
    }

    private static void RunCommand(string command, string argument)
    {
        switch (command)
        {
            case "tap":
                Tap(argument);
                break;
            case "wait":
                Frames((int)Math.Round(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) * 60));
                break;
            case "key":
                EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument));
                Frames(1);
                break;
            case "consent":
                Consent(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                break;
            case "screen":
                PrintScreen();
                break;
            default:
                s_out.WriteLine("unknown command " + command);
                break;
        }
    }

    // Runs frames; without --fast each frame waits for its 1/60 s of real time.
    private static void Frames(int count)
    {
        long start = s_clock.ElapsedMilliseconds;
        for (int i = 1; i <= count; i++)
        {
            EngineLoop.Frame();
            long due = start + i * 1000L / 60 - s_clock.ElapsedMilliseconds;
            if (!s_fast && due > 0)
            {
                Thread.Sleep((int)due);
            }
        }
    }

    private static void Tap(string name)
    {
        List<GameObject> touchables = EngineLoop.SceneObjects()
            .Where(go => go.activeInHierarchy && go.GetComponent<TouchComponent>() != null).ToList();
        // A whole name or path segment first ("Token 1" is not "Token 11"), then any ending.
        GameObject target = touchables.FirstOrDefault(go => go.name == name || EngineLoop.PathOf(go).EndsWith("/" + name))
            ?? touchables.FirstOrDefault(go => EngineLoop.PathOf(go).EndsWith(name));
        if (target == null)
        {
            s_out.WriteLine("no touchable " + name);
            return;
        }
        // Began arrives the next frame and Ended the frame after.
        EngineLoop.Tap(target);
        Frames(3);
    }

    private static void Consent(string[] words)
    {
        ConsentDialog dialog = ConsentDialog.Shown;
        if (dialog == null)
        {
            s_out.WriteLine("no consent dialog");
            return;
        }
        var overrides = new Dictionary<string, bool>();
        foreach (string word in words.Skip(1))
        {
            string[] pair = word.Split('=');
            overrides[pair[0]] = pair.Length > 1 && pair[1] == "1";
        }
        if (words.Length > 0 && words[0] == "dismiss")
        {
            dialog.Dismiss(overrides);
        }
        else
        {
            dialog.Accept(overrides);
        }
        Frames(1);
    }

    // One line per active object with a text or a touch: path, text, and [tap] or [locked];
    // tokens add their index and state, and "pointer" where the game points at them.
    private static void PrintScreen()
    {
        foreach (GameObject go in EngineLoop.SceneObjects().ToList())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
            TouchComponent touchable = go.GetComponent<TouchComponent>();
            string line = EngineLoop.PathOf(go);
            bool show = false;
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                line += ": " + text.text.Replace("\r", "").Replace("\n", " / ");
                show = true;
            }
            if (touchable != null)
            {
                line += touchable.IsLocked() ? "  [locked]" : "  [tap]";
                Token token = touchable as Token;
                if (token != null)
                {
                    line += " #" + token.index + " " + token.state + (token.pointerFX != null && token.pointerFX.isPlaying ? " pointer" : "");
                    Image image = token.GetComponent<Image>();
                    if (image.sprite != null && image.sprite.name.StartsWith("token_frozen"))
                    {
                        line += " frozen";
                    }
                    if (token.teleportSelectionOutlineParticles.isPlaying)
                    {
                        line += " selected";
                    }
                }
                ItemButton item = touchable as ItemButton;
                if (item != null && item.pointerFX != null && item.pointerFX.gameObject.activeInHierarchy)
                {
                    line += " pointer";
                }
                if (item != null && item.selection != null && item.selection.gameObject.activeInHierarchy)
                {
                    line += " selected";
                }
                Puzzle puzzle = touchable is HintButton ? touchable.transform.parent.GetComponent<Puzzle>() : null;
                if (puzzle != null && puzzle.HighlightHintFX.activeInHierarchy)
                {
                    line += " highlight";
                }
                show = true;
            }
            // A portal shows its lock state and its frame, as the player sees them.
            PuzzlePortal portal = go.GetComponent<PuzzlePortal>();
            if (portal != null)
            {
                line += "  portal " + (portal.LockedState.activeSelf ? "locked" : portal.UnlockedState.activeSelf ? "unlocked" : "hidden");
                line += portal.Frame.sprite != null ? ", frame " + portal.Frame.sprite.name : "";
                show = true;
            }
            if (show)
            {
                s_out.WriteLine(line);
            }
        }

        // The board's columns, as the player sees the grid: one per distinct token x position.
        int columns = EngineLoop.SceneObjects().Where(go => go.activeInHierarchy && go.GetComponent<Token>() != null)
            .Select(go => go.GetComponent<RectTransform>().anchoredPosition.x).Distinct().Count();
        if (columns > 0)
        {
            s_out.WriteLine("board columns: " + columns);
        }

        ConsentDialog dialog = ConsentDialog.Shown;
        if (dialog != null)
        {
            s_out.WriteLine("consent dialog: " + dialog.Title);
            foreach (string id in new[] { "advertising.toggle", "analytics.toggle", "marketing.toggle" })
            {
                ConsentDialog.Toggle toggle = dialog.FindToggleWithId(id);
                if (toggle != null)
                {
                    s_out.WriteLine("consent toggle " + id + ": " + toggle.Title + (toggle.IsOn ? " = 1" : " = 0"));
                }
            }
        }

        // The one-shot sounds played since the last screen, as a player would hear them.
        foreach (Sound sound in AudioManager.instance.sounds)
        {
            int count = sound.source.oneShotCount;
            int heard;
            s_heard.TryGetValue(sound.name, out heard);
            if (count > heard)
            {
                s_out.WriteLine("sound " + sound.name + (sound.source.mute ? " (muted)" : ""));
            }
            s_heard[sound.name] = count;
        }
    }

    //##############################################################################################
    //# THE SCENE
    //##############################################################################################

    private static GameObject Node(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    private static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Node(parent, name).AddComponent<T>();
    }

    private static TextMeshProUGUI Text(GameObject parent, string name)
    {
        return Add<TextMeshProUGUI>(parent, name);
    }

    private static Sound NewSound(string name, bool loop)
    {
        Sound sound = new Sound();
        sound.name = name;
        sound.volume = 1f;
        sound.pitch = 1f;
        sound.loop = loop;
        return sound;
    }

    private static void BuildScene()
    {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);

        GameObject cameraObject = Node(root, "Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>().orthographicSize = 5f;
        cameraObject.AddComponent<AspectRatioFitter>();
        cameraObject.AddComponent<CameraShaker>();

        Add<DataManager>(root, "DataManager");

        AudioManager audio = Add<AudioManager>(root, "AudioManager");
        audio.backgroundMusic = NewSound("Music", true);
        audio.sounds = SoundNames.Select(name => NewSound(name, name == "Ambient")).ToArray();

        Add<InputController>(root, "InputController");
        Add<UnityMainThreadDispatcher>(root, "UnityMainThreadDispatcher");

        // The views, in drawing order: screens first, dialogs over them.
        Initializer initializer = Add<Initializer>(root, "Initializer");
        initializer.login = BuildLogin(root);
        initializer.playerPanel = BuildPlayerPanel(root);
        initializer.puzzle = BuildPuzzle(root);
        initializer.analysisDialog = BuildAnalysis(root);
        initializer.wheelOfFortune = BuildWheelOfFortune(root);
        initializer.shop = BuildShop(root);
        initializer.adOptions = BuildAdOptions(root);
        initializer.buyDialog = Add<BuyDialog>(root, "BuyDialog");
        initializer.tutorialDialog = Add<TutorialDialog>(root, "TutorialDialog");
        initializer.tutorialDialog.gameObject.AddComponent<CanvasGroup>();
        initializer.yesNoDialog = Add<YesNoDialog>(root, "YesNoDialog");
        initializer.rewardToast = Add<RewardToast>(root, "RewardToast");

        // Shop and Analysis call their controller in Awake, so they stay inactive until shown.
        initializer.shop.gameObject.SetActive(false);
        initializer.analysisDialog.gameObject.SetActive(false);

        // Unity loads every view's fields with the scene, whether the view is shown or not, and the
        // views fill their texts before they show themselves. The scene fill does this when a view
        // is first active, so the other views are active while the scene starts (their Awake
        // needs nothing from the controllers) and are hidden again before the first frame.
        root.SetActive(true);

        initializer.login.gameObject.SetActive(false);
        initializer.playerPanel.PointerFX.SetActive(false);
        foreach (ItemButton item in new[] { initializer.puzzle.itemBar.freezeButton, initializer.puzzle.itemBar.teleportButton, initializer.puzzle.itemBar.lightningButton })
        {
            item.pointerFX.gameObject.SetActive(false);
            item.selection.gameObject.SetActive(false);
        }
        initializer.playerPanel.gameObject.SetActive(false);
        LevelTransitionManager transitions = initializer.puzzle.GetComponent<LevelTransitionManager>();
        transitions.CompleteTransition.SetActive(false);
        transitions.GameOverText.text = "Game Over"; // the overlay's fixed text, as the scene holds it
        transitions.GameOverText.gameObject.SetActive(false);
        initializer.puzzle.gameObject.SetActive(false);
        initializer.wheelOfFortune.gameObject.SetActive(false);
        initializer.adOptions.gameObject.SetActive(false);
        initializer.buyDialog.gameObject.SetActive(false);
        foreach (GameObject go in EngineLoop.SceneObjects().ToList())
        {
            if (go.GetComponent<TutorialDialogWrapper>() != null)
            {
                go.SetActive(false);
            }
        }
        initializer.tutorialDialog.gameObject.SetActive(false);
        initializer.yesNoDialog.gameObject.SetActive(false);
        initializer.rewardToast.gameObject.SetActive(false);
    }

    private static Login BuildLogin(GameObject root)
    {
        return Add<Login>(root, "Login");
    }

    private static PlayerPanel BuildPlayerPanel(GameObject root)
    {
        PlayerPanel panel = Add<PlayerPanel>(root, "PlayerPanel");
        panel.gameObject.AddComponent<CanvasGroup>();

        // One portal per playable difficulty, in the enum's order.
        panel.Portals = new List<PuzzlePortal>();
        foreach (string difficulty in new[] { "Novice", "Expert", "Master", "Legend", "Divinity" })
        {
            PuzzlePortal portal = Add<PuzzlePortal>(panel.gameObject, difficulty + "Portal");
            portal.StartPercentage = 0f;
            portal.EndPercentage = 1f;
            panel.Portals.Add(portal);
        }
        // Line i lights when difficulty i + 1 is unlocked.
        panel.GlowingLines = new List<GameObject>();
        for (int i = 1; i <= 4; i++)
        {
            panel.GlowingLines.Add(Node(panel.gameObject, "GlowingLine" + i));
        }

        // The notification texts sit on badges the panel shows and hides through their parent.
        panel.PrivacyNotificationText = Text(Node(panel.gameObject, "PrivacyNotification"), "PrivacyNotificationText");
        panel.PrivacyNotificationText.text = "!"; // the badge's fixed text, as the scene holds it
        panel.WheelNotificationText = Text(Node(panel.gameObject, "WheelNotification"), "WheelNotificationText");
        return panel;
    }

    private static Puzzle BuildPuzzle(GameObject root)
    {
        Puzzle puzzle = Add<Puzzle>(root, "Puzzle");
        puzzle.puzzleUICanvas = Add<Canvas>(puzzle.gameObject, "puzzleUICanvas").gameObject;
        puzzle.hintButton = Add<HintButton>(puzzle.gameObject, "hintButton");

        GameObject questBox = Node(puzzle.gameObject, "questBox");
        puzzle.questBox = questBox;
        puzzle.questBoxRectTransform = questBox.AddComponent<RectTransform>();
        puzzle.questboxCanvasGroup = questBox.AddComponent<CanvasGroup>();
        puzzle.questText = Text(questBox, "questText");

        StarCounter starCounter = Add<StarCounter>(puzzle.gameObject, "starCounter");
        puzzle.starCounter = starCounter;
        starCounter.TurnCounter = Node(starCounter.gameObject, "TurnCounter");
        starCounter.TurnCounter.AddComponent<CanvasGroup>();
        starCounter.TurnCountText = Text(starCounter.TurnCounter, "TurnCountText");
        starCounter.fillingRectTransform = Add<RectTransform>(starCounter.gameObject, "fillingRectTransform");
        starCounter.fillingRectTransform.sizeDelta = new Vector2(40f, 300f);

        ItemBar itemBar = Add<ItemBar>(puzzle.gameObject, "itemBar");
        puzzle.itemBar = itemBar;
        itemBar.freezeButton = NewItemButton(itemBar, "freezeButton", ItemType.FREEZE);
        itemBar.teleportButton = NewItemButton(itemBar, "teleportButton", ItemType.TELEPORT);
        itemBar.lightningButton = NewItemButton(itemBar, "lightningButton", ItemType.LIGHTNING);

        // The level transitions play beside the puzzle; their texts show with the transition.
        LevelTransitionManager transitions = puzzle.gameObject.AddComponent<LevelTransitionManager>();
        transitions.CompleteTransition = Node(puzzle.gameObject, "CompleteTransition");
        transitions.CompleteText = Text(transitions.CompleteTransition, "CompleteText");
        transitions.CompleteWhiteText = Text(transitions.CompleteTransition, "CompleteWhiteText");

        // The token the level builder copies into its pool.
        GameObject token = EngineLoop.CreatePrefab("Prefabs/Token");
        token.AddComponent<Token>();
        token.AddComponent<Image>();
        token.AddComponent<Canvas>();
        token.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
        // The arrow and the blink keep playing until the tutorial stops them.
        Token tokenComponent = token.GetComponent<Token>();
        tokenComponent.pointerFX = Looping(token, "pointerFX");
        tokenComponent.blinkingFX = Looping(token, "blinkingFX");
        return puzzle;
    }

    private static ParticleSystem Looping(GameObject parent, string name)
    {
        ParticleSystem system = Add<ParticleSystem>(parent, name);
        ParticleSystem.MainModule main = system.main;
        main.loop = true;
        return system;
    }

    private static ItemButton NewItemButton(ItemBar itemBar, string name, ItemType type)
    {
        ItemButton button = Add<ItemButton>(itemBar.gameObject, name);
        button.itemType = type;
        button.m_effectsRenderers = new List<ParticleSystemRenderer>();
        return button;
    }

    private static Analysis BuildAnalysis(GameObject root)
    {
        Analysis analysis = Add<Analysis>(root, "Analysis");

        // What the controller reaches before the results are first shown.
        analysis.xpCount = Text(analysis.gameObject, "xpCount");
        analysis.leftReward = Add<Image>(analysis.gameObject, "leftReward");
        analysis.rightReward = Add<Image>(analysis.gameObject, "rightReward");
        analysis.RemoveAdsButton = Add<ImageButton>(analysis.gameObject, "RemoveAdsButton");

        // Collect and double first; menu, again and next after the rewards are taken.
        analysis.collectButtonsWrapper = Node(analysis.gameObject, "collectButtonsWrapper");
        analysis.collectButton = Add<ImageButton>(analysis.collectButtonsWrapper, "collectButton");
        analysis.doubleButton = Add<ImageButton>(analysis.collectButtonsWrapper, "doubleButton");
        analysis.controllButtonsWrapper = Node(analysis.gameObject, "controllButtonsWrapper");
        analysis.menuButton = Add<ImageButton>(analysis.controllButtonsWrapper, "menuButton");
        analysis.againButton = Add<ImageButton>(analysis.controllButtonsWrapper, "againButton");
        analysis.nextButton = Add<ImageButton>(analysis.controllButtonsWrapper, "nextButton");

        analysis.starLeft = NewStar(analysis, "starLeft");
        analysis.starMiddle = NewStar(analysis, "starMiddle");
        analysis.starRight = NewStar(analysis, "starRight");

        analysis.WheelNotificationText = Text(Node(analysis.gameObject, "WheelNotification"), "WheelNotificationText");

        analysis.LeftFireworks = NewFireworks(analysis, "LeftFireworks");
        analysis.RightFireworks = NewFireworks(analysis, "RightFireworks");
        return analysis;
    }

    private static Star NewStar(Analysis analysis, string name)
    {
        Star star = Add<Star>(analysis.gameObject, name);
        star.gameObject.AddComponent<RectTransform>();
        star.gameObject.AddComponent<Image>();
        return star;
    }

    private static GameObject NewFireworks(Analysis analysis, string name)
    {
        GameObject fireworks = Node(analysis.gameObject, name);
        // Rockets burst out half a second into each two-second cycle; the system plays when shown.
        ParticleSystem particles = fireworks.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = particles.main;
        main.duration = 2f;
        main.loop = true;
        main.playOnAwake = true;
        particles.emission.SetBursts(new[] { new ParticleSystem.Burst(0.5f, 10) });
        fireworks.AddComponent<FireworksParticleManager>();
        fireworks.SetActive(false);
        return fireworks;
    }

    private static WheelOfFortune BuildWheelOfFortune(GameObject root)
    {
        WheelOfFortune wheel = Add<WheelOfFortune>(root, "WheelOfFortune");
        wheel.gameObject.AddComponent<Image>();
        wheel.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);

        wheel.WheelOfFortuneWindow = Node(wheel.gameObject, "WheelOfFortuneWindow");
        wheel.WheelOfFortuneWindow.AddComponent<RectTransform>();
        // Six slots share a strip five slot widths wide.
        wheel.slotsRectTransform = Add<RectTransform>(wheel.WheelOfFortuneWindow, "slotsRectTransform");
        wheel.slotsRectTransform.sizeDelta = new Vector2(1000f, 200f);

        GameObject slot = EngineLoop.CreatePrefab("Prefabs/SpinnerSlot");
        slot.AddComponent<SpinnerSlot>();
        wheel.slotPrefab = slot;
        return wheel;
    }

    private static Shop BuildShop(GameObject root)
    {
        Shop shop = Add<Shop>(root, "Shop");
        shop.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        shop.gameObject.AddComponent<Image>();

        // Reached through the controller and the funds listener before the shop is first shown.
        shop.magnetScrollView = Add<MagneticScrollRect>(shop.gameObject, "magnetScrollView");
        shop.freezesDisplayText = Text(shop.gameObject, "freezesDisplayText");
        shop.teleportsDisplayText = Text(shop.gameObject, "teleportsDisplayText");
        shop.lightningsDisplayText = Text(shop.gameObject, "lightningsDisplayText");
        shop.fortunasDisplayText = Text(shop.gameObject, "fortunasDisplayText");
        shop.superFortunasDisplayText = Text(shop.gameObject, "superFortunasDisplayText");
        shop.coinsDisplayText = Text(shop.gameObject, "coinsDisplayText");

        // One tab per panel, in the order the shop builds its panels.
        shop.categoryButtons = new List<ShopCategoryButton>();
        foreach (string category in new[] { "Coins", "Fortuna", "SuperFortuna", "Freeze", "Teleport", "Lightning" })
        {
            shop.categoryButtons.Add(Add<ShopCategoryButton>(shop.gameObject, category + "Tab"));
        }

        GameObject panel = EngineLoop.CreatePrefab("Prefabs/ShopPanel");
        panel.AddComponent<RectTransform>();
        panel.AddComponent<CanvasGroup>();
        shop.shopPanelPrefab = panel;

        // The offer slot: its price texts show with their price objects, and the discount label
        // is the text under the discount display.
        GameObject offer = EngineLoop.CreatePrefab("Prefabs/OfferSlot");
        OfferSlot slot = offer.AddComponent<OfferSlot>();
        offer.AddComponent<RectTransform>();
        slot.priceRealMoneyGameObject = Node(offer, "priceRealMoneyGameObject");
        slot.PriceRealMoneyText = Text(slot.priceRealMoneyGameObject, "PriceRealMoneyText");
        slot.priceCoinsGameObject = Node(offer, "priceCoinsGameObject");
        slot.PriceCoinsText = Text(slot.priceCoinsGameObject, "PriceCoinsText");
        slot.DiscountDisplay = Node(offer, "DiscountDisplay");
        Text(slot.DiscountDisplay, "DiscountText");
        shop.offerSlotPrefab = offer;
        return shop;
    }

    private static AdOptions BuildAdOptions(GameObject root)
    {
        AdOptions adOptions = Add<AdOptions>(root, "AdOptions");

        // The window lays out the title and the three options; each option holds its button.
        adOptions.WindowRectTransform = Add<RectTransform>(adOptions.gameObject, "Window");
        GameObject window = adOptions.WindowRectTransform.gameObject;
        window.AddComponent<VerticalLayoutGroup>();
        adOptions.TitleText = Add<RectTransform>(window, "TitleText").gameObject.AddComponent<TextMeshProUGUI>();

        adOptions.GoldOptionRectTransform = Add<RectTransform>(window, "GoldOption");
        adOptions.PriceInCoinsText = Text(adOptions.GoldOptionRectTransform.gameObject, "PriceInCoinsText");
        adOptions.BuyButtonCoins = Add<ImageButton>(adOptions.GoldOptionRectTransform.gameObject, "BuyButtonCoins");

        adOptions.WatchAdOptionRectTransform = Add<RectTransform>(window, "WatchAdOption");
        adOptions.WatchAdDescriptionText = Text(adOptions.WatchAdOptionRectTransform.gameObject, "WatchAdDescriptionText");
        adOptions.WatchAdButton = Add<ImageButton>(adOptions.WatchAdOptionRectTransform.gameObject, "WatchAdButton");

        adOptions.ShopOptionRectTransform = Add<RectTransform>(window, "ShopOption");
        adOptions.VisitShopButton = Add<ImageButton>(adOptions.ShopOptionRectTransform.gameObject, "VisitShopButton");
        return adOptions;
    }
}
