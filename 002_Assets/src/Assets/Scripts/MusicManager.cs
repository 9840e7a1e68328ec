/*
 * Keeps one game-wide audio controller: a lazily loaded singleton that survives scene loads and
 * owns the world-loop, level, bonus-loop, bonus and ambience sources. Callers start world music or
 * a level clip, switch bonus mode, and set mute or volume. Update runs each frame, fading the
 * bonus pair out and cross-fading the level and bonus-loop volumes toward the playBonus state,
 * capped at 0.25.
 */
using UnityEngine;

/// <summary>
/// MusicManager - a singleton handling all of the music in the game
/// </summary>

public class MusicManager : MonoBehaviour {
	public AudioSource worldMusicLoop;
	public AudioSource bonusMusicLoop;
	public AudioSource music;
	public AudioSource ambience;

	public AudioSource bonus;
	public AudioSource bonusIntro;
	
	private bool playBonus = false;
	/// <summary>
	/// Volume change per second used by the fades in Update; at 0.5, a fade from 0.25 to 0 takes
	/// half a second.
	/// </summary>
	private float soundChangeSpeed = 0.5f;

	private static MusicManager instance = null;
	
	private bool musicOn = true;
	private float maxMusicVolume = .25f;

	
	public static MusicManager Instance {
		get {
			if(instance == null)
			{
				// Creates the manager from a prefab under Resources when none exists yet; Awake on
				// the new object registers it too.
				instance = ((GameObject)Instantiate(Resources.Load("sound/MusicManager_object"))).GetComponent<MusicManager>();
			}
			return instance;
		}
	}
	
	void Awake () {
		// this builds a singleton, so you always have this version of the global
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}
		
		DontDestroyOnLoad (gameObject);
	}
	
	public void StartWorldMusic()
	{
		// Returns early when the world loop alone is already playing, so repeated calls don't
		// restart it.
		if(!music.isPlaying && !bonusMusicLoop.isPlaying && worldMusicLoop.isPlaying)
		{
			return;
		}
		
		// Also skips when the stored setting is 0; the default of 1 means music is on.
		if(UserPrefs.GetInt("MusicOn", 1) == 0)
		{
			return;
		}
		
		worldMusicLoop.Stop();
		bonusMusicLoop.Stop();
		music.Stop();
		if(ambience != null)
		{
			ambience.Stop();
		}
		
		worldMusicLoop.volume = maxMusicVolume;
		worldMusicLoop.Play();
	}

	public void StopWorldMusic()
	{
		worldMusicLoop.Stop();
	}

	void Update() {
		// because of scene changes or something singletons could be more than one.
		// this checks to see if it's our instance of the singleton
		if (instance != this) {
			Destroy(gameObject);
			return;
		}

		if(!playBonus && bonus.volume > 0) {
			// Both bonus sources share one fading volume, and both are stopped once it reaches 0.
			bonusIntro.volume = bonus.volume -= soundChangeSpeed * Time.deltaTime;
			if(bonus.volume <= 0) {
				bonus.Stop();
				bonusIntro.Stop();
			}
		}

		if(playBonus && (music.volume > 0 || bonusMusicLoop.volume > 0)) {
			// Chained assignment sets music first, then copies that value into the bonus loop, so
			// both carry music's volume; at 60 fps each frame removes about 0.0083.
			bonusMusicLoop.volume = music.volume = music.volume -= soundChangeSpeed * Time.deltaTime;
		}
		else if(!playBonus && (music.volume < maxMusicVolume || bonusMusicLoop.volume < maxMusicVolume))
		{
			bonusMusicLoop.volume = music.volume = music.volume += soundChangeSpeed * Time.deltaTime;
			
			// Clamps after the step, so an overshoot past the 0.25 cap is cut back.
			if(music.volume > maxMusicVolume)
				music.volume = maxMusicVolume;
			
			if(bonusMusicLoop.volume > maxMusicVolume)
				bonusMusicLoop.volume = maxMusicVolume;
		}
	}
	
	public void SetMusic(bool on)
	{
		if(!on) {
			worldMusicLoop.Stop();
		} else if(!musicOn) {
			if(Application.loadedLevelName == "WorldScene" || Application.loadedLevelName == "locker_room" || Application.loadedLevelName == "shop") {
				StartWorldMusic();
			}
		}
		
		// Stores on into musicOn and mutes every source when it is false.
		music.mute = bonus.mute = bonusIntro.mute = worldMusicLoop.mute = bonusMusicLoop.mute = !(musicOn = on);
		
		if(ambience != null)
		{
			ambience.mute = !musicOn;
		}
	}
	
	public void SetVolume(float volume)
	{
		if(!musicOn)
			return;
		
		// Caps the requested volume; level music and ambience take it only outside bonus mode.
		if(volume > maxMusicVolume) 
			volume = maxMusicVolume;

		if(!playBonus)
		{
			music.volume = volume;
			if(ambience != null)
			{
				ambience.volume = music.volume;
			}
		}
		
		if(volume >= 1 && ambience != null)
		{
			ambience.volume = .15f;
		}
	}

	public void ToggleBonus(bool on)
	{
		if(on) {
			playBonus = true;
			bonus.volume = bonusIntro.volume = maxMusicVolume;
			if(!bonusIntro.isPlaying)
				bonusIntro.Play();
			if(!bonus.isPlaying)
				bonus.PlayDelayed(47.702f);
		} else {
			// Turning off only clears the flag; Update then fades out and stops the bonus sources.
			playBonus = false;
		}
	}
	
	public void PlayMusic(AudioClip clip, bool bonusLevel = false)
	{
		// A null clip or the current clip keeps the existing one, but the source is restarted
		// either way.
		if(clip != music.clip && clip != null) {
			music.clip = clip;
		}

		worldMusicLoop.Stop();
		music.volume = maxMusicVolume;
		music.pitch = 1;
		if(ambience != null)
		{
			ambience.volume = .15f;
			ambience.pitch = 1;
		}
		
		// Bonus levels play only the bonus loop; other levels play the level clip plus ambience.
		if(bonusLevel) {
			music.Stop();
			if(ambience != null)
			{
				ambience.Stop();
			}
			bonusMusicLoop.Play();
		} else  {
			bonusMusicLoop.Stop();
			music.Play();
			if(ambience != null) {
				ambience.Play();
			}
		}
	}
}
