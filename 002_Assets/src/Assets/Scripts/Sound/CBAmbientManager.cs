/*
 * Plays looping ambient clips through a small set of AudioSources, crossfading from the current
 * clip to a new one. The instance comes from the AmbientManager resource prefab and survives scene
 * loads. Start adds four copies of BaseSource and plays the general ambience. Play claims an idle
 * source, and CrossFade waits out any fade in progress before ramping the new source up and the
 * old one down in fixed steps.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CBAmbientManager : MonoBehaviour
{
	private static CBAmbientManager instance;

	public AudioSource BaseSource;

	private AudioSource[] audioSources;

	private bool isFading;

	private AudioSource nowPlaying;

	public static CBAmbientManager Instance => instance ?? (instance = ((Object.Instantiate(Resources.Load("AmbientManager")) as GameObject).GetComponent(typeof(CBAmbientManager)) as CBAmbientManager));

	private void Start()
	{
		for (int i = 0; i < 4; i++)
		{
			((GameObject)Object.Instantiate(BaseSource.gameObject)).transform.parent = base.transform;
		}
		audioSources = GetComponentsInChildren<AudioSource>();
		Object.DontDestroyOnLoad(base.gameObject);
		Play("general_ambience");
	}

	public void Play(string ambientName, float fadeTime = 0.2f, bool canFadeToSelf = false, bool secondMapLoop = false, float offset = 0f)
	{
		// Play needs Start to have filled audioSources first. If the current clip already matches
		// and canFadeToSelf is false, the idle source receives the clip but is never played.
		AudioSource audioSource = audioSources.FirstOrDefault((AudioSource source) => !source.isPlaying);
		audioSource.clip = CBAudioManager.GetLooping(ambientName);
		audioSource.time = offset;
		if ((bool)nowPlaying && nowPlaying.clip.name == ambientName && !canFadeToSelf)
		{
			return;
		}
		if ((bool)nowPlaying)
		{
			StartCoroutine(CrossFade(audioSource, fadeTime, canFadeToSelf));
		}
		else
		{
			nowPlaying = audioSource;
			audioSource.volume = CBAudioManager.volume;
			audioSource.Play();
		}
	}

	private IEnumerator CrossFade(AudioSource newSource, float fadeTime, bool canFadeToSelf)
	{
		while (isFading)
		{
			yield return null;
		}
		if (!canFadeToSelf && newSource.clip == nowPlaying.clip)
		{
			yield break;
		}
		isFading = true;
		float t = 0f;
		newSource.Play();
		while (t < 1f)
		{
			// Example: fadeTime 0.2 with fixedDeltaTime 0.02 gives about ten steps.
			t += Time.fixedDeltaTime / fadeTime;
			yield return new WaitForFixedUpdate();
			newSource.volume = Mathf.Lerp(0f, CBAudioManager.volume, t);
			nowPlaying.volume = Mathf.Lerp(CBAudioManager.volume, 0f, t);
		}
		nowPlaying.Stop();
		nowPlaying = newSource;
		isFading = false;
	}

	internal void UpdateVolume()
	{
		if (audioSources == null)
		{
			return;
		}
		AudioSource[] array = audioSources;
		foreach (AudioSource audioSource in array)
		{
			audioSource.volume = CBAudioManager.volume;
		}
	}
}
