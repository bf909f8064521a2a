/*
 * Routes the audio manager's events to two Unity audio sources: a looping one for background music
 * and one for sound effects. Awake subscribes every handler to the manager singleton, then applies
 * the manager's current volume and mute flags so both sources match it from the start. After that
 * the manager drives play, stop, pitch, volume and seeking by raising events, and reads playback
 * positions back through the two time handlers. The music clip last started is remembered so that
 * a request for the same clip does not restart the track.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
	[SerializeField]
	private AudioSource audioMusicSource;

	[SerializeField]
	private AudioSource audioEffectSource;

	/// <summary>
	/// Music clip last started. OnStopMusicClip resets it to Unknown so that the next play request
	/// for any clip goes through.
	/// </summary>
	private AudioMusicClip currentPlayingMusic;

	public void Awake()
	{
		AudioManager manager = Manager<AudioManager>.Instance;
		audioMusicSource.loop = true;
		manager.OnPitchChange += new AudioManager.PitchChangeHandler(OnPitchChange);
		manager.OnMusicVolumeChange += new AudioManager.VolumeChangeHandler(OnMusicVolumeChange);
		manager.OnSoundVolumeChange += new AudioManager.VolumeChangeHandler(OnSoundVolumeChange);
		manager.OnMusicTimeChange += new AudioManager.MusicTimeChangeHandler(OnMusicTimeChange);
		manager.OnSoundTimeChange += new AudioManager.SoundTimeChangeHandler(OnSoundTimeChange);
		manager.OnMusicTime += new AudioManager.MusicTimeHandler(OnMusicTime); 
		manager.OnSoundTime += new AudioManager.SoundTimeHandler(OnSoundTime);
		manager.OnPlayMusicClip += new AudioManager.PlayMusicClipHandler(OnPlayMusicClip);
		manager.OnStopMusicClip += new AudioManager.StopMusicClipHandler(OnStopMusicClip);
		manager.OnPlaySoundClip += new AudioManager.PlaySoundClipHandler(OnPlaySoundClip);
		manager.OnStopSoundClip += new AudioManager.StopSoundClipHandler(OnStopSoundClip);
		// The events only fire on later changes, so the current settings are applied once here.
		// Both sources take the same Volume and differ only in their mute flags.
		OnMusicVolumeChange(manager.Volume, manager.MusicMute);
		OnSoundVolumeChange(manager.Volume, manager.SoundMute);
	}

	protected void OnPitchChange(float pitch)
	{
		// Pitch is applied to the music source only; sound effects keep their own pitch.
		this.audioMusicSource.pitch = pitch;
	}

	protected void OnMusicVolumeChange(float volume, bool mute)
	{
		this.audioMusicSource.mute = mute;
		this.audioMusicSource.volume = volume;
	}

	protected void OnSoundVolumeChange(float volume, bool mute)
	{
		this.audioEffectSource.mute = mute;
		this.audioEffectSource.volume = volume;
	}

	protected void OnMusicTimeChange(float time)
	{
		this.audioMusicSource.time = time;
	}

	protected void OnSoundTimeChange(float time)
	{
		this.audioEffectSource.time = time;
	}

	protected float OnMusicTime()
	{
		return (this.audioMusicSource.time);
	}

	protected float OnSoundTime()
	{
		return (this.audioEffectSource.time);
	}

	protected void OnPlayMusicClip(AudioMusicClip clip)
	{
		// Assigning the clip and calling Play again would restart the looping track from the
		// beginning, so a request for the clip already playing is ignored.
		if (clip == currentPlayingMusic) {
			return;
		}
		audioMusicSource.clip = Settings<AudioSettings>.Instance[clip];
		audioMusicSource.Play();
		currentPlayingMusic = clip;
	}

	protected void OnPlaySoundClip(AudioSoundClip clip)
	{
		// PlayOneShot layers the effect over any effects still playing on this source instead of
		// replacing its clip.
		audioEffectSource.PlayOneShot(Settings<AudioSettings>.Instance[clip]);
	}

	protected void OnStopMusicClip()
	{
		currentPlayingMusic = AudioMusicClip.Unknown;
		audioMusicSource.Stop();
	}

	protected void OnStopSoundClip()
	{
		audioEffectSource.Stop();
	}
}
