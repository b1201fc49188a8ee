// Part of the stand-in of the Spine runtime (Spine, Spine.Unity), not Spine itself.
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class TrackEntry { }

    /// <summary>
    /// Plays nothing: an animation set without looping completes (Complete fires) at the next
    /// frame of the SkeletonGraphic that owns the state.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        internal readonly System.Collections.Generic.List<TrackEntry> m_Ending = new System.Collections.Generic.List<TrackEntry>();
        /// <summary>The animation set last (show prints it).</summary>
        internal string m_Name;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            m_Name = animationName;
            var entry = new TrackEntry();
            if (!loop) m_Ending.Add(entry);
            return entry;
        }

        internal void FinishPending()
        {
            if (m_Ending.Count == 0) return;
            TrackEntry[] done = m_Ending.ToArray();
            m_Ending.Clear();
            foreach (TrackEntry e in done) Complete?.Invoke(e);
        }
    }

    public class AtlasPage { }
    public class Skeleton { }
    public class Skin { }
    public class Event { }
    public class ExposedList<T> { }
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class BoundingBoxAttachment { }
    public class PathAttachment { }
    public class PointAttachment { }
    public class ClippingAttachment { }
}

namespace Spine.Unity
{
    public class MeshGenerator { }

    public class SkeletonDataAsset : ScriptableObject
    {
        internal SkeletonDataAsset() { }
    }

    public class SkeletonRenderer : MonoBehaviour { }

    /// <summary>Draws nothing; its AnimationState is made on first use.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        AnimationState m_State;

        public AnimationState AnimationState => m_State ??= new AnimationState();

        void Update() => m_State?.FinishPending();
    }
}
