/*
 * Drives the level-select screen. Start finds the buttons lvlBtn01, lvlBtn02 and onward under this
 * object, wires each click to onSelectLevel and marks locked levels. A first click on a level
 * previews it with its music and bar visual; a second consecutive click enters it if unlocked,
 * offers to spend three keys if not, or pops the video tip. Update rotates the decorative circle
 * and, while the video tip is hidden, lets popTipVideo show it after a delay for a previewed
 * locked level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSelectUI : MonoBehaviour
{
    private Transform[] buttonArray;
    private Transform[] musicVisualArray;
    public GameObject soundObject;
    public GameObject rootMenuObject;
    public MenuManager menuManager;
    public Sprite btnTexture;
    public GameObject bigCircle;
    public GameObject smallCircle;
    public GameObject tipVideoObject;
    public GameObject openLevelTip;
    /// <summary>
    /// Consecutive clicks per level; clicking one button resets every other count to 0.
    /// </summary>
    public int[] btnClickStateArray;

    /// <summary>
    /// 1-based number of the last previewed level, 0 until a preview.
    /// </summary>
    private int curPrevLevel = 0;
    private float tipVideoTime = 0;
    private bool isTipWatchVideo = false;
    private void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        curPrevLevel = 0;
        tipVideoTime = 0;
        isTipWatchVideo = false;
        int levelCnt = GlobalValue.totalLevelCnt;

        btnClickStateArray = new int[levelCnt];
        buttonArray = new Transform[levelCnt];
        musicVisualArray = new Transform[levelCnt];
        menuManager = rootMenuObject.GetComponent<MenuManager>();
        subScribeSoundEvent(menuManager);
        // Stops at the first missing button, leaving the rest of both arrays null.
        for (int i = 1; i <= levelCnt; ++i)
        {
            btnClickStateArray[i - 1] = 0;
            Transform framObject = this.transform.Find(string.Format("lvlBtn{0:D2}", i));
            if (framObject != null)
            {
                buttonArray[i - 1] = framObject;
                Button btn = framObject.GetComponent<Button>();
                // framObject is declared inside the loop, so each listener captures its own
                // button.
                btn.onClick.AddListener(() => onSelectLevel(framObject.gameObject));
                Transform frame = btn.transform.Find("ImageMask").Find("musicBarArray01");
                musicVisualArray[i - 1] = frame;
            }
            else
            {
                break;
            }
        }
        soundState();
        checkSelectState();
    }

    /// <summary>
    /// Expects every level to have a button from Start, since each entry is used without a null
    /// check.
    /// </summary>
    public void activePreview(int level)
    {
        int totalLevelCnt = GlobalValue.totalLevelCnt;
        if (level <= totalLevelCnt)
        {
            isTipWatchVideo = false;
            for (int i = 0; i < totalLevelCnt; i++)
            {
                // The first level counts as open here even when its stored state is 0.
                if (GlobalValue.lvlStateArray[i] > 0 || i == 0)
                {
                    buttonArray[i].Find("Text").gameObject.SetActive(true);
                }
                else
                {
                    buttonArray[i].Find("Text").gameObject.SetActive(false);
                }
                
                // Every lock icon is reset to x 165; only a locked previewed level moves it to 85
                // below.
                buttonArray[i].Find("lock").GetComponent<RectTransform>().anchoredPosition = new Vector3(165, 0, 0);
                tipVideoTime = 0;
                if (i == level - 1)
                {
                    curPrevLevel = level;
                    // Loads the level's music, then stores it as the game background music and
                    // plays it.
                    ConfigInfo.loadLevelMusic(i + 1);
                    SoundManager.Instance.gameBgMusic = ConfigInfo.gameBgAudio[i];
                    SoundManager.PlayGameBgMusic(SoundManager.Instance.gameBgMusic);
                    musicVisualArray[i].gameObject.SetActive(true);
                    if (GlobalValue.lvlStateArray[i] > 0 || i == 0)
                    {
                        buttonArray[i].Find("play").gameObject.SetActive(true);
                        buttonArray[i].Find("Text").gameObject.SetActive(false);
                    }
                    else
                    {
                        // Marks a locked level as previewed so popTipVideo may show the video tip
                        // after a delay.
                        isTipWatchVideo = true;
                        buttonArray[i].Find("lock").GetComponent<RectTransform>().anchoredPosition = new Vector3(85, 0, 0);
                    }
                }
                else
                {
                    musicVisualArray[i].gameObject.SetActive(false);
                    buttonArray[i].Find("play").gameObject.SetActive(false);
                }
            }
        }
    }

    public void onSelectLevel(GameObject btnObject)
    {
        // Stays level 1 if no button name matches.
        int levelCnt = 1;

        for (int i = 1; i <= GlobalValue.totalLevelCnt; ++i)
        {
            if (btnObject.name == string.Format("lvlBtn{0:D2}", i))
            {
                levelCnt = i;
                btnClickStateArray[i - 1]++;
            }
            else
            {
                btnClickStateArray[i - 1] = 0;
            }
        }

        GlobalValue.curLevelIndex = levelCnt-1;

        // Counts of 2 or more enter the level, so any click after the first on the same button
        // does so.
        if (btnClickStateArray[levelCnt - 1] >= 2)
        {
            int expCount = GlobalValue.getExperinceCount(levelCnt);
            // A level may be entered if unlocked, if it has an experience count, or if three keys
            // can open it.
            if (GlobalValue.lvlStateArray[levelCnt - 1] > 0 || expCount > 0 || GlobalValue.allKeysCount >= 3)
            {
                // If open level
                if(GlobalValue.lvlStateArray[levelCnt - 1] <= 0 && GlobalValue.allKeysCount >= 3)
                {
                    openLevelTip.SetActive(true);
                    return;
                }

                prepareLevel(levelCnt);
            }
            else
            {
                // If unlock watch video
                if (GlobalValue.lvlStateArray[levelCnt - 1] <= 0 )
                {
                    popTipVideo(true);
                    return;
                }

            }
        }
        else
        {
            activePreview(levelCnt);
        }
    }

    public void checkSelectState()
    {
        // buttonArray stays null until Start has run.
        if (buttonArray == null)
        {
            return;
        }
        int curLen = buttonArray.Length;
        for (int i = 0; i < curLen; i++)
        {
            if (buttonArray[i] != null)
            {
                Transform greybg = buttonArray[i].Find("lock");
                Transform textbg = buttonArray[i].Find("Text");
                // Uses only the stored state, with no exception for the first level as in
                // activePreview.
                if (GlobalValue.lvlStateArray[i] > 0)
                {
                    greybg.gameObject.SetActive(false);
                    textbg.gameObject.SetActive(true);
                }
                else
                {
                    greybg.gameObject.SetActive(true);
                    textbg.gameObject.SetActive(false);
                }
            }
        }
    }

    public void subScribeSoundEvent(MenuManager meneManager)
    {
        meneManager.changeSoundState += new MenuManager.changeSoundHandler(soundState);
    }

    public void prepareLevel(int level)
    {
        GlobalValue.curLevelIndex = level - 1;
        menuManager.displayUI(GlobalValue.MenuType.PrepareMenu);
    }

    public void soundState()
    {
        // Only a volume of exactly 1 shows the sound-on image.
        if (AudioListener.volume == 1)
        {
            soundObject.GetComponent<Image>().sprite = menuManager.soundImage;
        }
        else
        {
            soundObject.GetComponent<Image>().sprite = menuManager.unSoundImage;
        }
    }

    public void watchVideoExp()
    {
        BridgeCallMethod.ShowExperience(curPrevLevel);
    }

    public void closeWatchVideoTip()
    {
        tipVideoObject.SetActive(false);
    }

    public void sureOpenLevel()
    {
        // Keys are spent and the level marked open before prepareLevel, which takes the 1-based
        // number and converts it back to an index.
        GlobalValue.allKeysCount -= 3;
        GlobalValue.setLevelState(GlobalValue.curLevelIndex, 1);
        prepareLevel(GlobalValue.curLevelIndex + 1);
        openLevelTip.SetActive(false);
    }

    public void closeOpenLvl()
    {
        openLevelTip.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Time only accumulates while the tip is hidden, so the timer pauses while it shows.
        if (!tipVideoObject.activeSelf)
        {
            popTipVideo(false);
        }

        // Turns bigCircle 1 degree per frame about smallCircle on the z axis.
        bigCircle.transform.RotateAround(smallCircle.transform.position, Vector3.forward, 1);
    }

    private void popTipVideo(bool isSure)
    {
        // isSure shows the tip at once; otherwise it needs a previewed locked level and isPopAd
        // above 0, and appears after 7 seconds in total, about 420 frames at 60 per second.
        // Clearing isTipWatchVideo limits it to once per preview.
        if ((isTipWatchVideo && GlobalValue.isPopAd > 0) || isSure)
        {
            tipVideoTime += Time.deltaTime;
            if (tipVideoTime >= 7.0f || isSure)
            {
                tipVideoTime = 0.0f;
                isTipWatchVideo = false;

                tipVideoObject.SetActive(true);
            }
        }
    }
}
