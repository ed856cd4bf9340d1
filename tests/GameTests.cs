/*
 * Drives the whole game headlessly through Program, whose Run takes one command line ("click" a
 * button, "call" a static method with arguments, or "wait" some seconds) and returns the rendered
 * screen as text. Tests then check that text or the static game state it leaves behind. All game
 * state is static, so each test first rewinds every static field to its launch value and restarts
 * the program. Parallel runs are switched off at assembly level for the same reason: two tests at
 * once would share that state.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example as a player would, from empty prefs, and clicks or calls through
// its scenes.
public class GameTests
{
    // The static fields of the game, the engine stand-in and the start as they are at launch;
    // prefs stay, as they live in a file.
    static (FieldInfo field, object value)[] launch = new[] { typeof(GameManager), typeof(GameObject), typeof(Program) }
        .SelectMany(a => a.Assembly.GetTypes())
        .Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<') && t != typeof(PlayerPrefs))
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins from launch state and empty
    /// prefs.
    /// </summary>
    public GameTests() => Restart(true);

    /// <summary>
    /// Pass false to act like quitting and relaunching the game: statics are rewound but the saved
    /// prefs stay.
    /// </summary>
    static void Restart(bool clearPrefs)
    {
        foreach (var (field, value) in launch)
        {
            // Arrays are copied so a test cannot change the captured launch array itself. Other
            // collections are replaced by a fresh empty instance of the same type, which needs a
            // parameterless constructor. The Array check must come first because arrays are also
            // ICollection.
            field.SetValue(null, value is Array a ? a.Clone() : value is ICollection ? Activator.CreateInstance(value.GetType()) : value);
        }
        if (clearPrefs)
        {
            PlayerPrefs.DeleteAll();
        }
        Program.Start();
    }

    /// <summary>
    /// Each command's screen replaces the previous one, so only the last screen is returned; with
    /// no lines the result is "".
    /// </summary>
    static string Run(params string[] lines) => lines.Aggregate("", (screen, line) => Program.Run(line));

    /// <summary>
    /// Scores 9 per catch, so 3 catches give a score of 27. The final wait lets the results
    /// count-up finish.
    /// </summary>
    static string PlayLevel1(int catches, bool pass) => Run("click start", "click play", "call GameManager.AddPoint " + catches,
        "call GameManager.addScore " + 9 * catches, "call GameManager.GameOver " + pass, "wait 3");

    [Fact]
    public void StartMenuOpensWithMusicStoredSoundIconAndLevelData()
    {
        // Stored before the relaunch so that start-up reads a muted volume from prefs.
        PlayerPrefs.SetInt("audioVolume", 0);
        Restart(false);
        string screen = Program.Screen();
        Assert.Contains("panels: StartMenu", screen);
        Assert.Contains("sound (sound off)", screen);
        Assert.Contains("music: mainBgMusic", screen);
        Assert.Equal(5, GlobalValue.levelCnt);
        // Catches needed per level; level 1's 10 is what the "catches 0 of 10" checks elsewhere
        // expect.
        Assert.Equal(new[] { 10, 12, 15, 16, 20 }, ConfigInfo.gameConfigArray.Select(c => c.dataArray.Count));
        Assert.Equal(new[] { 500, 500, 1000 }, ConfigInfo.gameConfigArray[0].dataArray.Take(3));
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, GlobalValue.lvlStateArray);
    }

    [Fact]
    public void SoundSwitchMutesAndUnmutesWithItsIconsAndIsKept()
    {
        Assert.Contains("sound (sound off)", Run("click sound"));
        Assert.Contains("sound (sound off)", Run("click select"));
        Assert.Contains("sound (sound on)", Run("click sound"));
        // The first click on a level button previews it and the second enters Prepare.
        Assert.Contains("sound off", Run("click lvlBtn01", "click lvlBtn01", "click play", "click sound"));
        Restart(false);
        // The mute choice survives the relaunch because it lives in prefs.
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void ShopOpensBuysUnpaidAndGoesBack()
    {
        Assert.Contains("panels: Shop", Run("click shop"));
        Assert.Contains("ShopObject(2): unpaid", Run("click buy2"));
        Assert.Contains("panels: StartMenu", Run("click back"));
    }

    [Fact]
    public void StartGameGoesToLevel1PrepareThenPlaysItWithItsMusic()
    {
        Assert.Contains("scene 1, panels: Prepare", Run("click start"));
        string screen = Run("click play");
        Assert.Contains("panels: InGame SoundSwitch", screen);
        Assert.Contains("music: music01 at", screen);
        Assert.Contains("game: Playing, catches 0 of 10", screen);
    }

    [Fact]
    public void LevelSelectPreviewsAndEntersAnOpenLevel()
    {
        string screen = Run("click select", "click lvlBtn02");
        Assert.Contains("lock at 85,0", screen);
        Assert.Contains("spectrum of lvlBtn02: 40 bars", screen);
        Assert.Contains("music: music02", screen);
        Assert.Contains("images: play", Run("click lvlBtn01"));
        Assert.Contains("panels: Prepare", Run("click lvlBtn01"));
    }

    [Fact]
    public void LockedLevelOffersTheVideoOrOpensWithThreeKeys()
    {
        Run("click select", "click lvlBtn02");
        Assert.Contains("Watch a video", Run("click lvlBtn02"));
        Assert.Contains("ShowExperience(2): no reward", Run("click watch"));
        GlobalValue.allKeysCount = 3;
        // After the tip is closed, a locked level with 3 keys held asks to spend them instead.
        Assert.Contains("Open this level with 3 keys?", Run("click closeVideoTip", "click lvlBtn03", "click lvlBtn03"));
        Assert.Contains("panels: Prepare", Run("click sure"));
        Assert.Equal(0, GlobalValue.allKeysCount);
        // Level 3 is stored under "lvlState02", so those pref names count from zero.
        Assert.Equal(1, PlayerPrefs.GetInt("lvlState02"));
    }

    [Fact]
    public void VideoTipPopsAfterSevenSecondsOfALockedPreviewUnlessAdsAreOff()
    {
        GlobalValue.isPopAd = 0;
        // With ads off, even 8 seconds of preview shows no tip.
        Assert.DoesNotContain("Watch a video", Run("click select", "click lvlBtn04", "wait 8"));
        GlobalValue.isPopAd = 1;
        // Only after 6.9 + 0.2 = 7.1 seconds does the tip appear.
        Assert.DoesNotContain("Watch a video", Run("wait 6.9"));
        Assert.Contains("Watch a video", Run("wait 0.2"));
    }

    [Fact]
    public void ExperienceEntersALockedLevelOnceThenRestartAsksForTheAd()
    {
        // Levels here count from one: this grants one experience play of level 3, which needs 15
        // catches.
        GlobalValue.setExperinceCount(3, 1);
        Assert.Contains("panels: Prepare", Run("click select", "click lvlBtn03", "click lvlBtn03"));
        Assert.Contains("catches 0 of 15", Run("click play", "call GameManager.GameOver false"));
        string screen = Run("click restart");
        Assert.Contains("panels: Results", screen);
        Assert.Contains("ShowExperience(3): no reward", screen);
    }

    [Fact]
    public void PlayCountsCatchesAndScoreAndShowsFloatingTextForTwoSeconds()
    {
        Assert.Contains("game: Playing, catches 2 of 10, score 18", Run("click start", "click play", "call GameManager.AddPoint 2", "call GameManager.addScore 18"));
        Assert.Contains("floatingText \"Great\"", Run("call GameManager.ShowFloatingText Great 1,2 1,0,0,1"));
        Assert.Contains("floatingText", Run("wait 1.9"));
        Assert.DoesNotContain("floatingText", Run("wait 0.1"));
    }

    [Fact]
    public void GameOverKeepsTheBestScoreCountsUpAndFliesKeys()
    {
        string screen = Run("click start", "click play", "call GameManager.AddPoint 6", "call GameManager.addScore 54", "call GameManager.GameOver true");
        Assert.Contains("showDeadAd", screen);
        // Straight after game over, the results are still counting up from small values.
        Assert.Contains("score \"2\" best \"2\" percent \"1%\"", screen);
        Assert.Contains("buttons: next restart select home", screen);
        // 6 of 10 catches gives 60%, and the 2 keys won are added to the 2 held at start, making
        // 4.
        Assert.Contains("score \"54\" best \"54\" percent \"60%\" keys \"4\"", Run("wait 3"));
        Assert.Equal(2, GlobalValue.getAwardKeysByLvl(1));
        Assert.Equal(4, PlayerPrefs.GetInt("allkeyCount"));
    }

    [Fact]
    public void ResultsAwardOnlyKeysNotWonBeforeClampTheCountAndKeepTheBest()
    {
        Assert.Contains("buttons: video restart", PlayLevel1(3, false));
        // The failed run of 3 catches already earned 1 key. The perfect run is worth 3, so only 2
        // are new, and the total goes from 3 to 5.
        string screen = Run("click restart", "call GameManager.AddPoint 10", "call GameManager.addScore 1000", "call GameManager.GameOver true", "wait 3");
        Assert.Contains("score \"1000\" best \"1000\" percent \"100%\" keys \"5\"", screen);
        Assert.Equal(3, GlobalValue.getAwardKeysByLvl(1));
        screen = Run("click restart", "call GameManager.AddPoint 2", "call GameManager.GameOver false", "wait 3");
        // A failed run scores 0 here but leaves the best at 1000 and the keys unchanged.
        Assert.Contains("score \"0\" best \"1000\" percent \"20%\" keys \"5\"", screen);
        Assert.Contains("buttons: restart select home", screen);
    }

    [Fact]
    public void ResultsRestartSelectGoHomeAndAskForTheVideo()
    {
        Assert.Contains("WatchVideoReplay(10): no reward", PlayLevel1(3, false) + Run("click video"));
        Assert.Contains("game: Playing, catches 0 of 10", Run("click restart"));
        Assert.Contains("panels: LevelSelect", Run("call GameManager.GameOver false", "click select"));
        Assert.Contains("scene 0, panels: StartMenu", Run("click home"));
    }

    [Fact]
    public void NextGoesOnOnlyToAnOpenLevelAndNotPastTheLast()
    {
        PlayLevel1(10, true);
        // Level 2 is still locked, so Next stays on the results.
        Assert.Contains("panels: Results", Run("click next"));
        // setLevelState counts from zero: index 1 is level 2.
        GlobalValue.setLevelState(1, 1);
        Assert.Contains("panels: Prepare", Run("click next"));
        // Index 4 opens level 5, the last of the five.
        GlobalValue.setLevelState(4, 1);
        string screen = Run("click play", "call GameManager.GameOver true", "click select", "click lvlBtn05", "click lvlBtn05", "click play", "call GameManager.GameOver true");
        Assert.Contains("tip \"That was the last level\"", screen);
        Assert.Contains("panels: Results", Run("click next"));
    }

    [Fact]
    public void ContinueResumesAtTheCatchesReachedBeforeDeath()
    {
        PlayLevel1(2, false);
        // Continuing after a death keeps the 2 catches and the score of 18.
        string screen = Run("call MenuManager.preRestartGame");
        Assert.Contains("game: Playing, catches 2 of 10, score 18", screen);
        Assert.Contains("music: music01 at 1.00 s", screen);
        // The player's tick time of 1000 matches the 1.00 s music position.
        Assert.Equal(1000, GameManager.Instance.Player.currentTickTime);
        SoundManager.PlayGameBgMusicAtTime(new AudioClip("tone", new float[4000]), 2);
        Assert.Contains("music: tone at 2.00 s", Program.Screen());
    }

    [Fact]
    public void SpectrumBarsFollowTheMusic()
    {
        // Nothing is playing yet, so no bar has grown.
        Assert.Contains("longest 0.00", Run("click select", "click lvlBtn01"));
        // 125 Hz at 1000 samples a second falls in band 16 of 64.
        SoundManager.PlayGameBgMusic(new AudioClip("tone", Enumerable.Range(0, 4000).Select(i => (float)Math.Sin(Math.PI * i / 4)).ToArray()));
        Run("wait 0.1");
        // There is exactly one visualiser in the scene; Single throws if that changes.
        GameObject[] bars = Object.FindObjectsOfType<MusicVisual>().Single().barsSprites;
        // Compared to one decimal place: the band holding the tone reaches 10, while a band far
        // from it stays at 0.
        Assert.Equal(10, bars[16].transform.localScale.x, 1);
        Assert.Equal(0, bars[8].transform.localScale.x, 1);
    }

    [Fact]
    public void HSVtoRGBCoversEachSixthOfTheHueCircleAndGrey()
    {
        // Expected colours at the middle of each sixth of the hue circle; hue (2i+1)/12 gives
        // 1/12, 3/12 and so on.
        float[,] rgb = { { 1, .5f, 0 }, { .5f, 1, 0 }, { 0, 1, .5f }, { 0, .5f, 1 }, { .5f, 0, 1 }, { 1, 0, .5f } };
        for (int i = 0; i < 6; i++)
        {
            Color c = MusicVisual.HSVtoRGB((2 * i + 1) / 12f, 1, 1, 0.5f);
            Assert.Equal(new[] { rgb[i, 0], rgb[i, 1], rgb[i, 2], 0.5f }, new[] { c.r, c.g, c.b, c.a }, (x, y) => Math.Abs(x - y) < 0.01f);
        }
        // Zero saturation gives the value, 0.4, in every channel; the expected alpha here is 1,
        // not the 0.5 passed in.
        Color grey = MusicVisual.HSVtoRGB(0.3f, 0, 0.4f, 0.5f);
        Assert.Equal((0.4f, 0.4f, 0.4f, 1f), (grey.r, grey.g, grey.b, grey.a));
    }

    [Fact]
    public void KeyCounterShowsTheKeysHeld()
    {
        // A new player holds 2 keys.
        Assert.Contains("keys \"2\"", Run("click start", "click play"));
        GlobalValue.allKeysCount = 7;
        // One short wait is enough for the counter to pick up the new value.
        Assert.Contains("keys \"7\"", Run("wait 0.02"));
    }

    [Fact]
    public void NumberImageDrawsEachDigitFromItsTenthSideBySide()
    {
        Run("click start", "click play");
        // Each drawn digit's texture offset rises by 0.1 while its position moves 10 units to the
        // right.
        Assert.Equal(new[] { (0.1f, 10f), (0.2f, 20f), (0.3f, 30f), (0.4f, 40f) }, GUI.drawn.Select(d => (d.texCoords.x, d.position.x)));
    }

    [Fact]
    public void ProgressIsKeptAcrossStarts()
    {
        PlayLevel1(3, false);
        // Index 2 opens level 3, and it shows after the relaunch.
        GlobalValue.setLevelState(2, 1);
        Restart(false);
        Assert.Equal(new[] { 1, 0, 1, 0, 0 }, GlobalValue.lvlStateArray);
        // The best of 27 from the earlier run is kept, and the 1 key it earned brings the total to
        // 3.
        Assert.Contains("best \"27\" percent \"0%\" keys \"3\"", PlayLevel1(0, false));
    }

    [Fact]
    public void SavedValuesIgnoreLevelsPastTheFifth()
    {
        // Levels past five are out of range, so each of these setters leaves nothing that its
        // getter can return.
        GlobalValue.setAwardKeysByLvl(6, 2);
        GlobalValue.setBestScoreByLvl(6, 99);
        GlobalValue.setExperinceCount(6, 1);
        GlobalValue.setLevelState(5, 1);
        Assert.Equal((0, 0, 0), (GlobalValue.getAwardKeysByLvl(6), GlobalValue.getBestScoreByLvl(6), GlobalValue.getExperinceCount(6)));
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, GlobalValue.lvlStateArray);
    }

    [Fact]
    public void MusicGoesOnAcrossSceneLoadsWithOneSoundManager()
    {
        SoundManager first = SoundManager.Instance;
        // The menu music keeps its position while the level 1 scene loads.
        Assert.Contains("music: mainBgMusic at 0.10 s", Run("wait 0.06", "click start"));
        Run("click home");
        // After going back to the menu scene, the original manager is still the only one.
        Assert.Same(first, Object.FindObjectsOfType<SoundManager>().Single());
        Assert.Same(first, SoundManager.Instance);
    }

    [Fact]
    public void MoveToLandsExactlyAndCallsBackOnce()
    {
        MoveTo move = new GameObject("key").AddComponent<MoveTo>();
        int calls = 0;
        move.actionOverCallEvent += key => calls++;
        move.moveToPos(new Vector3(7, -3, 5));
        Run("wait 1");
        Vector3 p = move.transform.position;
        // x and y land exactly on the target, z keeps its starting 0, and the callback has fired
        // once.
        Assert.Equal((7f, -3f, 0f, 1), (p.x, p.y, p.z, calls));
        move.transform.position = new Vector3(7, -3, 5);
        move.moveToPos(new Vector3(-13, 7, 0));
        Run("wait 1");
        p = move.transform.position;
        // The second move keeps z at 5 rather than taking the target's 0, and makes exactly one
        // more callback.
        Assert.Equal((-13f, 7f, 5f, 2), (p.x, p.y, p.z, calls));
    }
}
