// Stand-in for Spine (spine-csharp runtime): plain stand-in. AnimationState keeps tracks, entries,
// queues and their callbacks; animations last zero seconds and have no events (missing art).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData));
        }

        public SkeletonData SkeletonData { get; }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool ticked;
        internal float trackEnd = float.MaxValue;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
            AnimationEnd = animation.Duration;
        }

        public Animation Animation { get; }
        public int TrackIndex { get; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1;
        /// <summary>Seconds this entry has been current, scaled by TimeScale.</summary>
        public float TrackTime { get; set; }
        public float AnimationEnd { get; set; }
        /// <summary>Track time of the previous entry at which this queued entry starts.</summary>
        public float Delay { get; set; }

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;
        // Animations have no events (missing art): listeners are never called.
        public event AnimationState.TrackEntryEventDelegate Event { add { } remove { } }

        internal void RaiseStart() { Start?.Invoke(this); }
        internal void RaiseEnd() { End?.Invoke(this); }
        internal void RaiseComplete() { Complete?.Invoke(this); }

        public override string ToString() { return Animation.Name; }
    }

    /// <summary>
    /// Tracks of entries. SetAnimation replaces a track's entry (End for the old one, Start for the
    /// new one); AddAnimation queues after the last entry. Update advances the current entries:
    /// animations last zero seconds, so an entry completes on its first Update and a looping one
    /// on every Update, and a queued entry takes over once its delay has passed (at most
    /// one change per track per Update). Callbacks run after the state has changed, entry
    /// listeners before the state's listeners, in the order the changes happened.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        private static readonly Animation EmptyAnimation = new Animation("<empty>", 0);

        private enum Kind { Start, End, Complete }

        private readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        private readonly List<KeyValuePair<Kind, TrackEntry>> queue = new List<KeyValuePair<Kind, TrackEntry>>();
        private bool draining;

        public AnimationState(AnimationStateData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public AnimationStateData Data { get; }
        public ExposedList<TrackEntry> Tracks { get { return tracks; } }

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event { add { } remove { } }

        public TrackEntry GetCurrent(int trackIndex)
        {
            if (trackIndex < 0 || trackIndex >= tracks.Count) return null;
            return tracks.Items[trackIndex];
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var current = ExpandToIndex(trackIndex);
            if (current != null)
            {
                current.next = null;
                queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.End, current));
            }
            var entry = new TrackEntry(trackIndex, animation, loop);
            tracks.Items[trackIndex] = entry;
            queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.Start, entry));
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        /// <summary>
        /// Queues after the last entry of the track. A delay of zero or less counts from the end of
        /// that entry, which with zero-second animations is the moment it was queued.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation));
            var last = ExpandToIndex(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animation, loop);
            while (last.next != null) last = last.next;

            var entry = new TrackEntry(trackIndex, animation, loop);
            entry.Delay = delay <= 0 ? last.TrackTime : delay;
            last.next = entry;
            return entry;
        }

        /// <summary>Plays "&lt;empty&gt;"; the track clears mixDuration seconds later.</summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            var entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.trackEnd = mixDuration;
            return entry;
        }

        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
        {
            var entry = AddAnimation(trackIndex, EmptyAnimation, false, delay);
            entry.trackEnd = mixDuration;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            ClearTrackQuiet(trackIndex);
            Drain();
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrackQuiet(i);
            tracks.Clear();
            Drain();
        }

        /// <summary>Advances every track by delta seconds (each entry scaled by its TimeScale).</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks.Items[i];
                if (current == null) continue;
                float step = delta * current.TimeScale;
                if (step <= 0) continue; // A stopped entry keeps its time and does not finish.

                bool complete = current.Loop || !current.ticked;
                current.ticked = true;
                current.TrackTime += step;
                if (complete) queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.Complete, current));

                var next = current.next;
                if (next != null)
                {
                    if (current.TrackTime >= next.Delay)
                    {
                        current.next = null;
                        tracks.Items[i] = next;
                        queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.End, current));
                        queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.Start, next));
                    }
                }
                else if (current.TrackTime >= current.trackEnd)
                {
                    tracks.Items[i] = null;
                    queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.End, current));
                }
            }
            Drain();
        }

        private Animation Find(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            var animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return animation;
        }

        private TrackEntry ExpandToIndex(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
            if (index < tracks.Count) return tracks.Items[index];
            tracks.Resize(index + 1);
            return null;
        }

        private void ClearTrackQuiet(int trackIndex)
        {
            if (trackIndex >= tracks.Count) return;
            var current = tracks.Items[trackIndex];
            if (current == null) return;
            current.next = null;
            tracks.Items[trackIndex] = null;
            queue.Add(new KeyValuePair<Kind, TrackEntry>(Kind.End, current));
        }

        /// <summary>
        /// Delivers queued callbacks. A listener that changes the state adds to the same queue,
        /// which is delivered in the same pass.
        /// </summary>
        private void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    var item = queue[i];
                    var entry = item.Value;
                    switch (item.Key)
                    {
                        case Kind.Start:
                            entry.RaiseStart();
                            Start?.Invoke(entry);
                            break;
                        case Kind.End:
                            entry.RaiseEnd();
                            End?.Invoke(entry);
                            break;
                        case Kind.Complete:
                            entry.RaiseComplete();
                            Complete?.Invoke(entry);
                            break;
                    }
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }
    }
}
