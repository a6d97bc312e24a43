// Stand-in for UnityEngine.Video.VideoPlayer: play state only, no frames are decoded.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        [System.NonSerialized] bool playing;

        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPlaying => playing;

        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}
