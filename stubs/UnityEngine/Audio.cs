// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): nothing is heard; a source "plays" for its clip's length in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public int frequency = 44100;
		public int samples => (int)(length * frequency);
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, pan, dopplerLevel = 1f;
		public bool loop, mute;
		public int priority = 128;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startAt, offset;

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			playing = clip != null; startAt = Time.time + delay;
			if (LogPlays && playing && volume > 0f && !mute) Debug.Log("sound: " + clip.name);
		}
		/// <summary>When on, each source that starts playing at a volume that is heard logs "sound: NAME".</summary>
		public static bool LogPlays;
		public void Stop() { playing = false; offset = 0f; }

		float Rate => Mathf.Max(Mathf.Abs(pitch), 0.01f);
		float Length => clip != null ? clip.length : 0f;
		// Playing from Play until the clip's end (always, while waiting for a delayed start or if looping).
		public bool isPlaying => playing && (Time.time < startAt || loop || (Time.time - startAt) * Rate + offset < Length);

		public float time
		{
			get
			{
				if (!playing) return offset;
				float t = offset + Mathf.Max(0f, Time.time - startAt) * Rate;
				return loop && Length > 0f ? Mathf.Repeat(t, Length) : Mathf.Min(t, Length);
			}
			set { offset = value; if (playing && Time.time > startAt) startAt = Time.time; }
		}
		public int timeSamples
		{
			get => (int)(time * (clip != null ? clip.frequency : 0));
			set => time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f;
		}
	}

	public class AudioListener : Behaviour { }
}
