/*
 * Forwards music and sound clips to the AudioManager instance for playback.
 */
using UnityEngine;

public class SoundAnimationEvent : MonoBehaviour {
	public void PlayMusicClip(AudioMusicClip clip) {
		Manager<AudioManager>.Instance.Play(clip);
	}

	public void PlaySoundClip(AudioSoundClip clip) {
		Manager<AudioManager>.Instance.Play(clip);
	}
}
