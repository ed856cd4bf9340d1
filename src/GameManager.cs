/*
 * Runs one round of play in the scene and exposes it through the static Instance set in Awake.
 * Awake takes the player's starting tick time from the level's ConfigInfo list, resuming at the
 * saved catch count when GlobalValue allows a continue. Start then either begins play or shows the
 * prepare screen. GameOver writes continue data and the best score back to GlobalValue before
 * MenuManager shows the result.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {

	public static GameManager Instance{
		get;
		private set;
	}

	public enum GameState{Menu, Playing, Dead, Finish};

	public GameState State{
		get;
		set;
	}

	[Header ("Floating Text")]
	public GameObject dotsObject;
	public Dots Player{
		get;
		private set;
	}

	public GameObject FloatingText;


	public int curScore{
		get;
		set;
	}
	public int curCatchCnt{ 
		get;
		set;
	}
	public int curLevelCnt{
		get;set;
	}

	public float testRunTime;
	public bool isGameOver;
	void Awake(){
		Instance = this;
		curScore = 0;
		State = GameState.Menu;
		Player = dotsObject.GetComponent<Dots> ();
		// curContinueCnt is used below as an index into this list, so a continue only works while
		// it is smaller than curLevelCnt.
		curLevelCnt = ConfigInfo.gameConfigArray [GlobalValue.curLevelIndex].dataArray.Count;
		if (GlobalValue.isCanContinue && GlobalValue.curContinueCnt > 0) {
			curCatchCnt = GlobalValue.curContinueCnt;
			// The score is rebuilt from the catch count alone, so resuming at 4 catches gives 36.
			curScore = curCatchCnt * 9;
			Player.currentTickTime = ConfigInfo.gameConfigArray [GlobalValue.curLevelIndex].dataArray [GlobalValue.curContinueCnt];
			Player.nextTickTime = Player.currentTickTime;
		} else {
			Player.currentTickTime = ConfigInfo.gameConfigArray [GlobalValue.curLevelIndex].dataArray [0];
			Player.nextTickTime = Player.currentTickTime;
		}
	}

	/// <summary>
	/// Sums the list entries before curContinueCnt and divides the total by 1000, because the
	/// result goes to AudioSource.time, which is in seconds. With 2 catches and entries 500 and 700
	/// it returns 1.2.
	/// </summary>
	private float getContinueTime(){
		float result = 0;
		for (int i = 0; i < curLevelCnt; i++) {
			if (i < GlobalValue.curContinueCnt) {
				result += ConfigInfo.gameConfigArray [GlobalValue.curLevelIndex].dataArray [i];
			}
		}
		return result / 1000;
	}
	void Start(){
		// GameMenu starts play at once; PrepareMenu shows the prepare screen and waits for the player.
		if (GlobalValue.curGameUiState == GlobalValue.GameUiState.GameMenu) {
			MenuManager.Instance.StartGame ();
			if (GlobalValue.isCanContinue && GlobalValue.curContinueCnt > 0) {
				SoundManager.PlayGameBgMusicAtTime (SoundManager.Instance.gameBgMusic, getContinueTime ());
			} else {
				SoundManager.PlayGameBgMusic (SoundManager.Instance.gameBgMusic);
			}
		} else if (GlobalValue.curGameUiState == GlobalValue.GameUiState.PrepareMenu) {
			MenuManager.Instance.displayUI(GlobalValue.MenuType.PrepareMenu);
		}

	}


	public void AddPoint(int addpoint){
		curCatchCnt += addpoint;
	}

	public void addScore(int score){
		curScore += score;
	}
	public void ShowFloatingText(string text, Vector2 positon, Color color){
		GameObject go = Instantiate (FloatingText);

		var worldPosition = Camera.main.WorldToScreenPoint (positon);

		go.transform.SetParent (MenuManager.Instance.transform, false);
		go.transform.position=worldPosition;
		FloatingText ft = go.GetComponent<FloatingText> ();
		ft.SetText (text, color);

	}

	public void StartGame(){

		State = GameState.Playing;
	}

	public void GameOver(bool isPassLevel){
		State = GameState.Dead;
		//是否结束游戏记录状态
		GlobalValue.isCanContinue = false;
		GlobalValue.curGamePercent = 0;
		if (isPassLevel) {
		
		} else {
			// Only a failed level leaves a continue, and the catches are saved so the next Awake
			// resumes from there.
			GlobalValue.isCanContinue = true;
			GlobalValue.curContinueCnt = curCatchCnt;
		}
		// Best scores are keyed by 1-based level number, hence the + 1.
		int bestScore = GlobalValue.getBestScoreByLvl (GlobalValue.curLevelIndex + 1);
		if (curScore > bestScore) {
			GlobalValue.setBestScoreByLvl (GlobalValue.curLevelIndex + 1, curScore);
		}
		MenuManager.Instance.GameOver(isPassLevel);


		BridgeCallMethod.showDeadAd();

	}


}
