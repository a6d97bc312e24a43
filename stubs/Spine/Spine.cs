// Stand-in for the Spine runtime: placeholder skeleton data and an AnimationState whose tracks run on frame time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        internal void Add(T item)
        {
            Array.Resize(ref Items, Items.Length + 1);
            Items[Items.Length - 1] = item;
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
    }

    /// <summary>Placeholder data: the animations its asset names, and any other name asked for, with the default duration.</summary>
    public class SkeletonData
    {
        readonly float defaultDuration;

        internal SkeletonData(float defaultDuration) { this.defaultDuration = defaultDuration; }

        public ExposedList<Animation> Animations { get; } = new ExposedList<Animation>();

        public Animation FindAnimation(string animationName)
        {
            foreach (var a in Animations.Items)
                if (a.Name == animationName) return a;
            var made = new Animation(animationName, defaultDuration);
            Animations.Add(made);
            return made;
        }
    }

    public class TrackEntry
    {
        internal float delay, trackTime;
        internal int completions;

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;

        /// <summary>Fires each time the animation reaches its end (every loop for a looping one).</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete() => Complete?.Invoke(this);
    }

    /// <summary>Tracks of animations: the current entry of each track plays on, queued entries follow it.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly SkeletonData data;
        readonly List<List<TrackEntry>> tracks = new List<List<TrackEntry>>();

        public AnimationState(SkeletonData data) { this.data = data; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var track = Track(trackIndex);
            track.Clear();
            var e = new TrackEntry { Animation = data.FindAnimation(animationName), Loop = loop };
            track.Add(e);
            return e;
        }

        /// <summary>Queues an animation after the last one of the track; a delay of 0 or less starts it when the
        /// previous one ends (plus the delay).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var track = Track(trackIndex);
            var e = new TrackEntry { Animation = data.FindAnimation(animationName), Loop = loop };
            if (track.Count > 0 && delay <= 0f) delay += track[track.Count - 1].Animation.Duration;
            e.delay = track.Count > 0 ? Math.Max(delay, 0f) : 0f;
            if (track.Count == 0) e.trackTime = -Math.Max(delay, 0f);
            track.Add(e);
            return e;
        }

        public void SetEmptyAnimations(float mixDuration)
        {
            foreach (var t in tracks) t.Clear();
        }

        List<TrackEntry> Track(int index)
        {
            while (tracks.Count <= index) tracks.Add(new List<TrackEntry>());
            return tracks[index];
        }

        /// <summary>Advances every track: Complete fires as an animation passes its end, and a queued entry takes
        /// over once its delay after the start of the current one has passed.</summary>
        internal void Update(float delta)
        {
            foreach (var track in tracks.ToArray())
            {
                if (track.Count == 0) continue;
                var cur = track[0];
                cur.trackTime += delta * cur.TimeScale;
                while (true)
                {
                    float d = cur.Animation.Duration;
                    while (cur.trackTime + 1e-4f >= d * (cur.completions + 1) && cur.trackTime >= 0f && (cur.Loop ? d > 0f : cur.completions == 0))
                    {
                        cur.completions++;
                        cur.OnComplete();
                        if (track.Count == 0 || track[0] != cur) break;
                    }
                    if (track.Count < 2 || track[0] != cur || cur.trackTime + 1e-4f < track[1].delay) break;
                    var next = track[1];
                    next.trackTime = cur.trackTime - next.delay;
                    track.RemoveAt(0);
                    cur = next;
                }
            }
        }
    }
}
