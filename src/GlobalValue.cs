/*
 * Keeps static game state that survives scene reloads, and wraps PlayerPrefs keys for per-level
 * experience, award keys, best scores and unlock states. The per-level getters and setters take
 * 1-based level numbers and format them into two-digit keys. lvlStateArray is indexed from 0 and
 * is saved to and read from PlayerPrefs as a whole.
 */
using UnityEngine;

public class GlobalValue  {

	public static int levelCnt = 1;
	public static int curLevelIndex = 0;
	public static bool isCanContinue = false;
	public static int curContinueCnt = 0;
	public static float curGamePercent=0f;
	public static bool isLoadConfig=false;
	public static bool isLoadBgMusic = false;
	//分数
	public static string BestScore="BestScore";
	//配置
	public static string audioVolume="audioVolume";

	public static string allkeyCount="allkeyCount";
	public static int totalLevelCnt = 5;
	public static float waitingTimeForAd=0f;

	public static bool isFromBackground=false;
	/// <summary>
	/// Stored under "isPopAd", with a default of 1.
	/// </summary>
	public static int isPopAd{
		get{
			return PlayerPrefs.GetInt ("isPopAd", 1);
		}
		set{
			PlayerPrefs.SetInt ("isPopAd", value);
		}
	}

	/// <summary>
	/// Defaults to 2 when nothing has been saved.
	/// </summary>
	public static int allKeysCount{
		get{
			return PlayerPrefs.GetInt (allkeyCount, 2);
		}
		set{
			PlayerPrefs.SetInt (allkeyCount, value);
		}
	}
	//分关卡经验值
	public static int getExperinceCount(int lvl){
		// Only levels above totalLevelCnt are rejected here, and level 3 reads the key
		// "experince03lvl".
		if (lvl > totalLevelCnt) {
			return 0;
		}
		return PlayerPrefs.GetInt (string.Format("experince{0:D2}lvl",lvl), 0);
	}

	public static void setExperinceCount(int lvl, int experinceCnt){
		if (lvl > totalLevelCnt) {
			return;
		}
		PlayerPrefs.SetInt (string.Format ("experince{0:D2}lvl", lvl), experinceCnt);
	}



	//分关卡奖励金钥匙
	public static int getAwardKeysByLvl(int lvl){
		if (lvl > totalLevelCnt) {
			return 0;
		}
		return PlayerPrefs.GetInt (string.Format("award{0:D2}key",lvl), 0);
	}

	public static void setAwardKeysByLvl(int lvl, int keysCnt){
		if (lvl > totalLevelCnt) {
			return;
		}
		PlayerPrefs.SetInt (string.Format ("award{0:D2}key", lvl), keysCnt);
	}

	//分关卡最佳分数
	public static int getBestScoreByLvl(int lvl){
		if (lvl > totalLevelCnt) {
			return 0;
		}
		return PlayerPrefs.GetInt (string.Format("bestScore{0:D2}",lvl), 0);
	}

	public static void setBestScoreByLvl(int lvl, int score){
		if (lvl > totalLevelCnt) {
			return;
		}
		PlayerPrefs.SetInt (string.Format ("bestScore{0:D2}", lvl), score);
	}



	//关卡状态
	//开启状态1；关闭状态0即未通关
	public static int[] lvlStateArray = new int[totalLevelCnt];

	public static void setLevelState(int lvl, int isPassed){
		// Writes for indices of totalLevelCnt and above are dropped, but the whole array is still saved.
		if (lvl < totalLevelCnt) {
			lvlStateArray [lvl] = isPassed;
		}
		saveLevelState ();
	}

	public static void saveLevelState(){
		for (int i = 0; i < totalLevelCnt; i++) {
			PlayerPrefs.SetInt (string.Format("lvlState{0:D2}",i), lvlStateArray [i]);
		}
	}

	/// <summary>
	/// Level 0 defaults to unlocked (1) and every other level to locked (0), so a fresh install can
	/// start only the first level.
	/// </summary>
	public static void readLevelState(){
		for (int i = 0; i < totalLevelCnt; i++) {
			if (i == 0) {
				lvlStateArray [i] = PlayerPrefs.GetInt (string.Format("lvlState{0:D2}",i), 1);
			} else {
				lvlStateArray [i] = PlayerPrefs.GetInt (string.Format("lvlState{0:D2}",i), 0);
			}
		}
	}


	//辅助UI状态，方便编码使用
	public enum GameUiState{StartMenu, MainMenu, PrepareMenu, GameMenu}
	//MenuManager.displayUI的界面编号
	public static class MenuType{
		public const int PrepareMenu = 4;
	}
	/// <summary>
	/// GameManager.Start reads this after a scene load to decide whether play begins at once.
	/// </summary>
	public static GameUiState curGameUiState = GameUiState.StartMenu;

}
