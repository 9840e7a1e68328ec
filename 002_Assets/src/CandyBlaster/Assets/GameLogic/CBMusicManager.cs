/*
 * Plays background music through a pool of cloned AudioSources that persists across scene loads.
 * Play takes a free source, loads the clip and cross-fades from the current source. The world-map
 * tracks chain through PlayQueued, which waits for a source to near its end and then calls Play
 * again. The isFading and nowPlaying fields are shared by these coroutines, so only one fade runs
 * at a time.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[AddComponentMenu("MelleRa/Managers/MusicManager")]

public class CBMusicManager : MonoBehaviour
{
    static CBMusicManager instance;

    public static CBMusicManager Instance
    {
        get { return instance ?? (instance = ((GameObject) Instantiate(Resources.Load("MusicManager"))).GetComponent<CBMusicManager>()); }
    }

    public static float Volume = 1.0f;
    public AudioSource BaseSource;

    AudioSource[] audioSources;

    string lastMusic = string.Empty;

    private void Awake()
    {
        // Clones BaseSource four times under this object; the GetComponentsInChildren call then
        // gathers every AudioSource in the hierarchy as the pool.
        for(int i = 0; i < 4; i++)
        {
            var tmpAudioSource = ((GameObject) Instantiate(BaseSource.gameObject)).transform;
            tmpAudioSource.parent = transform;
        }

        audioSources = GetComponentsInChildren<AudioSource>();

        Volume = PlayerPrefs.GetFloat("music_volume", 1.0f);
        DontDestroyOnLoad(this.gameObject);
    }

    bool isFading;
    AudioSource nowPlaying; 

    public void Update()
    {
    }

    public void Play(string musicName, float fadeTime = 0.2f, bool canFadeToSelf = false, bool secondMapLoop = false, float offset = 0)
    {
        // If every source is playing or is the current one, the request is dropped without any
        // effect.
        var newSource = audioSources.FirstOrDefault(IsFreeSource);
        if (newSource == null) return;

        newSource.clip = CBAudioManager.GetLooping(musicName);
        newSource.time = offset;

        // Asking for the track that is already playing does nothing unless canFadeToSelf is set.
        if (nowPlaying && nowPlaying.clip.name == musicName && !canFadeToSelf) return;

        lastMusic = musicName;
        newSource.loop = false;

        if (musicName == "music_worldmap")
        {
            StartCoroutine(PlayQueued("music_worldmap_loop", newSource, false));
        }
        else if (musicName == "music_worldmap_loop")
        {
            // After the map loop, it either returns to music_worldmap or plays the loop once more;
            // the second loop then queues music_worldmap.
            StartCoroutine(secondMapLoop ? PlayQueued("music_worldmap", newSource, false) : PlayQueued("music_worldmap_loop", newSource, true));
        }
        else
        {
            newSource.loop = true;
        }

        if(nowPlaying)
        {
        	StartCoroutine(CrossFade(newSource, fadeTime, canFadeToSelf));
        }
        else
        {
        	if(nowPlaying != null) nowPlaying.Stop();
        	nowPlaying = newSource;
        	newSource.volume = Volume;
        	newSource.Play();
        }
    }

    IEnumerator PlayQueued(string musicName, AudioSource waitForSource, bool isSecondLoop)
    {
        yield return null;

        // For music_worldmap, the wait is a fixed sample position in the playing clip; otherwise
        // it is the clip's full length.
        int samplesToWait = musicName == "music_worldmap" ? 694990 : waitForSource.clip.samples;

        // Fires one fixed step early: at 44100 Hz with fixedDeltaTime 0.02, that is 882 samples
        // before the target.
        while(waitForSource.timeSamples < samplesToWait - waitForSource.clip.frequency * Time.fixedDeltaTime && waitForSource.isPlaying)
        {
            yield return new WaitForFixedUpdate();
        }

        if(isFading) yield break;

        // Stops the chain if another track was requested while this coroutine waited.
        if(lastMusic != "music_worldmap" && lastMusic != "music_worldmap_loop") yield break;

        float fadeTime = musicName == "music_worldmap" ? Time.fixedDeltaTime * 20 : Time.fixedDeltaTime * 2;

        Play(musicName, fadeTime, true, isSecondLoop, 0);
    }

    IEnumerator CrossFade(AudioSource newSource, float fadeTime, bool canFadeToSelf)
    {
        while(isFading)
        {
            yield return null;
        }

        if(!canFadeToSelf && newSource.clip == nowPlaying.clip) yield break;

        isFading = true;

        float t = 0f;
        newSource.volume = 0;
        newSource.Play();

        while(t < 1.0f)
        {
            // With fixedDeltaTime 0.02, a 0.2 s fade reaches t = 1 in 10 fixed steps, as the new
            // source rises toward Volume and the old one falls to 0.
            t += Time.fixedDeltaTime / fadeTime;

            yield return new WaitForFixedUpdate();

            newSource.volume = Mathf.Lerp(0f, Volume, t);
            nowPlaying.volume = Mathf.Lerp(Volume, 0f, t);
        }

        nowPlaying.Stop();
        nowPlaying = newSource;

        isFading = false;
    }

    internal void UpdateVolume()
    {
        foreach ( var source in audioSources )
        {
            source.volume = Volume;
        }
    }

    private bool IsFreeSource(AudioSource audioSource)
    {
        return !audioSource.isPlaying && audioSource != nowPlaying;
    }
}
