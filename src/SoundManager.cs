/*
 * Plays background music and sound effects through two AudioSources it adds to itself, and stores
 * the on/off sound setting in PlayerPrefs. The first instance persists across scene loads and
 * later copies destroy themselves, so the static helpers always reach the same sources.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public static SoundManager Instance;
	public AudioClip clickSound;
	public AudioClip mainBgMusic;
	[Tooltip("Play music clip when in game")]
	public AudioClip gameBgMusic;
	public AudioClip[] allGameBgClips;


	private AudioSource gameBgAudioSource;
	private AudioSource effectAudioSource;

	public int audioVolume{
		get{
			return PlayerPrefs.GetInt (GlobalValue.audioVolume, 1);
		}
		set{
			PlayerPrefs.SetInt (GlobalValue.audioVolume, value);
		}
	}

	void Awake(){
		if (Instance == null) {
			Instance = this;
			// changeSoundState writes this stored value as 0 or 1, and it becomes the global
			// listener volume.
			AudioListener.volume = this.audioVolume;
			gameBgAudioSource = gameObject.AddComponent<AudioSource> ();
			effectAudioSource = gameObject.AddComponent<AudioSource> ();
			//loop back ground music
			gameBgAudioSource.loop = true;
			gameBgAudioSource.volume = 1;
			effectAudioSource.volume = 1;
			DontDestroyOnLoad (transform.gameObject);
		} else {
			Destroy (transform.gameObject);
		}
	}
	// Use this for initialization
	void Start () {
	}

	public AudioSource getBgMusicAudio(){
		return gameBgAudioSource;
	}

	//处理声音开关
	public void changeSoundState(){
		// Any volume other than 1, including a partial one, flips to 1.
		if (AudioListener.volume == 1) {
			AudioListener.volume = 0;
		} else {
			AudioListener.volume = 1;
		}
		this.audioVolume = (int)AudioListener.volume;
	}

	//播放音效
	public static void PlayEffect(AudioClip clip){
		Instance.playSound (clip, Instance.effectAudioSource);
	}

	//播放音效,调参数
	public static void PlayEffect(AudioClip clip, float volume){
		Instance.playSound (clip, Instance.effectAudioSource, volume);
	}	

	//音乐
	public static void PlayGameBgMusic(AudioClip clip){
		Instance.playSound (clip, Instance.gameBgAudioSource);
	}

	/// <summary>
	/// The time is set after playSound assigns the clip and calls Play, so the music resumes from
	/// that offset.
	/// </summary>
	public static void PlayGameBgMusicAtTime(AudioClip clip, float time){
		Instance.playSound (clip, Instance.gameBgAudioSource);
		Instance.gameBgAudioSource.time = time;
	}

	//音乐
	public static void PlayGameBgMusic(AudioClip clip, float volume){
		Instance.playSound (clip, Instance.gameBgAudioSource, volume);
	}

	//播放处理
	private void playSound(AudioClip clip, AudioSource audioOut, float volume = 1){
		// A null clip is ignored, and whatever is playing carries on.
		if (clip == null) {
			return;
		}
		audioOut.volume = volume;
		//处理背景音乐
		if (audioOut == gameBgAudioSource) {
			audioOut.clip = clip;
			audioOut.Play ();
		} else {	//处理音效
			audioOut.PlayOneShot (clip, volume);

		}
	}


	void Update(){
		print(gameBgAudioSource.time);
	}
}
