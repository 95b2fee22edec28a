/*
 * Owns every game sound. Awake gives each configured Sound its own AudioSource, StartAudio applies
 * the saved mute flags and starts the music and ambient loop, and the mute setters write their
 * choice back to player data. Effects are played by name through Play. StartAudio must run after
 * Awake and after DataManager holds player data. It must also run before SetMuteSoundEffects,
 * which relies on the ambient sound that StartAudio looks up.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
	public string name;
	public AudioClip clip;

	[Range(0f, 1f)]
	public float volume = 1f;
	
	[Range(.1f, 3f)]
	public float pitch;

	public bool loop;

	[HideInInspector]
	public AudioSource source;
}

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Set only by the first instance to wake; later instances still build their own sources but do
	/// not replace it.
	/// </summary>
	public static AudioManager instance;

	public Sound backgroundMusic;

	public Sound[] sounds;

	private Sound ambient;

	// Awake is before Start
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		
		backgroundMusic.source = gameObject.AddComponent<AudioSource>();
		backgroundMusic.source.clip = backgroundMusic.clip;
		backgroundMusic.source.volume = backgroundMusic.volume;
		backgroundMusic.source.pitch = backgroundMusic.pitch;
		backgroundMusic.source.loop = backgroundMusic.loop;

		int sourceCount = sounds.Length;
		for (int i = 0; i < sourceCount; i++)
		{
			sounds[i].source = gameObject.AddComponent<AudioSource>();
			sounds[i].source.clip = sounds[i].clip;
			
			sounds[i].source.volume = sounds[i].volume;
			sounds[i].source.pitch = sounds[i].pitch;
			sounds[i].source.loop = sounds[i].loop;
		}
	}

	public void StartAudio()
	{
		backgroundMusic.source.mute = DataManager.Instance.PlayerData.backgroundMusicMuted;
		
		int soundCount = sounds.Length;
		for (int i = 0; i < soundCount; i++)
		{
			sounds[i].source.mute = DataManager.Instance.PlayerData.soundsMuted;
		}

		// Needs an entry named Ambient in sounds; if there are several, the first match is used.
		ambient = System.Array.Find(sounds, s => s.name.Equals("Ambient"));

		if (!DataManager.Instance.PlayerData.backgroundMusicMuted)
		{
			backgroundMusic.source.Play();
		}

		if (!DataManager.Instance.PlayerData.soundsMuted)
		{
			ambient.source.Play();
		}
	}

	public void Play(string name)
	{
		Sound sound = System.Array.Find(sounds, s => s.name.Equals(name));

		if (sound == null)
		{
			Debug.LogWarning("Could not find sound with name: " + name);
			return;
		}

		// PlayOneShot layers over any clip already playing on the source instead of restarting it.
		sound.source.PlayOneShot(sound.source.clip);
	}

	public void SetMuteBackgroundMusic(bool mute)
	{
		backgroundMusic.source.mute = mute;
		DataManager.Instance.PlayerData.backgroundMusicMuted = mute;

		// Muting keeps the source playing silently, so music is only restarted when it had stopped
		// or never started.
		if (!mute && !backgroundMusic.source.isPlaying)
		{
			backgroundMusic.source.Play();
		}
	}

	public void SetMuteSoundEffects(bool mute)
	{
		int sourceCount = sounds.Length;
		for (int i = 0; i < sourceCount; i++)
		{
			sounds[i].source.mute = mute;
		}

		if (!mute && !ambient.source.isPlaying)
		{
			ambient.source.Play();
		}

		DataManager.Instance.PlayerData.soundsMuted = mute;
	}
}
