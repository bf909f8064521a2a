// Game class missing from the source, written from its callers: the audio facade that AudioController carries out.

/// <summary>
/// The audio facade: the game asks it for music and sounds, mute and pitch, and the
/// AudioController in the scene, subscribed to its events, does it on the audio sources. With no
/// subscriber the requests do nothing and the music time reads 0.
/// </summary>
public class AudioManager : Manager<AudioManager> {

	/// <summary>
	/// Handles a change of the music pitch.
	/// </summary>
	public delegate void PitchChangeHandler(float pitch);

	/// <summary>
	/// Handles a change of the volume or the mute state of the music or of the sounds.
	/// </summary>
	public delegate void VolumeChangeHandler(float volume, bool mute);

	/// <summary>
	/// Handles a jump of the music to a time in seconds.
	/// </summary>
	public delegate void MusicTimeChangeHandler(float time);

	/// <summary>
	/// Handles a jump of the sound to a time in seconds.
	/// </summary>
	public delegate void SoundTimeChangeHandler(float time);

	/// <summary>
	/// Answers the playing time of the music in seconds.
	/// </summary>
	public delegate float MusicTimeHandler();

	/// <summary>
	/// Answers the playing time of the sound in seconds.
	/// </summary>
	public delegate float SoundTimeHandler();

	/// <summary>
	/// Handles a request to play a music track.
	/// </summary>
	public delegate void PlayMusicClipHandler(AudioMusicClip clip);

	/// <summary>
	/// Handles a request to stop the music.
	/// </summary>
	public delegate void StopMusicClipHandler();

	/// <summary>
	/// Handles a request to play a sound.
	/// </summary>
	public delegate void PlaySoundClipHandler(AudioSoundClip clip);

	/// <summary>
	/// Handles a request to stop the sounds.
	/// </summary>
	public delegate void StopSoundClipHandler();

	/// <summary>
	/// Raised when Pitch is set.
	/// </summary>
	public event PitchChangeHandler OnPitchChange;

	/// <summary>
	/// Raised with the volume and the music mute state when MusicMute is set.
	/// </summary>
	public event VolumeChangeHandler OnMusicVolumeChange;

	/// <summary>
	/// Raised with the volume and the sound mute state when SoundMute is set.
	/// </summary>
	public event VolumeChangeHandler OnSoundVolumeChange;

	/// <summary>
	/// Raised when MusicTime is set.
	/// </summary>
	public event MusicTimeChangeHandler OnMusicTimeChange;

	/// <summary>
	/// Jump of the sound to a time; nothing in the game raises it.
	/// </summary>
	public event SoundTimeChangeHandler OnSoundTimeChange;

	/// <summary>
	/// Asked when MusicTime is read; the last subscriber's answer is the music time.
	/// </summary>
	public event MusicTimeHandler OnMusicTime;

	/// <summary>
	/// Playing time of the sound; nothing in the game asks it.
	/// </summary>
	public event SoundTimeHandler OnSoundTime;

	/// <summary>
	/// Raised by Play with a music track.
	/// </summary>
	public event PlayMusicClipHandler OnPlayMusicClip;

	/// <summary>
	/// Raised by StopMusic.
	/// </summary>
	public event StopMusicClipHandler OnStopMusicClip;

	/// <summary>
	/// Raised by Play with a sound.
	/// </summary>
	public event PlaySoundClipHandler OnPlaySoundClip;

	/// <summary>
	/// Stop of the sounds; nothing in the game raises it.
	/// </summary>
	public event StopSoundClipHandler OnStopSoundClip;

	protected float volume;

	protected bool musicMute;

	protected bool soundMute;

	protected float pitch;

	/// <summary>
	/// The volume of the music and of the sounds: full, 1.
	/// </summary>
	public float Volume {
		get { return volume; }
	}

	/// <summary>
	/// Whether the music is muted. Setting it raises OnMusicVolumeChange; the setting is saved by
	/// the caller, in DataManager.
	/// </summary>
	public bool MusicMute {
		get { return musicMute; }
		set {
			musicMute = value;
			OnMusicVolumeChange(volume, musicMute);
		}
	}

	/// <summary>
	/// Whether the sounds are muted. Setting it raises OnSoundVolumeChange; the setting is saved
	/// by the caller, in DataManager.
	/// </summary>
	public bool SoundMute {
		get { return soundMute; }
		set {
			soundMute = value;
			OnSoundVolumeChange(volume, soundMute);
		}
	}

	/// <summary>
	/// The music pitch, 1 at first; the puzzle raises it as the combo speeds up. Setting it raises
	/// OnPitchChange.
	/// </summary>
	public float Pitch {
		get { return pitch; }
		set {
			pitch = value;
			OnPitchChange(pitch);
		}
	}

	/// <summary>
	/// The playing time of the music in seconds, on which the puzzle keeps the beat: read through
	/// OnMusicTime, written through OnMusicTimeChange.
	/// </summary>
	public float MusicTime {
		get { return OnMusicTime(); }
		set { OnMusicTimeChange(value); }
	}

	/// <summary>
	/// Plays a music track; asking for the track already playing leaves it playing.
	/// </summary>
	public void Play(AudioMusicClip clip) {
		OnPlayMusicClip(clip);
	}

	/// <summary>
	/// Plays a sound over whatever is playing.
	/// </summary>
	public void Play(AudioSoundClip clip) {
		OnPlaySoundClip(clip);
	}

	/// <summary>
	/// Stops the music, so that the next Play of any track starts it from the beginning.
	/// </summary>
	public void StopMusic() {
		OnStopMusicClip();
	}

	/// <summary>
	/// Full volume, nothing muted, pitch 1, and no subscribers: each event holds only a handler
	/// that does nothing (the music time then reads 0).
	/// </summary>
	public override void Reset() {
		volume = 1f;
		musicMute = false;
		soundMute = false;
		pitch = 1f;

		OnPitchChange = new PitchChangeHandler(Delegate.Empty<float>);
		OnMusicVolumeChange = new VolumeChangeHandler(Delegate.Empty<float, bool>);
		OnSoundVolumeChange = new VolumeChangeHandler(Delegate.Empty<float, bool>);
		OnMusicTimeChange = new MusicTimeChangeHandler(Delegate.Empty<float>);
		OnSoundTimeChange = new SoundTimeChangeHandler(Delegate.Empty<float>);
		OnMusicTime = new MusicTimeHandler(Delegate.Default<float>);
		OnSoundTime = new SoundTimeHandler(Delegate.Default<float>);
		OnPlayMusicClip = new PlayMusicClipHandler(Delegate.Empty<AudioMusicClip>);
		OnStopMusicClip = new StopMusicClipHandler(Delegate.Empty);
		OnPlaySoundClip = new PlaySoundClipHandler(Delegate.Empty<AudioSoundClip>);
		OnStopSoundClip = new StopSoundClipHandler(Delegate.Empty);
	}

}
