// The start: does the engine's part for this game and no more. It builds the two scenes in code,
// as the editor's scene files would, loads scene 0 and reads lines: "click NAME", "call
// Type.Method [args]" and "wait SECONDS". After each line it prints the screen.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    static Sprite soundOn = new Sprite { name = "sound on" }, soundOff = new Sprite { name = "sound off" };
    static Sprite key = new Sprite { name = "key" }, keyWon = new Sprite { name = "key won" };

    public static void Main()
    {
        // Start only schedules scene 0, so the screen printed next already shows the built start
        // menu after Start's two frames.
        Start();
        Console.WriteLine(Screen());
        // Reads until end of input, when ReadLine returns null; each line prints either the new
        // screen or a one-line error.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // FormatException comes from bool.Parse or float.Parse on a bad word, and
            // IndexOutOfRangeException from too few numbers, e.g. "1,0,0" for a Color; other
            // exceptions are not caught and end the program.
            try
            {
                Console.WriteLine(Run(line));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad arguments: " + line);
            }
        }
    }

    // Registers the scenes by build index and loads scene 0.
    public static void Start()
    {
        Engine.scenes[0] = StartScene;
        Engine.scenes[1] = GameScene;
        // LoadSceneAsync only records the index. The first Frame builds and awakes scene 0 at its
        // end, and the second runs each component's Start and first Update.
        SceneManager.LoadSceneAsync(0);
        Engine.Frame();
        Engine.Frame();
    }

    // Carries out one typed line, then runs two frames (a scene load takes one, its Start the
    // next) or the frames of the wait, and returns the screen with what the phone was asked.
    public static string Run(string line)
    {
        // RemoveEmptyEntries keeps repeated spaces from making empty words; a blank line has zero
        // words and falls through to the "unknown" reply.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 2;
        // Cleared per line, so the screen lists only what this line made the game ask the phone.
        BridgeCallMethod.asked.Clear();
        if (w.Length == 2 && w[0] == "click")
        {
            // FindObjectsOfType skips objects inactive in their hierarchy, so buttons on hidden
            // panels cannot be clicked; with two buttons of one name, the first created active one
            // wins.
            Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == w[1]);
            if (button == null)
            {
                // Returning here, like the other error replies, runs no frames at all.
                return "no button " + w[1] + " on the screen";
            }
            button.onClick.Invoke();
        }
        else if (w.Length >= 2 && w[0] == "call")
        {
            string[] name = w[1].Split('.');
            Component c = Object.FindObjectsOfType<Component>().FirstOrDefault(x => x.GetType().Name == name[0]);
            // Only public methods are searched, and overloads are told apart just by argument
            // count; a missing type leaves c null, so m is null too.
            MethodInfo m = c?.GetType().GetMethods().FirstOrDefault(x => x.Name == name.Last() && x.GetParameters().Length == w.Length - 2);
            if (m == null)
            {
                return "no " + w[1] + " with " + (w.Length - 2) + " arguments in this scene";
            }
            // DoNotWrapExceptions lets an exception from the called method surface as itself
            // rather than wrapped, so the catch in Main sees its real type.
            m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Select((p, i) => Arg(w[i + 2], p.ParameterType)).ToArray(), null);
        }
        else if (w.Length == 2 && w[0] == "wait")
        {
            // With Time.deltaTime at 0.02, "wait 1" runs 50 frames and "wait 0.5" runs 25; a
            // negative wait gives a negative count and runs none.
            frames = (int)Math.Round(float.Parse(w[1]) / Time.deltaTime);
        }
        else
        {
            return "unknown: " + line + " (click NAME, call Type.Method [args] or wait SECONDS)";
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        return Screen();
    }

    // A number, a word, true/false, x,y for a Vector2 or r,g,b,a for a Color.
    static object Arg(string s, Type t)
    {
        // bool.Parse accepts "true" or "false" in any case; anything else throws FormatException.
        if (t == typeof(string) || t == typeof(bool))
        {
            return t == typeof(bool) ? bool.Parse(s) : s;
        }
        // Every other type is read as comma-separated floats, and numbers past those the type
        // needs are ignored.
        float[] f = s.Split(',').Select(float.Parse).ToArray();
        if (t == typeof(Vector2))
        {
            return new Vector2(f[0], f[1]);
        }
        // Other types take the first float through Convert.ChangeType, so "3" becomes int 3 and
        // "2.6" rounds to int 3.
        return t == typeof(Color) ? new Color(f[0], f[1], f[2], f[3]) : Convert.ChangeType(f[0], t);
    }

    public static string Screen()
    {
        var s = new StringBuilder("== scene " + SceneManager.GetActiveScene().buildIndex + ", panels:");
        // A panel is an active direct child of an object named Canvas that has children of its
        // own; smallCircle has none, so it is never listed.
        foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.parent?.gameObject.name == "Canvas" && t.childCount > 0))
        {
            s.Append(" " + t.gameObject.name);
        }
        s.Append("\ntexts:");
        foreach (Text t in Object.FindObjectsOfType<Text>())
        {
            s.Append(" " + t.gameObject.name + " \"" + t.text + "\"");
        }
        // Slider values print after the texts on the same line, with two decimals, e.g. "progress
        // 0.50".
        foreach (Slider t in Object.FindObjectsOfType<Slider>())
        {
            s.Append(" " + t.gameObject.name + " " + t.value.ToString("0.00"));
        }
        s.Append("\nbuttons:");
        foreach (Button b in Object.FindObjectsOfType<Button>())
        {
            s.Append(" " + b.gameObject.name + Icon(b.GetComponent<Image>()));
        }
        s.Append("\nimages:");
        // Leaves out button backgrounds, which the buttons line already shows, and the bars under
        // a MusicVisual, which the spectrum line sums up; a position is printed only when it is
        // not at the origin.
        foreach (Image i in Object.FindObjectsOfType<Image>().Where(i => i.GetComponent<Button>() == null && i.transform.parent?.GetComponent<MusicVisual>() == null))
        {
            Vector3 p = i.transform.localPosition;
            s.Append(" " + i.gameObject.name + Icon(i) + (p == new Vector3(0, 0, 0) ? "" : " at " + p.x + "," + p.y));
        }
        foreach (MusicVisual v in Object.FindObjectsOfType<MusicVisual>())
        {
            // In the game scene, parent.parent is the lvlBtnNN object, since each MusicVisual sits
            // under that button's ImageMask child.
            s.Append("\nspectrum of " + v.transform.parent.parent.gameObject.name + ": " + v.barsSprites.Length + " bars, longest " + v.barsSprites.Max(b => b.transform.localScale.x).ToString("0.00"));
        }
        AudioSource music = SoundManager.Instance.getBgMusicAudio();
        // Sound reads "on" only when AudioListener.volume is exactly 1.
        s.Append("\nmusic: " + (music.isPlaying ? music.clip.name + " at " + music.time.ToString("0.00") + " s" : "none") + ", sound " + (AudioListener.volume == 1 ? "on" : "off"));
        // GUI.drawn is cleared at the start of every Frame, so this shows only what the last
        // frame's OnGUI drew.
        if (GUI.drawn.Count > 0)
        {
            s.Append("\ngui:" + string.Concat(GUI.drawn.Select(d => " [" + d.texCoords.x.ToString("0.0") + "-" + (d.texCoords.x + d.texCoords.width).ToString("0.0") + " of the texture at " + d.position.x + "," + d.position.y + "]")));
        }
        foreach (GameManager game in Object.FindObjectsOfType<GameManager>())
        {
            s.Append("\ngame: " + game.State + ", catches " + game.curCatchCnt + " of " + game.curLevelCnt + ", score " + game.curScore);
        }
        foreach (string asked in BridgeCallMethod.asked)
        {
            s.Append("\nphone asked: " + asked);
        }
        return s.ToString();
    }

    /// <summary>
    /// Empty when there is no Image or it has no sprite; otherwise the sprite name in brackets,
    /// e.g. " (sound on)".
    /// </summary>
    static string Icon(Image i) => i?.sprite == null ? "" : " (" + i.sprite.name + ")";

    /// <summary>
    /// worldPositionStays is false, so the new object keeps a zero local position under its parent;
    /// a null parent leaves it at the root.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new() => Obj(name, parent, active).AddComponent<T>();

    /// <summary>
    /// The Image gives Screen a sprite to show beside the button name.
    /// </summary>
    static GameObject Btn(string name, GameObject parent, Action onClick)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    static GameObject Label(string name, GameObject parent, string text = "", bool active = true)
    {
        Text label = Add<Text>(name, parent, active);
        label.text = text;
        return label.gameObject;
    }

    // Scene 0: the start menu with its shop, and the SoundManager that lives on.
    static void StartScene()
    {
        SoundManager sound = Add<SoundManager>("SoundManager", null);
        // These clips have no samples, so their length is 0 and they never end.
        sound.clickSound = new AudioClip("click");
        sound.mainBgMusic = new AudioClip("mainBgMusic");
        GameObject canvas = Obj("Canvas", null);
        MainMenuStartMenu menu = Add<MainMenuStartMenu>("StartMenu", canvas);
        // The shop is built inactive, so its buttons stay unclickable and it is not listed as a
        // panel until something activates it.
        ShopMenuUI shop = Add<ShopMenuUI>("Shop", canvas, false);
        menu.rootMenuObject = canvas;
        // The start menu and the shop are handed the same two circle objects.
        menu.smallCircle = shop.smallCircle = Obj("smallCircle", canvas);
        menu.bigCircle = shop.bigCircle = Obj("bigCircle", canvas);
        menu.shopObject = shop.gameObject;
        shop.mainMenuUI = menu.gameObject;
        menu.soundSprite = soundOn;
        menu.unSoundSprite = soundOff;
        Btn("start", menu.gameObject, menu.startGame);
        Btn("select", menu.gameObject, menu.mainMenu);
        Btn("shop", menu.gameObject, menu.gotoShop);
        menu.soundObject = Btn("sound", menu.gameObject, menu.soundState);
        Btn("back", shop.gameObject, shop.backToMainUi);
        for (int i = 1; i <= 3; i++)
        {
            // Copying the loop variable gives each listener its own value 1, 2 or 3; capturing i
            // would make every button buy 4.
            int tag = i;
            Btn("buy" + i, shop.gameObject, () => shop.buyObject(tag));
        }
    }

    // Scene 1: the game with its select, prepare, in-game and results screens.
    static void GameScene()
    {
        GameManager game = Add<GameManager>("GameManager", null);
        game.dotsObject = Add<Dots>("Dots", null).gameObject;
        FloatingText floating = Add<FloatingText>("FloatingText", null);
        floating.floatingText = Label("floatingText", floating.gameObject).GetComponent<Text>();
        // AsPrefab takes the FloatingText tree, label included, out of the scene, so only copies
        // made from it take part in frames.
        game.FloatingText = floating.gameObject.AsPrefab();

        GameObject canvas = Obj("Canvas", null);
        MenuManager menus = canvas.AddComponent<MenuManager>();
        menus.soundImage = soundOn;
        menus.unSoundImage = soundOff;
        MainMenuSelectUI select = Add<MainMenuSelectUI>("LevelSelect", canvas);
        menus.MainMenu = select.gameObject;
        select.rootMenuObject = canvas;
        select.smallCircle = Obj("smallCircle", canvas);
        select.bigCircle = Obj("bigCircle", canvas);
        select.soundObject = Btn("sound", select.gameObject, menus.SoundState);
        Btn("home", select.gameObject, menus.gotoStartLayer);
        // The bar is built at the root, then removed from the scene as a prefab.
        GameObject bar = Add<Image>("bar", null).gameObject.AsPrefab();
        for (int i = 1; i <= GlobalValue.totalLevelCnt; i++)
        {
            // D2 pads the number, e.g. level 3 becomes lvlBtn03.
            GameObject level = Obj(string.Format("lvlBtn{0:D2}", i), select.gameObject);
            level.AddComponent<Button>();
            Label("Text", level, "Level " + i);
            // Screen prints this as "lock at 165,0".
            Add<Image>("lock", level).GetComponent<RectTransform>().anchoredPosition = new Vector2(165, 0);
            Add<Image>("play", level, false);
            // The ImageMask child between the button and the MusicVisual is the step Screen's
            // parent.parent relies on; the MusicVisual starts inactive.
            Add<MusicVisual>("musicBarArray01", Obj("ImageMask", level), false).musicBarObject = bar;
        }
        // Both tips are built inactive, so their buttons cannot be clicked until shown.
        select.tipVideoObject = Obj("VideoTip", select.gameObject, false);
        Label("tip", select.tipVideoObject, "Watch a video to try this level");
        Btn("watch", select.tipVideoObject, select.watchVideoExp);
        Btn("closeVideoTip", select.tipVideoObject, select.closeWatchVideoTip);
        select.openLevelTip = Obj("OpenLevelTip", select.gameObject, false);
        Label("tip", select.openLevelTip, "Open this level with 3 keys?");
        Btn("sure", select.openLevelTip, select.sureOpenLevel);
        Btn("closeOpenTip", select.openLevelTip, select.closeOpenLvl);

        menus.PrepareGameUI = Obj("Prepare", canvas);
        Btn("play", menus.PrepareGameUI, menus.preRestartGame);
        menus.GameCntUi = Obj("InGame", canvas);
        Label("keys", menus.GameCntUi).AddComponent<KeysCntUpdate>();
        NumberTexture number = Add<NumberTexture>("number", menus.GameCntUi);
        number.numberTexture = new Texture2D(100, 16);
        number.transform.localPosition = new Vector3(10, 10, 0);
        menus.MusicDisUI = Obj("SoundSwitch", canvas);
        Btn("sound", menus.MusicDisUI, menus.SoundState);

        MainMenuGameOver over = Add<MainMenuGameOver>("Results", canvas);
        GameObject panel = menus.Gameover = over.gameObject;
        over.nextBtnObject = Btn("next", panel, menus.NextLevel);
        over.videoBtnObject = Btn("video", panel, menus.WatchVideoReplay);
        Btn("restart", panel, menus.GameOverRestart);
        Btn("select", panel, menus.SelectLayer);
        Btn("home", panel, menus.gotoStartLayer);
        over.scoreObject = Label("score", panel);
        over.bestScoreObject = Label("best", panel);
        over.percentNumObject = Label("percent", panel);
        over.percentObject = Add<Slider>("progress", panel).gameObject;
        over.warmTipObject = Label("tip", panel, "That was the last level", false);
        over.keyCountObject = Label("keys", panel);
        over.keyCountObject.AddComponent<KeysCntUpdate>();
        over.keyCountObject.transform.localPosition = new Vector3(345, 230, 0);
        over.keysObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            over.keysObjects[i] = Add<Image>("key" + (i + 1), panel).gameObject;
            over.keysObjects[i].GetComponent<Image>().sprite = key;
            // The three keys sit at x -100, 0 and 100, all at y 100.
            over.keysObjects[i].transform.localPosition = new Vector3(100 * i - 100, 100, 0);
        }
        over.keySelectTexture = keyWon;
        // The flying key has the keyWon sprite and a MoveTo, and like the other prefabs it leaves
        // the scene, so only its copies run.
        GameObject flying = Add<Image>("flyingKey", null).gameObject;
        flying.GetComponent<Image>().sprite = keyWon;
        flying.AddComponent<MoveTo>();
        over.awardKeyImage = flying.AsPrefab();
    }
}
