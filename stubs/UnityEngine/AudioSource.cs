// Stand-in for UnityEngine.AudioSource (Unity 5 engine): nothing is heard. It keeps its clip and
// settings, and while it plays its time runs with the unscaled clock at its pitch (audio does not
// follow Time.timeScale). The time is not bounded by the blank clip's length: the blank stands for
// the real music, whose positions the game sets and reads.
namespace UnityEngine
{
    /// <summary>Plays audio clips.</summary>
    public class AudioSource : Behaviour
    {
        private float position;
        private float startedAt;
        private float playbackPitch = 1f;
        private bool playing;

        /// <summary>The clip that Play plays.</summary>
        public AudioClip clip { get; set; }

        /// <summary>Whether the clip starts again when it ends.</summary>
        public bool loop { get; set; }

        /// <summary>Volume from 0 to 1.</summary>
        public float volume { get; set; } = 1f;

        /// <summary>Whether it is silenced (it still plays).</summary>
        public bool mute { get; set; }

        /// <summary>Speed of playback; time runs this many times as fast as the clock.</summary>
        public float pitch
        {
            get { return playbackPitch; }
            set
            {
                position = time;
                startedAt = Time.unscaledTime;
                playbackPitch = value;
            }
        }

        /// <summary>Whether the clip is playing.</summary>
        public bool isPlaying { get { return playing; } }

        /// <summary>Seconds into the clip; runs while playing.</summary>
        public float time
        {
            get { return playing ? position + (Time.unscaledTime - startedAt) * playbackPitch : position; }
            set
            {
                position = value;
                startedAt = Time.unscaledTime;
            }
        }

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            position = 0f;
            startedAt = Time.unscaledTime;
            playing = true;
        }

        /// <summary>Stops playing and goes back to the start.</summary>
        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        /// <summary>Plays a clip once over whatever plays (nothing is heard; the source's clip and time are kept).</summary>
        public void PlayOneShot(AudioClip clip) { }
    }
}
