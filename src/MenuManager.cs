/*
 * Switches the scene's UI panels and handles the menu buttons: starting, restarting, moving to the
 * next level, leaving for level select or the start scene, and toggling sound. Restarts reload the
 * active scene, so the choices made here reach the new GameManager and MenuManager only through
 * GlobalValue's static fields.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {

	public static MenuManager Instance;

	//消息注册
	public delegate void changeSoundHandler ();
	public event changeSoundHandler changeSoundState;

	public GameObject GameCntUi;	//游戏中UI
	public GameObject MainMenu;	//主菜单
	public GameObject Gameover;
	public GameObject MusicDisUI;	//声音开关
	public GameObject PrepareGameUI;	//准备界面Ui

	public Sprite soundImage;	//声音开
	public Sprite unSoundImage;	//声音关

	void Awake(){
		Instance = this;
		displayUI (1);
	}
	/// <summary>
	/// Each tag shows one panel and hides the rest: 1 is the main menu, 2 the game UI with the
	/// sound toggle, 3 game over and 4 the prepare screen. Any other value changes nothing.
	/// </summary>
	public void displayUI(int tag){
		switch (tag) {
		case 1:
			GameCntUi.SetActive (false);
			MusicDisUI.SetActive (false);
			MainMenu.SetActive (true);
			Gameover.SetActive (false);
			PrepareGameUI.SetActive (false);
			break;
		case 2:
			GameCntUi.SetActive (true);
			MusicDisUI.SetActive (true);
			MainMenu.SetActive (false);
			PrepareGameUI.SetActive (false);
			Gameover.SetActive (false);
			break;
		case 3:
			GameCntUi.SetActive (false);
			MusicDisUI.SetActive (false);
			MainMenu.SetActive (false);
			PrepareGameUI.SetActive (false);
			Gameover.SetActive (true);
			break;
		case 4:
			PrepareGameUI.SetActive (true);
			GameCntUi.SetActive (false);
			MusicDisUI.SetActive (false);
			MainMenu.SetActive (false);
			Gameover.SetActive (false);
			break;
		default:
			break;
		}
	}
	public void NextLevel(){
		SoundManager.PlayEffect (SoundManager.Instance.clickSound);
		// levelCnt is the number of levels loaded, so the last level has no next one.
		if (GlobalValue.curLevelIndex < GlobalValue.levelCnt - 1) {
			// The next level is entered only once it has been unlocked, and otherwise the button
			// does nothing.
			if (GlobalValue.lvlStateArray [GlobalValue.curLevelIndex + 1] > 0) {
				GlobalValue.curLevelIndex = GlobalValue.curLevelIndex + 1;
				// Setting PrepareMenu makes the reloaded scene show the prepare screen instead of
				// starting play.
				GlobalValue.curGameUiState = GlobalValue.GameUiState.PrepareMenu;
				RestartGame ();
			} 
		}
	}
	public void preRestartGame(){
		// GameMenu makes the reloaded scene's GameManager.Start begin play immediately.
		GlobalValue.curGameUiState = GlobalValue.GameUiState.GameMenu;
		RestartGame ();
	}





	//条件允许下，重新开始();
	public bool RestartGame(){
		//存在后续关卡或经验值为大于0
		if (GlobalValue.lvlStateArray [GlobalValue.curLevelIndex] > 0 || GlobalValue.getExperinceCount(GlobalValue.curLevelIndex+1) > 0) {
			// Each successful restart takes one experience count, whichever of the two conditions
			// let it through.
			int experinceCnt = GlobalValue.getExperinceCount (GlobalValue.curLevelIndex + 1);
			experinceCnt--;
			GlobalValue.setExperinceCount (GlobalValue.curLevelIndex + 1, experinceCnt);

			SoundManager.PlayEffect (SoundManager.Instance.clickSound);
			// GlobalValue's statics survive the reload, while this object and GameManager are
			// rebuilt and set their Instance again in Awake.
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
			return true;
		}
		return false;

	}

	public void GameOverRestart(){
		// Clearing the continue makes the reloaded round start from the first tick time. If the
		// restart is refused, the 1-based level number is passed to
		// BridgeCallMethod.ShowExperience instead.
		GlobalValue.isCanContinue = false;
		GlobalValue.curContinueCnt = 0;
		if (!RestartGame ()) {
			BridgeCallMethod.ShowExperience (GlobalValue.curLevelIndex + 1);
		}
	}

	//游戏结束时调用
	public void GameOver(bool isPassLvl){
		displayUI (3);

		Gameover.GetComponent<MainMenuGameOver> ().setLayerType (isPassLvl, GlobalValue.curLevelIndex + 1);
	}

	public void WatchVideoReplay(){
		//播放视频广告
		BridgeCallMethod.WatchVideoReplay (10);
	}
	public void OnGUI(){
	}
	public void StartGame(){
		SoundManager.PlayEffect (SoundManager.Instance.clickSound);
		displayUI (2);
		GameManager.Instance.StartGame ();
	}

	//去选关
	public void SelectLayer(){
		GlobalValue.isCanContinue = false;
		GlobalValue.curContinueCnt = 0;
		SoundManager.PlayEffect (SoundManager.Instance.clickSound);
		GlobalValue.curGameUiState = GlobalValue.GameUiState.MainMenu;
		displayUI (1);
		MainMenu.GetComponent<MainMenuSelectUI> ().checkSelectState ();
	}
	//回到初始状态
	public void gotoStartLayer(){
		GlobalValue.isCanContinue = false;
		GlobalValue.curContinueCnt = 0;
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(0);	
	}

	public void SoundState(){
		
		SoundManager.Instance.changeSoundState ();
		// The null check skips raising the event when nothing has subscribed.
		if (changeSoundState != null) {
			changeSoundState ();
		}
	}
}
