using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level data from Resources: "levelNN" holds one tick time in milliseconds per catch step, and
/// "musicNN" is the song of level NN.
/// </summary>
public class ConfigInfo {

	public class LevelConfig {
		public List<int> dataArray = new List<int> ();
	}

	public static LevelConfig[] gameConfigArray = new LevelConfig[GlobalValue.totalLevelCnt];
	public static AudioClip[] gameBgAudio = new AudioClip[GlobalValue.totalLevelCnt];

	//读取关卡配置，只读一次
	public static void loadLvlConfigs(){
		if (GlobalValue.isLoadConfig) {
			return;
		}
		int lvl = 0;
		for (; lvl < GlobalValue.totalLevelCnt; lvl++) {
			TextAsset text = Resources.Load<TextAsset> (string.Format ("level{0:D2}", lvl + 1));
			if (text == null) {
				break;
			}
			gameConfigArray [lvl] = new LevelConfig ();
			foreach (string tick in text.text.Split ((char[])null, System.StringSplitOptions.RemoveEmptyEntries)) {
				gameConfigArray [lvl].dataArray.Add (int.Parse (tick));
			}
		}
		GlobalValue.levelCnt = lvl;
		GlobalValue.readLevelState ();
		GlobalValue.isLoadConfig = true;
	}

	//level从1开始
	public static void loadLevelMusic(int level){
		gameBgAudio [level - 1] = Resources.Load<AudioClip> (string.Format ("music{0:D2}", level));
	}
}
