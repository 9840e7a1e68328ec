/*
 * Plays one-shot sounds from a pool of AudioSources and holds the clip tables the ambient manager
 * reads. The instance comes from the AudioManager resource prefab. Awake destroys itself if
 * another instance is registered; otherwise it persists across scenes, copies the child source,
 * loads the saved volume, indexes clips by name and creates the ambient manager. Each PlaySound
 * overload takes the next idle source and plays on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CBAudioManager : MonoBehaviour
{
	private static CBAudioManager instance;

	private Dictionary<string, AudioClip> loopingClips;

	private Dictionary<string, AudioClip> clips;

	public int NumberOfSources = 30;

	private static AudioSource[] audioSources;

	private static int current;

	/// <summary>
	/// This volume is shared by both managers, loaded from the audio_volume preference (default 1),
	/// and applied to each sound as it starts.
	/// </summary>
	public static float volume;

	public static CBAudioManager Instance => instance ?? (instance = ((Object.Instantiate(Resources.Load("AudioManager")) as GameObject).GetComponent(typeof(CBAudioManager)) as CBAudioManager));

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		Object.DontDestroyOnLoad(base.gameObject);
		AudioSource component = GetComponentInChildren<AudioSource>();
		volume = PlayerPrefs.GetFloat("audio_volume", 1f);
		for (int i = 0; i < NumberOfSources; i++)
		{
			((GameObject)Object.Instantiate(component.gameObject)).transform.parent = base.transform;
		}
		// The template source is found as well, so with one template the pool holds
		// NumberOfSources + 1 sources, which is 31 by default.
		audioSources = GetComponentsInChildren<AudioSource>();
		current = 0;
		clips = new Dictionary<string, AudioClip>();
		AudioClip[] array = Resources.LoadAll<AudioClip>("Sounds");
		foreach (AudioClip audioClip in array)
		{
			// A duplicate clip name is logged, and the first clip loaded keeps the key.
			if (clips.ContainsKey(audioClip.name))
			{
				Debug.LogError("Audiomanager already contains clip : " + audioClip.name);
			}
			else
			{
				clips.Add(audioClip.name, audioClip);
			}
		}
		loopingClips = new Dictionary<string, AudioClip>();
		array = Resources.LoadAll<AudioClip>("Sounds/Looping");
		foreach (AudioClip audioClip2 in array)
		{
			if (loopingClips.ContainsKey(audioClip2.name))
			{
				Debug.LogError("Audiomanager already contains clip : " + audioClip2.name);
			}
			else
			{
				loopingClips.Add(audioClip2.name, audioClip2);
			}
		}
		CBAmbientManager ambientManager = CBAmbientManager.Instance;
	}

	/// <summary>
	/// An unknown name throws KeyNotFoundException.
	/// </summary>
	public static AudioClip GetLooping(string name)
	{
		return Instance.loopingClips[name];
	}

	private void OnLevelWasLoaded()
	{
		StopAllCoroutines();
	}

	private void PlayAtPosition(AudioSource source, Vector3 position, float delay)
	{
		source.transform.position = position;
		source.time = 0f;
		source.PlayDelayed(delay);
	}

	/// <summary>
	/// Moves the source to the transform every frame while it plays and the transform exists. It
	/// runs on the instance, so OnLevelWasLoaded stops it, leaving the sound where it was.
	/// </summary>
	private IEnumerator PlayFromTransform(AudioSource source, Transform followTransform, float delay)
	{
		source.time = 0f;
		source.PlayDelayed(delay);
		do
		{
			source.transform.position = followTransform.position;
			yield return null;
		}
		while (source.isPlaying && followTransform != null);
	}

	/// <summary>
	/// Scans round-robin from the last returned index, wrapping once, and returns null with a
	/// warning if every source is busy. Example: with three sources, current at 1 and sources 1 and
	/// 2 playing, the scan reaches 2, wraps and returns 0.
	/// </summary>
	private AudioSource GetNextAvailable()
	{
		int num = current;
		while (audioSources[current].isPlaying)
		{
			current++;
			if (current >= audioSources.Length)
			{
				current = 0;
			}
			if (current == num)
			{
				break;
			}
		}
		if (audioSources[current].isPlaying)
		{
			Debug.LogWarning("All AudioSources are playing!");
			return null;
		}
		return audioSources[current];
	}

	/// <summary>
	/// Unknown names are ignored. With nonRandomOffset the pitch is exactly 1 + randomPitchOffset;
	/// otherwise it is random within that offset of 1, so 0.1 gives 0.9 to 1.1.
	/// </summary>
	public void PlaySound(string name, Vector3 position, float randomPitchOffset = 0f, float doppler = 0.5f, float delay = 0f, bool nonRandomOffset = false, int priority = 128)
	{
		if (!clips.ContainsKey(name))
		{
			return;
		}
		AudioSource nextAvailable = GetNextAvailable();
		if (!(nextAvailable == null))
		{
			nextAvailable.priority = priority;
			if (nonRandomOffset)
			{
				nextAvailable.pitch = randomPitchOffset + 1f;
			}
			else
			{
				nextAvailable.pitch = Random.Range(0f - randomPitchOffset, randomPitchOffset) + 1f;
			}
			nextAvailable.volume = volume;
			nextAvailable.dopplerLevel = doppler;
			nextAvailable.clip = Instance.clips[name];
			Instance.PlayAtPosition(nextAvailable, position, delay);
		}
	}

	public void PlaySound(string name, Transform followTransform, float randomPitchOffset = 0f, float doppler = 0.5f, float delay = 0f, bool nonRandomOffset = false)
	{
		if (!clips.ContainsKey(name))
		{
			return;
		}
		AudioSource nextAvailable = GetNextAvailable();
		if (!(nextAvailable == null))
		{
			if (nonRandomOffset)
			{
				nextAvailable.pitch = randomPitchOffset + 1f;
			}
			else
			{
				nextAvailable.pitch = Random.Range(0f - randomPitchOffset, randomPitchOffset) + 1f;
			}
			nextAvailable.volume = volume;
			nextAvailable.dopplerLevel = doppler;
			nextAvailable.clip = Instance.clips[name];
			Instance.StartCoroutine(Instance.PlayFromTransform(nextAvailable, followTransform, delay));
		}
	}

	/// <summary>
	/// Plays at once from the origin with a randomised pitch. No priority is set, so the source
	/// keeps the priority from its last use.
	/// </summary>
	public void PlaySound(string name, float randomPitchOffset = 0f, float doppler = 0.5f)
	{
		if (!clips.ContainsKey(name))
		{
			return;
		}
		AudioSource nextAvailable = GetNextAvailable();
		if (!(nextAvailable == null))
		{
			nextAvailable.transform.position = Vector3.zero;
			nextAvailable.pitch = Random.Range(0f - randomPitchOffset, randomPitchOffset) + 1f;
			nextAvailable.clip = Instance.clips[name];
			nextAvailable.pan = 0f;
			nextAvailable.volume = volume;
			nextAvailable.dopplerLevel = doppler;
			nextAvailable.time = 0f;
			nextAvailable.Play();
		}
	}

	/// <summary>
	/// Applies the current volume to every source, including ones already playing.
	/// </summary>
	internal void UpdateVolume()
	{
		AudioSource[] array = audioSources;
		foreach (AudioSource audioSource in array)
		{
			audioSource.volume = volume;
		}
	}
}
