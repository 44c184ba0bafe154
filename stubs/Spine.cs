// Stand-in for the Spine runtime (spine-csharp and spine-unity), a renderer that can't be had here. With no skeleton data
// nothing is drawn and every animation lasts 1 s: the tracks only keep their time and raise Start, End and Complete.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal string name;
        internal bool loop;
        internal float time;

        public override string ToString() { return name; }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start, End;
        public event CompleteDelegate Complete;

        Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        /// <summary>
        /// Any animation name is accepted in this stub, unlike Spine, whose SetAnimation throws an
        /// ArgumentException when the skeleton data has no animation by that name.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (tracks.ContainsKey(trackIndex) && End != null) End(this, trackIndex);
            TrackEntry entry = tracks[trackIndex] = new TrackEntry { name = animationName, loop = loop };
            if (Start != null) Start(this, trackIndex);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) { return tracks.GetValueOrDefault(trackIndex); }

        internal void Update(float delta)
        {
            foreach (KeyValuePair<int, TrackEntry> track in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                int before = (int)track.Value.time;
                int after = (int)(track.Value.time += delta);
                if (after > before && (track.Value.loop || before == 0) && Complete != null) Complete(this, track.Key, after);
            }
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public AnimationState state = new AnimationState();
        public float timeScale = 1;

        public string AnimationName { get { return state.GetCurrent(0)?.ToString(); } }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
