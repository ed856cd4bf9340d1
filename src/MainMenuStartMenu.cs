/*
 * Runs the start menu: Start sets the sound icon, loads level configs, sets the UI state and plays
 * the main music. startGame and mainMenu both reset to the first level's music, clear
 * isCanContinue and load scene 1 asynchronously, differing only in the UI state they set. gotoShop
 * swaps this panel for the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuStartMenu : MonoBehaviour
{

    public GameObject soundObject;
    public GameObject rootMenuObject;

    public GameObject bigCircle;
    public GameObject smallCircle;
    public GameObject shopObject;

    public Sprite soundSprite;
    public Sprite unSoundSprite;
    // Use this for initialization
    void Start()
    {
        checkSoundTexture();
        ConfigInfo.loadLvlConfigs();
        GlobalValue.curGameUiState = GlobalValue.GameUiState.StartMenu;
        SoundManager.PlayGameBgMusic(SoundManager.Instance.mainBgMusic);
    }

    public void startGame()
    {
        loadConfigs();
        SoundManager.Instance.gameBgMusic = ConfigInfo.gameBgAudio[GlobalValue.curLevelIndex];
        GlobalValue.isCanContinue = false;
        SceneManager.LoadSceneAsync(1);
        GlobalValue.curGameUiState = GlobalValue.GameUiState.PrepareMenu;
    }

    private void FixedUpdate()
    {

    }

    public void gotoShop()
    {
        shopObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void mainMenu()
    {
        loadConfigs();
        GlobalValue.isCanContinue = false;
        SceneManager.LoadSceneAsync(1);
        GlobalValue.curGameUiState = GlobalValue.GameUiState.MainMenu;
    }

    public void loadConfigs()
    {
        // The index is reset to 0 first, so both branches load level 1's music.
        GlobalValue.curLevelIndex = 0;
        if (ConfigInfo.gameBgAudio[GlobalValue.curLevelIndex] != null)
        {
            ConfigInfo.loadLevelMusic(GlobalValue.curLevelIndex + 1);
            SoundManager.Instance.gameBgMusic = ConfigInfo.gameBgAudio[GlobalValue.curLevelIndex];
        }
        else
        {
            ConfigInfo.loadLevelMusic(1);
            SoundManager.Instance.gameBgMusic = ConfigInfo.gameBgAudio[0];
        }
    }

    public void soundState()
    {
        // Sound is toggled first so the icon reflects the new volume.
        SoundManager.Instance.changeSoundState();
        checkSoundTexture();
    }

    private void checkSoundTexture()
    {
        // Only a volume of exactly 1 counts as sound on.
        if (AudioListener.volume == 1)
        {
            soundObject.GetComponent<Image>().sprite = soundSprite;
        }
        else
        {
            soundObject.GetComponent<Image>().sprite = unSoundSprite;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Turns bigCircle 1 degree per frame about smallCircle on the z axis.
        bigCircle.transform.RotateAround(smallCircle.transform.position, Vector3.forward, 1);
    }
}
