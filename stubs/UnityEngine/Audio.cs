// Stand-in for UnityEngine.AudioSource: nothing is heard; a clip counts as playing until its length has passed.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] bool playing;
        [System.NonSerialized] float startedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime < startedAt + clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }
}
