// Stand-in for Unity's Animation and Animator components: the state asked for is kept, nothing is animated.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [System.NonSerialized] internal bool playing;

        public bool Play()
        {
            playing = true;
            return true;
        }
    }

    public sealed class Animator : Behaviour
    {
        [System.NonSerialized] internal string state;
        [System.NonSerialized] internal float normalizedTime;

        /// <summary>An empty controller unless the view binds one (`runtimeAnimatorController=name`).</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public float speed { get; set; } = 1f;

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            this.normalizedTime = normalizedTime;
        }
    }
}
